/*
 * Event data carrying a highlight mode, the resolver that decides item states, and the mouse
 * button involved. All three are plain settable properties, and the parameterless constructor
 * leaves each at its default value.
 */
using System;
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal.Highlight
{
    public class HighlightEventArgs : EventArgs
    {
        public HighlightEventArgs() 
        {

        }

        public HighlightEventArgs(HighlightModes mode)
        {
            this.mode = mode;
        }

        HighlightModes mode;
        public HighlightModes Mode
        {
            get { return mode; }
            set { mode = value; }
        }


        IHighlightResolver resolver;
        public IHighlightResolver Resolver
        {
            get { return resolver; }
            set { resolver = value; }
        }

        MouseButtons mouseButton;
        public MouseButtons MouseButton
        {
            get { return mouseButton; }
            set { mouseButton = value; }
        }
        
    }    
}
