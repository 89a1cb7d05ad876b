/*
 * Connects a chart legend's mouse input to the shared highlight manager, and can subscribe a
 * listener to that manager's highlight changes. SetAmbient must run before the manager is used,
 * since it supplies the manager and its mode bits. A packed flag word holds both the user options
 * and the low three mode bits that SetMode copies from the manager. UpdateSubscription is called
 * whenever visibility, the enabled state or the ambient changes, so the listener is subscribed
 * only while the control is visible and hover is on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Configures high lighting on chart legends. 
	/// </summary>
	/// <remarks>
	/// Legend highligting is similar to other high lighting features.
	/// 
	/// To enable high lighting by legends ,you need to set the <see cref="Enabled"/> property to <b>true</b>.
	/// </remarks>
	public class HighlightLegendAttributes : IPersistable, IRequiresAmbient
	{
		/// <summary>
		/// Creates a new instance of the <see cref="HighlightLegendAttributes"/>.
		/// </summary>
		public HighlightLegendAttributes()
		{
		}

		/// <summary>
		/// Unlike the public constructor, this one calls Init, so flags start at Default rather
		/// than zero.
		/// </summary>
		internal HighlightLegendAttributes(IHighlightListener target)
		{
			Init();
			this.target=target;
		}

		void IPersistable.Serialize(bool writing, IPersistBase provider)
		{
			SerializeState(provider);
		}

		internal IHighlightListener Target
		{
			get
			{
				return target;
			}
			set
			{
				target=value;
			}
		}

		/// <summary>
		/// The manager is stored first because both SetMode and UpdateSubscription read it.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient=ambient;
			highlightManager=ambient.HighlightManager;
			SetMode(highlightManager.Mode);
			UpdateSubscription();
		}

		internal IAmbient Ambient
		{
			get
			{
				return ambient;
			}
		}

		internal void SerializeState(IPersistBase provider)
		{
			// Only the option bits are persisted; the mode bits are masked out and come back from
			// the manager through SetMode.
			flags=(LegendFlags)provider.Serialize("Flags", flags & LegendFlags.Default, LegendFlags.Default);
		}

		void Init()
		{
			flags=LegendFlags.Default;
		}

		[Flags]
		internal enum LegendFlags
		{
			/// <summary>
			/// Link is the Url bit of the mode written by SetMode, so it is set only when the
			/// manager's mode carries that bit.
			/// </summary>
			Link=0x04,
			Enabled2=(1<<8),
			ShowHover=(1<<9),
			ClickToNavigate=(1<<10),
			Default=(Enabled2 | ShowHover | ClickToNavigate),
			AllOptions=(Enabled2 | ShowHover | ClickToNavigate)
		}

		/// <summary>
		/// Selects the low three bits of a HighlightModes value, which overlap Link (0x04) in
		/// LegendFlags.
		/// </summary>
		private const int ModeMask=7;

		/// <summary>
		/// Gets or sets whether to enable highlighting.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return ((flags & LegendFlags.Enabled2)!=0);
			}
			// Enabled2 and ShowHover are switched together, so turning this on also makes
			// UpdateSubscription subscribe when the control is visible.
			set
			{
				if (value)
				{
					flags |= (LegendFlags.Enabled2 | LegendFlags.ShowHover);
				}
				else
					flags &=~(LegendFlags.Enabled2 | LegendFlags.ShowHover);
				UpdateSubscription();
			}
		}

		internal Control Control
		{
			get
			{
				return control;
			}
			// The visible state is read from the control only when it is non-null; a null
			// assignment leaves the old visibility and subscription unchanged.
			set
			{
				control=value;
				if (control!=null)
				{
					visible=control.Visible;
					UpdateSubscription();
				}
			}
		}

		internal IHighlightManager HighlightManager
		{
			get
			{
				return highlightManager;
			}
		}

		internal void HandleMouseMove(MouseEventArgs e, IHighlightSource source)
		{
			if ((flags & LegendFlags.Enabled2)!=0)
				highlightManager.OnMouseMove(e.X, e.Y, source);
			// The cursor changes only when the mode carries the Link bit and ClickToNavigate is
			// set.
			if ((flags & (LegendFlags.Link | LegendFlags.ClickToNavigate)) == (LegendFlags.Link | LegendFlags.ClickToNavigate))
				control.Cursor = (GetClickUrl(e.X, e.Y, source) != null) ? Cursors.Hand : Cursors.Arrow;
		}

		internal void NotifyMouseLeave(IHighlightSource source)
		{
			if ((flags & LegendFlags.Enabled2)!=0)
				highlightManager.OnMouseLeave(source);
		}

		internal void NotifyMouseEnter(IHighlightSource source)
		{
			if ((flags & LegendFlags.Enabled2)!=0)
				highlightManager.OnMouseEnter(source);
		}

		internal void NotifyMouseHover(IHighlightSource source)
		{
			if ((flags & LegendFlags.Enabled2)!=0)
				highlightManager.OnMouseHover(control, source);
		}

		internal void HandleMouseClick(MouseEventArgs e, IHighlightSource source)
		{
			IUIObject click = null;
			if ((flags & (LegendFlags.Link | LegendFlags.ClickToNavigate)) == (LegendFlags.Link | LegendFlags.ClickToNavigate))
				click = GetClickUrl(e.X, e.Y, source);
			if (click != null)
				highlightManager.GenerateEvent(HighlightEvent.Url, click);
		}

		internal void SetControlVisible(bool visible)
		{
			this.visible=visible;
			UpdateSubscription();
		}

		/// <summary>
		/// Example: a mode whose low bits are 5 sets 0x01 and 0x04, so Link becomes set; higher
		/// option bits are kept.
		/// </summary>
		internal void SetMode(HighlightModes mode)
		{
			flags &=~((LegendFlags)ModeMask);
			flags |= (LegendFlags)((int)mode & ModeMask);
		}

		/// <summary>
		/// Returns the hit UI object only if it has a link with a FinalUrl; a miss, a null object
		/// or a missing URL gives null.
		/// </summary>
		IUIObject GetClickUrl(int x, int y, IHighlightSource source)
		{
			ILink link = null;
			HighlightEventArgs hres = new HighlightEventArgs();
			hres.Mode = HighlightModes.Immediate;
			// Hit testing is done in Immediate mode; an ambient that is not a Chart is passed as
			// null.
			if (source.IsHighlight(ambient as Chart, new Point(x, y), hres))
			{
				IUIObject click = highlightManager.GetUIObject(hres);
				if (click != null)
				{
					link = click.GetValue(UIValue.Link) as ILink;
					if (link == null || link.FinalUrl == null)
						return null;
				}
				return click;
			}
			return null;
		}

		/// <summary>
		/// highlightedObject serves as the subscribed marker: a non-null value prevents a second
		/// subscription and holds the same delegate instance needed for removal.
		/// </summary>
		private void UpdateSubscription()
		{
			if (visible && (flags & LegendFlags.ShowHover)!=0)
			{
				if (highlightedObject == null && highlightManager != null)
				{
					highlightedObject = new HighlightEventHandler(target.OnHighlightChanged);
					highlightManager.Highlighted += highlightedObject;
					// The mode is resynchronised at subscription time, so the Link bit follows the
					// manager's current mode.
					SetMode(highlightManager.Mode);
				}
			}
			else if (highlightedObject != null)
			{
				if (highlightManager != null)
					highlightManager.Highlighted -= highlightedObject;
				highlightedObject = null;
			}
		}

		internal void HighlightPoint(Chart chart, int series, int point)
		{
			if ((flags & LegendFlags.Enabled2)!=0)
			{
				HighlightEventArgs e = new HighlightEventArgs(HighlightModes.On);
				e.Resolver=new SeriesPointResolver(chart, series, point);
				// Mode is set to Immediate after the constructor received On, so the request is
				// sent to the manager in Immediate mode.
				e.Mode=HighlightModes.Immediate;
				highlightManager.HighlightItem(target, e);
			}
		}

		internal void ClearHighlightState()
		{
			if ((flags & LegendFlags.Enabled2)!=0)
				highlightManager.ClearHighlight(target);
		}

		internal void LockHighlight(int reasonCode)
		{
			if ((flags & LegendFlags.Enabled2)!=0)
				highlightManager.Lock(reasonCode);
		}

		private IHighlightListener target;
		private Control control;
		private IAmbient ambient;
		private IHighlightManager highlightManager;
		private HighlightEventHandler highlightedObject;
		private bool visible;
		private LegendFlags flags;
	}
}
