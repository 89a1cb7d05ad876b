/*
 * Hosts dockable bars inside a Windows Forms control. The frame client passed in is cast to
 * Control, and its Controls collection receives each bar's control while the base class tracks the
 * bars themselves. Adding a bar disables it in design mode and tells it whether the container is
 * visible. PostAdd asks the client to recalculate layout, and DeleteAll clears the controls before
 * optionally disposing of the bars.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace DravoTec.NetIEClient.Internal
{
	public sealed class DockableFrame : DockableFrameCore
	{
		Control container;
        Control.ControlCollection controls;

		internal DockableFrame( IFrameClient ambient ) : base( ambient )
		{
			// The client must also be a Control, or this cast throws.
			container = (Control)ambient;
            controls = container.Controls;
		}

		public override void Add( IDockableBar bar, bool designMode )
		{
			Control control = (Control)bar.Control;
			if ( designMode )
				control.Enabled = false;
			controls.Add( control );
			base.Add( bar, designMode );
			// Runs after the control is parented and the base has the bar, passing the container's
			// current Visible state.
			bar.BarEvent( BarEvent.ParentVisible, container.Visible );
		}

		public override void PostAdd( IDockableBar bar )
		{
			(Ambient as IAmbientDisplay).RecalcLayout();
		}

		public override void DeleteAll( bool disposing, object controlMain )
		{
			// Controls are disposed of from the end backwards, and then the collection is cleared
			// whether or not it is disposing.
			for (int i=controls.Count-1; i>=0; i--)
			{
				Control control = controls[i];
				if (disposing)
					control.Dispose();
			}
			controls.Clear();
			if (disposing)
			{
				foreach( object bar in Bars )
				{
					IDisposable disposable = bar as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
			}
			base.DeleteAll( disposing, controlMain );
		}

		public override void RemoveBar( IDockableBar barImpl )
		{
			controls.Remove( (Control)barImpl.Control );
			base.RemoveBar( barImpl );
		}

        internal Control.ControlCollection Controls
        {
            get { return controls; }
            set { controls = value; }
        }
		internal Control Container
		{
			get { return container; }
		}
		public override Rectangle OutsideRectangle
		{
			get
			{
				return container.DisplayRectangle;
			}
			set{} // ignored
		}
	}
}
