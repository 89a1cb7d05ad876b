/*
 * Base options-dialog tab whose virtual hooks default to doing nothing and reporting valid
 * content.
 */
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal.UI
{
    internal class CommandTabPage : System.Windows.Forms.TabPage
	{
        public virtual void RefreshContent()
        {
        }

        public virtual bool IsValid()
        {
            return true;
        }

        public virtual void HandleAction(object sender, IUIObject target, OptionsDialog dialog)
        {
        }
    }
}
