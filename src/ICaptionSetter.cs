/*
 * ITextSource.SetSource takes an implementer of this interface, which sets a caption by index.
 */
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.DataProviders;
using DravoTec.NetIEClient.Adornments;

namespace DravoTec.NetIEClient
{
    internal interface ICaptionSetter
    {
        void SetCaption( int index, string caption );
    }
}
