/*
 * Makes a title that can be docked to an area, defaulting to the top, with a plot-area-only
 * option.
 */
namespace DravoTec.NetIEClient
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;

	using DravoTec.NetIEClient.Internal;

	[DefaultProperty("Text")]
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class TitleDockable:Title
	{
		public TitleDockable():base()
		{
		}

		public TitleDockable(string text):this()
		{
			Text = text;
		}

        protected override DockArea DefaultDock
        {
            get
            {
                return DockArea.Top;
            }
        }
        
        [EldevexDescription("TitleDockable.DockArea")]
        [NotifyParentProperty(true)]
        [DefaultValue(DockArea.Top)]
        public new DockArea Dock
        {
            get
            {
                return base.Dock;
            }

            set
            {
                // UpdateMargin runs after the base setter so it sees the new dock value.
                base.Dock = value;
                UpdateMargin();
            }
        }

        [EldevexDescription("TitleDockable.PlotAreaOnly")]
        [NotifyParentProperty(true)]
        [DefaultValue(true)]
        public bool PlotAreaOnly
        {
            get
            {
                // Stored as the Option1 bit of Flags rather than a field of its own, so it shows
                // in the Flags that TitleCollection.FindTitleByDock tests.
                return ((Flags & RenderFlags.Option1) != 0);
            }

            set
            {
                if (value)
                    Flags |= RenderFlags.Option1;
                else
                    Flags &= ~RenderFlags.Option1;

                // Repaints on every assignment, even when the value is unchanged.
                Repaint();
            }
        }
	}
}
