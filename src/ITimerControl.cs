/*
 * Declares a control with an Interval, flag setting and Reset; implementers must also provide
 * Dispose through IDisposable.
 */
using System;
using System.Windows.Forms;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Adornments;

namespace DravoTec.NetIEClient
{
    internal interface ITimerControl : IDisposable
    {
        void SetFlag( int flag, bool value );    
        void Reset();
        int Interval
        {
            get;
            set;
        }	
    }
}
