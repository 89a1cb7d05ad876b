using System.ComponentModel;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Provides information about a <see cref="Chart.MouseMove"/>, <see cref="Chart.Hover"/>, and <see cref="Chart.MouseEnter"/> events.
	/// </summary>
	public class HighlightingEventArgs : HitTestEventArgs
	{
		/// <summary>
		/// Creates a new instance of the <see cref="HighlightingEventArgs"/> class.
		/// </summary>
		/// <param name="hitElement"><see cref="IHitTestElement"/> associated with this event.</param>
		public HighlightingEventArgs(IHitTestElement hitElement) : base(hitElement)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="HighlightingEventArgs"/> class.
		/// </summary>
		/// <param name="mouseArgs"><see cref="MouseEventArgs"/> that caused the current event.</param>
		/// <param name="hitElement"><see cref="IHitTestElement"/> associated with this event.</param>
		public HighlightingEventArgs(MouseEventArgs mouseArgs, IHitTestElement hitElement) : base(mouseArgs, null, hitElement)
		{ 
		}

		/// <summary>
		/// Stays null until a handler assigns it, so the event carries no target to highlight
		/// unless one is supplied.
		/// </summary>
		IHighlightResolver resolver;

		/// <summary>
		/// Gets or sets an object that enables locating a <see cref="UIObject"/> extending from <see cref="IHighlightable"/> that will be highlighted.
		/// </summary>
		/// <value>A <see cref="IHighlightResolver"/> object or <b>null</b> if you do not want to highlight a particular <see cref="UIObject"/>.</value>
		[Browsable(false)]
		public IHighlightResolver Resolver
		{
			// Returns whatever was last assigned, with no validation; a null value means no
			// particular object should be highlighted.
			get { return resolver; }
			set { resolver = value; }
		}
	}
}
