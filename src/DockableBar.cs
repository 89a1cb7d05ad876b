/*
 * Provides the shared base for bars that dock along one side of a host frame, such as a chart
 * area, and that paint through their own Win32 control. Layout comes through
 * IDockableBar.RecalcLayout: each bar sizes itself, takes its strip from the area it is passed,
 * and moves its control to the client part of that strip. Painting runs through Paint, which
 * shares the same margin fields, draws frame, titles and background, and then hands the inner area
 * to the derived PaintClient. Bits of barState mark pending work for the next layout or paint
 * pass, and ignoreLayoutCount suppresses nested layout requests while the bar is changing its own
 * state.
 */
namespace DravoTec.NetIEClient
{
	using DravoTec.NetIEClient;
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DravoTec.NetIEClient.Internal;

	#region Class DockableBar

	/// <summary>
	/// <para>
	/// This is the base DockBar class.  This class represents common functionality provided by all DockBars.
	/// </para><para>
	/// Essentially a DockableBar is a bar element which can be docked at any of the
	/// four sides of a frame.
	/// </para>
	/// </summary>
	public abstract class DockableBar :
		IDockableBar,
		IPointFormatter,
		IRequiresFrameAmbient,
		IFrameAmbient,
		IDisposable
	{
		#region Members Variables

		private DockableBarControl control;             //Win32 Control
		private IFrameAmbient ambient;                  //Client Ambient
		private IFrame frame;                           //Window Object

		private AmbientColor ambientBackColor;          // Ambient color

		private DockArea dock;
		private DockBorder dockBorder;
		private bool visible;                           //Visible Flag
		private bool autoSize;                          //Auto Size
		/// <summary>
		/// Full bar thickness including frame and title margins, used when AutoSize is off; -1
		/// means no fixed size was loaded.
		/// </summary>
		private int fixedWidth;
		private int fixedHeight;                        //When auto size is off ...
		private TitleCollection titles;                 //Titles collection

		/// <summary>
		/// Nesting counter; while above zero, RecalcFrameLayout does not forward to the ambient and
		/// IgnoreResize reports true.
		/// </summary>
		private int ignoreLayoutCount;
		/// <summary>
		/// Insets taken up by the adornment frame, filled by CalcBarFrame; left/top/right/bottom
		/// each hold the thickness of that side.
		/// </summary>
		private RECT frameMargins;                      // The layout of control rect
		/// <summary>
		/// Insets reserved for titles around the client, filled by CalcBarLayout from the rectangle
		/// returned by MeasureItems.
		/// </summary>
		private RECT titleMargins;                      // The layout of Text
		/// <summary>
		/// Width the titles need, returned by MeasureItems; best size and compact alignment never
		/// go narrower than this.
		/// </summary>
		private int titlesExtent;
		/// <summary>
		/// Bar rectangle in frame coordinates; its size is the unclamped best size from the last
		/// layout, not the clamped one.
		/// </summary>
		private Rectangle barRect;                      // Rectangle surrounding this object.
		/// <summary>
		/// Client rectangle given to the control by the last layout; inset by frame margins when
		/// the border is None.
		/// </summary>
		private Rectangle clientRect;
		/// <summary>
		/// Content rectangle computed by the last Paint after all margins and gaps; used for hit
		/// testing.
		/// </summary>
		private Rectangle paintRect;

		private BarFlags barFlags;                      // Bar flags
		/// <summary>
		/// Pending-work bits reused from TextStyles: Bold = dock changed, Italic = titles need
		/// measuring, Underline = frame margins need recalculating, Dimmed = best size needs
		/// recomputing, Highlighted = capture, Strikeout = parent visible.
		/// </summary>
		private TextStyles barState;                    //Bar state
		/// <summary>
		/// Logical gap added to the bar thickness; converted with LogicalToPhysical before use.
		/// </summary>
		private int externalGap;                        // External gap
		private Size internalGap;                       // Internal gap
		/// <summary>
		/// Overlap of the inner border across the dock axis, read from the adornment; subtracted
		/// when the bar trims the frame background rectangle.
		/// </summary>
		private int internalEdge;
		private int zOrder;
		/// <summary>
		/// Location of the control within the frame, so adornments and backgrounds drawn in control
		/// coordinates line up with the frame.
		/// </summary>
		private Point clientOffset;

		#endregion
		#region Abstract Members

		/// <summary>
		/// Paints the client area of the bar.
		/// </summary>
		/// <param name="paint">parts of the bar to be painted</param>
		/// <param name="paintInfo">painting context</param>
		/// <returns>generic return value</returns>
		protected abstract bool PaintClient(PaintBar paint, ref PaintInfo paintInfo);

		/// <summary>
		/// Generic 'event' function. Called by the framework when it wants to pass 
		/// an event down to the bar.
		/// </summary>
		/// <param name="barEvent">barEvent which took place</param>
		/// <param name="param">specific param for bar event</param>
		/// <returns>generic return value</returns>
		protected abstract int OnBarEvent(BarEvent barEvent, object param);

		/// <summary>
		/// Gets the default dock border of the bar.
		/// </summary>
		protected abstract DockBorder DefaultDockBorder
		{
			get;
		}

		/// <summary>
		/// Gets the default dock area of the bar.
		/// </summary>
		protected abstract DockArea DefaultDock
		{
			get;
		}

		#endregion
		#region Constructor & Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DockableBar"></see> class 
		/// </summary>
		/// <param name="backColor">BackColor</param>
		protected DockableBar(ElementColor backColor)
		{
			// Held at 1 while the control is built so layout requests raised during construction
			// are not forwarded; Init sets barState to Bold|Underline, so the first layout runs
			// the dock-change step and recalculates frame margins.
			ignoreLayoutCount = 1;
			Init(backColor);
			control = new DockableBarControl(this);
			ignoreLayoutCount = 0;
		}

		#endregion
		#region Control Functionality

		private void UpdateHitTestSink()
		{
			// The ambient may not implement IHitTestHandler, in which case the control is given
			// null.
			control.SetHitTestSink(Ambient as IHitTestHandler);
		}

		#endregion
		#region Serialization

		/// <summary>
		/// Saves/Loads internal data.
		/// </summary>
		/// <param name="saving">true if we are saving data and false if we are loading data</param>
		/// <param name="persistence">container which will get saved/loaded to or from</param>
		protected void Serialize(bool saving, IPersistBase persistence)
		{
			// Loading needs extra steps after SerializeCore; saving is complete here.
			SerializeCore(saving, persistence);
			if (saving)
				return;
			// The counter is raised around the size reapplication so it cannot trigger a nested
			// frame layout.
			ignoreLayoutCount++;
			if ((persistence.Flags & PersFlags.Recalc) != 0)
			{
				// Loaded sizes are treated as client extents, and Init adds the current margins to
				// them again; for example, a width of 100 with frame margins 4+4 and no title
				// margins becomes 108.
				if (this.fixedWidth >= 0) this.Init(this.fixedWidth, true);
				if (this.fixedHeight >= 0) this.Init(this.fixedHeight, false);
			}
			ignoreLayoutCount--;
		}

		#endregion
		#region Misc Member functions

		/// <summary>
		/// Creates the Graphics device
		/// </summary>
		/// <returns>The graphics device created</returns>
		protected IGraphicsEx CreateGraphics()
		{
			// The caller owns the returned wrapper and must dispose it, as CalcBarLayout does.
			return new GraphicsEx(control.CreateGraphics());
		}

		/// <summary>
		/// Gets the Win32 control used by the bar.
		/// </summary>
		protected internal Control Control
		{
			get
			{
				return control;
			}
		}

		/// <summary>
		/// Invalidates the specified area of the bar.
		/// </summary>
		/// <param name="r">Area to repaint</param>
		protected void Repaint(Rectangle r)
		{
			control.Invalidate(r);
		}

		/// <summary>
		/// Resets the mouse state kept by the bar control.
		/// </summary>
		protected void ResetMouseEventArgs()
		{
			control.ResetMouseState();
		}

		#endregion
		#region Dockable Bar

		private void Init(int nWH, bool bWidth)
		{
			// Turning AutoSize off clears the pending best-size bit; it does not request a layout,
			// so callers such as the Width and Height setters do that themselves.
			this.AutoSize = false;
			// Converts a client extent into a full bar extent by adding frame and title margins on
			// that axis; the result is stored both in barRect and as the fixed size that
			// RecalcLayout reuses.
			Size szBar = CalcBarSize();
			if(bWidth)
			{
				this.barRect.Width = nWH + szBar.Width;
				this.fixedWidth = this.barRect.Width;
			}
			else
			{
				this.barRect.Height = nWH + szBar.Height;
				this.fixedHeight = this.barRect.Height;
			}
		}

		/// <summary>
		/// Specifies whether the bar itself is in capture mode (true if is is in capture mode)
		/// </summary>
		protected bool Capture
		{
			get
			{
				// Capture is stored in the Highlighted bit of barState.
				return (this.barState & TextStyles.Highlighted) != 0;
			}
			set
			{
				if (value)
					this.barState |= TextStyles.Highlighted;
				else
					this.barState &= ~TextStyles.Highlighted;
			}
		}

		private PaintInfo InitPaintInfo(IGraphicsEx gx)
		{
			PaintInfo piSelf = new PaintInfo();
			piSelf.gx = gx;
			// Starts every rectangle at the control's own client area, because the control paints
			// in its own coordinates.
			piSelf.r = piSelf.rAll = piSelf.rClient = this.control.ClientRectangle;
			if (this.frame != null)
				piSelf.adornment = frame.GetAdornmentInfo(ref piSelf.adornmentInfo);
			piSelf.adornmentInfo.clrExternal = piSelf.adornmentInfo.clrBack;
			// The offset lets frame-wide backgrounds drawn into the control stay aligned with the
			// rest of the frame.
			piSelf.adornmentInfo.ptOffset = this.clientOffset;
			piSelf.adornmentInfo.dockBorder = dockBorder;
			return piSelf;
		}

		internal void PaintBackground(IGraphicsEx gx, Rectangle rect)
		{
			PaintInfo piSelf = InitPaintInfo(gx);
			piSelf.r = rect;
			// As in Paint: the frame's background shows through a bordered or see-through bar.
			if (dockBorder != DockBorder.None || BackColor.A != 255)
				piSelf.adornmentInfo.host.PaintBackground(ref piSelf, ref piSelf.r, this.dockBorder);
			// Paints the bar's own background adornment over rect in the back color.
			AdornmentPainter.PaintAdornment(ref piSelf, ref piSelf.r, piSelf.adornmentBack, this.BackColor);
		}

		internal void PaintWithInfo(IGraphicsEx gx, PaintBar paintBar)
		{
			PaintInfo piSelf = InitPaintInfo(gx);
			// Runs the full Paint into the control's graphics, starting from the control's client
			// rectangle.
			Paint(paintBar, ref piSelf);
		}

		internal Rectangle DisplayRectangle
		{
			get
			{
				return control.DisplayRectangle;
			}
		}
		internal Rectangle DisplayRectangleWithBorders
		{
			get
			{
				return this.barRect;
			}
			set
			{
				this.barRect = value;
			}
		}
		internal bool IgnoreResize
		{
			get
			{
				// Resizes are ignored while layout is suppressed, while no best-size recomputation
				// is pending, or before the bar is added to a frame; otherwise the frame's own
				// counter decides.
				if (this.ignoreLayoutCount != 0 ||
					(this.barState & TextStyles.Dimmed) == 0 ||
					this.frame == null)
					return true;
				return this.frame.IgnoreLayout != 0;
			}
		}

		#region IDockable

		/// <summary>
		/// Gets the identifier of the bar.
		/// </summary>
		/// <returns>The identifier of the bar.</returns>
		protected string GetId()
		{
			return null;
		}

		void IDockableBar.RecalcLayout(BarLayoutEventArgs barLayoutEventArgs)
		{
			// The layout is computed from the bar's previous size, so fixed thicknesses survive
			// between passes.
			bool bRecalc = RecalcLayout(barLayoutEventArgs, this.barRect.Size);
			// With NoVisible, only the layout rectangles in the arguments are updated; the control
			// is not moved or repainted.
			if ((barLayoutEventArgs.m_flags & LayoutFlag.NoVisible) != 0)
				return;
			// When the best size was just recomputed, moving the control must not cause another
			// nested layout, so layout is suppressed around SetBounds.
			if (bRecalc)
				ignoreLayoutCount++;
			control.SetBounds(barLayoutEventArgs.m_rectLastBarClient.X, barLayoutEventArgs.m_rectLastBarClient.Y,
				barLayoutEventArgs.m_rectLastBarClient.Width, barLayoutEventArgs.m_rectLastBarClient.Height);
			if (bRecalc)
				ignoreLayoutCount--;
			Repaint();
		}

		bool IDockableBar.Paint(PaintBar paintBar, ref PaintInfo paintInfo)
		{
			return Paint(paintBar, ref paintInfo);
		}

		bool IDockableBar.PaintTest(PaintBar paintBar)
		{
			// Bars flagged InteractiveOnly are left out of any print pass.
			if ((paintBar & PaintBar.PrintMask) != 0 &&
				(this.barFlags & BarFlags.InteractiveOnly) != 0)
				return false;
			return true;
		}

		int IDockableBar.BarEvent(BarEvent barEvent, object param)
		{
			// Four events are handled here; all others, including ShowContextMenu, go to the
			// derived OnBarEvent.
			switch (barEvent)
			{
				case BarEvent.SetDoubleBuffer:
					// The param must be a boxed bool here and for ParentVisible.
					control.SetDoubleBuffer((bool)param);
					return 0;

				case BarEvent.ShowContextMenu:
					return OnBarEvent(barEvent, param);

				case BarEvent.ParentVisible:
					// Parent visibility is kept in the Strikeout bit of barState.
					if ((bool)param)
						this.barState |= TextStyles.Strikeout;
					else
						this.barState &= ~TextStyles.Strikeout;
					return 0;

				case BarEvent.Repaint:
					Repaint();
					return 0;
			}
			return OnBarEvent(barEvent, param);
		}

		#endregion
		#region Misc Members

		internal bool HitTestPaintBounds(int x, int y)
		{
			// Tests against the content rectangle saved by the last Paint, so it gives no useful
			// result before the first paint.
			if(Compact)
				return this.paintRect.Contains(x, y);
			else
				return this.paintRect.Contains(x, y);
		}

		object IDockableBar.Control
		{
			get { return control; }
		}

		IHitTestElement IHitTest.HitTest(int x, int y)
		{
			return null;
		}

		bool IPointFormatter.IsReady()
		{
			// This bar never formats points; FormatPoint returns null.
			return false;
		}

		string IPointFormatter.FormatPoint(Point point)
		{
			return null;
		}

		/// <summary>
		/// Gets/Sets whether the bar is visible.
		/// </summary>
		[
		EldevexDescription("DockableBar.Visible")
		]
		[
		NotifyParentProperty(true)
		]
		public virtual bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				// The value is pushed to the control and VisibleChanged is raised on every set,
				// even when the value does not change.
				this.visible = value;
				control.Visible = visible;
				OnVisibleChanged(EventArgs.Empty);
			}
		}

		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool AutoSize
		{
			get
			{
				return this.autoSize;
			}
			set
			{
				// Turning AutoSize on requests a layout that also recalculates frame margins and
				// best size; turning it off only drops a pending best-size pass.
				this.autoSize = value;
				if(value == true)
					this.RecalcFrameLayout(true);
				else
					this.barState &= ~TextStyles.Dimmed;
			}
		}

		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int Width
		{
			get
			{
				// Reads the control's current width, which is the client part placed by the last
				// layout.
				return control.Width;
			}
			set
			{
				// The value is a client extent; Init adds margins and switches AutoSize off before
				// the layout request.
				this.Init(value, true);
				this.RecalcFrameLayout(false);
			}
		}
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int Height
		{
			get
			{
				return control.Height;
			}
			set
			{
				// Same as Width, but on the vertical axis.
				this.Init(value, false);
				this.RecalcFrameLayout(false);
			}
		}

		/// <summary>
		/// <para>Gets/Sets the dockarea used by dockable bar. Specifies how the bar will be docked. For instance, DockInLeft will cause the bar to be docked on the left of the chart area</para>
		/// </summary>
		[
		EldevexDescription("DockableBar.DockArea"),
		NotifyParentProperty(true)
		]
		public DockArea Dock
		{
			get
			{
				return this.dock;
			}
			set
			{
				this.dock = value;
				// A dock change marks dock handling, title measuring and frame margins as pending
				// for the next RecalcLayout.
				this.barState |= TextStyles.Bold | TextStyles.Italic | TextStyles.Underline;
				RecalcFrameLayout(true);
			}
		}

		protected internal void Repaint()
		{
			control.Invalidate();
		}

		void IDisposable.Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The control is disposed regardless of the disposing flag.
			if (titles != null)
				((IDisposable)titles).Dispose();
			control.Dispose();
		}

		private void Init(ElementColor backColor)
		{
			this.visible   	= false;
			barFlags  		= BarFlags.New;

			this.dock  		= DockArea.DockInTop;
			// Marks dock handling and frame-margin calculation as pending for the first layout.
			barState  		= TextStyles.Bold | TextStyles.Underline;
			barRect   		= new Rectangle();
			// The back color is resolved through the ambient when read, so BackColor can follow
			// the host.
			ambientBackColor	= new AmbientColor(backColor);
		}

		private void SerializeCore(bool saving, IPersistBase persistence)
		{
			// The Print flag is cleared before every save or load.
			this.barFlags &= ~BarFlags.Print;
			persistence.Serialize("Visible", ref this.visible, this.DefaultVisible);
			persistence.Serialize("ZOrder", ref this.zOrder, this.zOrder);
			ambientBackColor.Serialize("BackColor", persistence);
			// Dock and border are read back through the return value, so a load replaces the
			// current values.
			this.dock = (DockArea)persistence.Serialize("Dock", this.dock, this.DefaultDock);
			this.dockBorder = (DockBorder)persistence.Serialize("DockBorder", this.dockBorder, this.DefaultDockBorder);
			// Titles
			if ((barFlags & BarFlags.SupportTitles) != 0)
				this.titles = (TitleCollection)persistence.Serialize("Titles", this.titles, "TitleCollection", ObjFlags.Collection);

			// Auto sizing & manual size
			persistence.Serialize("AutoSize", ref this.autoSize, true);
			// With Recalc, a saved auto-sized bar writes no Width or Height; on load, an
			// auto-sized bar first resets both to -1 so that values not found stay -1.
			bool bRecalc = (persistence.Flags & PersFlags.Recalc) != 0;
			if (bRecalc)
			{
				if (saving)
				{
					if (this.autoSize)
						return;
				}
				else if (this.autoSize)
					this.fixedWidth = this.fixedHeight = -1;
			}
			persistence.Serialize("Width", ref this.fixedWidth, -1);
			persistence.Serialize("Height", ref this.fixedHeight, -1);
			if (saving)
				return;
			// Under Recalc, finding any stored width or height turns auto sizing off.
			if (bRecalc && (this.fixedWidth != -1 || this.fixedHeight != -1))
				this.autoSize = false;
			if (!this.autoSize)
				barState &= ~TextStyles.Dimmed;
			// Reapplies compact flags and marks frame margins and best size as pending, then
			// reconnects the titles to this bar as their ambient.
			this.UpdateCompact();
			AmbientUtils.SetFrameAmbient(this.titles, this);
		}

		#endregion
		#region Paint

		private void PaintAdornment(PaintBar paintBar, AdornmentItem item, ref Rectangle r, ref PaintInfo piSelf, bool bBackground)
		{
			IAdornment adornment = piSelf.adornment;
			// Saved before drawing so the adornment's Draw call cannot leave a different
			// background adornment behind.
			IAdornment adornmentBack = piSelf.adornmentInfo.adornmentBack;
			if (bBackground)
				piSelf.adornmentInfo.clrBack = BackColor;
			else
			{
				piSelf.adornmentInfo.clrBack = Color.Transparent;
				piSelf.adornmentInfo.bNoBack = true;
			}
			// Border parts of the frame are suppressed unless the request includes a border bit.
			piSelf.adornmentInfo.bNoAdornment = (paintBar & PaintBar.BorderMask) == 0;
			piSelf.adornmentInfo.dockBorder = dockBorder;
			// Only a user pass without the client part draws in control coordinates, so only then
			// is the control offset applied.
			if ((piSelf.paintBar & PaintBar.Client) == 0 && (piSelf.paintBar & PaintBar.User) != 0)
				piSelf.adornmentInfo.ptOffset = clientOffset;
			else
				piSelf.adornmentInfo.ptOffset = new Point(0,0);
			piSelf.adornmentInfo.nParam = (int)this.Dock;
			if (adornment != null)
				adornment.Draw(item, piSelf.gx, ref r, ref piSelf.adornmentInfo, ref piSelf);
			piSelf.adornmentInfo.adornmentBack = adornmentBack;
		}

		private Size CalcBarSize()
		{
			// Total of frame and title margins per axis; for example, frame left/right 2+2 and
			// title left/right 0+10 give a width of 14.
			return new Size(this.frameMargins.left + this.frameMargins.right + this.titleMargins.left + this.titleMargins.right,
				this.frameMargins.top + this.frameMargins.bottom + this.titleMargins.top + this.titleMargins.bottom);
		}

		private void CalcBarLayout(IGraphicsEx gx)
		{
			// Clears the pending title measurement before doing it.
			this.barState &= ~TextStyles.Italic;
			if (titles != null)
			{
				Rectangle rect = new Rectangle(0, 0, 0, 0);
				bool bDispose = false;
				// Layout can run without a graphics context; a temporary one is then created and
				// disposed here.
				if (gx == null)
				{
					gx = CreateGraphics();
					bDispose = true;
				}
				this.titlesExtent = this.titles.MeasureItems(gx, RepaintFlags.TypeMask, ref rect);
				if (bDispose)
					((IDisposable)gx).Dispose();
				// MeasureItems returns the four title insets in the rectangle fields: X is left, Y
				// top, Width right and Height bottom.
				this.titleMargins.left = rect.X;
				this.titleMargins.top = rect.Y;
				this.titleMargins.right = rect.Width;
				this.titleMargins.bottom = rect.Height;
			}
			else
				this.titleMargins = new RECT(0,0,0,0);
		}

		private void CalcBarFrame(IAdornment adornment)
		{
			// Clears the pending frame recalculation before doing it.
			this.barState &= ~TextStyles.Underline;
			if(adornment != null)
			{
				Rectangle rect = new Rectangle(0, 0, 0, 0);
				Rectangle rectInner = rect;
				// An External border is drawn outside the bar, so it reserves no frame margins.
				if (this.dockBorder != DockBorder.External)
				{
					// Compact painting uses the thinner Border item instead of the full Frame.
					AdornmentItem item = (barFlags & BarFlags.CompactPaint) != 0 ? AdornmentItem.Border : AdornmentItem.Frame;
					adornment.RecalcLayout(item, ref rect, ref rectInner, (int)this.dock);
				}
				// InternalLine decides how RecalcLayout trims the frame background after placing
				// this bar.
				if ((adornment.Flags & AdornmentFlags.NoPopArea) != 0)
					barFlags |= BarFlags.InternalLine;
				else
					barFlags &= ~BarFlags.InternalLine;
				this.frameMargins.left = rect.X;
				this.frameMargins.top = rect.Y;
				// The adornment grows the zero rectangle outward, so the far margins come from the
				// negative extent; for example, X=3 and Width=-6 give left 3 and right 3.
				this.frameMargins.right = (-rect.Width - rect.X);
				this.frameMargins.bottom = (-rect.Height - rect.Y);
				// Only the inner overlap across the dock axis matters: width for left and right
				// docks, height for top and bottom.
				if(IsVertical)
					this.internalEdge = -rectInner.Width;
				else if(IsHorizontal)
					this.internalEdge = -rectInner.Height;
			}
			else
			{
				this.frameMargins = new RECT(0,0,0,0);
				barFlags &= ~BarFlags.InternalLine;
			}
		}

		internal void DeflateByInsets(ref Rectangle R, bool bExternal)
		{
			if(bExternal)
				this.frameMargins.DeflateRectangle(ref R);
			this.titleMargins.DeflateRectangle(ref R);
		}

		private void UpdateCompact()
		{
			// CompactPaint is on only for a bar with a visible border that is also Compact or
			// PlotAreaOnly.
			if (this.dockBorder != DockBorder.None &&
				(this.barFlags & (BarFlags.Compact | BarFlags.PlotAreaOnly)) != 0)
				this.barFlags |= BarFlags.CompactPaint;
			else
				this.barFlags &= ~BarFlags.CompactPaint;
			// Any change here can alter frame margins, so they are always marked for
			// recalculation; an auto-sized bar also gets a new best size.
			barState |= TextStyles.Underline;
			if (this.autoSize)
				barState |= TextStyles.Dimmed;
		}

		internal Rectangle ClientRectangle
		{
			get
			{
				return this.clientRect;
			}
		}

		private bool RecalcLayout(BarLayoutEventArgs args, Size size)
		{
			int dockResult = 0;
			bool bRet = false;
			bool bIsHoriz = IsHorizontal;
			bool bIsVert = IsVertical;
			bool bAutoSize = this.autoSize;

			// A pending dock change is handled first: a nonzero answer from ChangeDock fixes the
			// bar thickness for this pass.
			if ((barState & TextStyles.Bold) != 0)
			{
				barState &= ~TextStyles.Bold;
				dockResult = OnBarEvent(BarEvent.ChangeDock, null);
				// Otherwise a non-auto bar uses its stored fixed thickness; a stored thickness of
				// 0 makes this pass size automatically instead.
				if (!this.autoSize && dockResult == 0)
				{
					if (bIsHoriz)
					{
						if (this.fixedHeight != 0)
							size.Height = this.fixedHeight;
						else
							bAutoSize = true;
					}
					else if (bIsVert)
					{
						if (this.fixedWidth != 0)
							size.Width = this.fixedWidth;
						else
							bAutoSize = true;
					}
				}
			}

			if (args.m_bCalcDraw && this.dockBorder != DockBorder.None)
				args.UpdateDrawRect();

			Size szBar = CalcBarSize();
			// Along the dock edge the bar always spans the full available area; the thickness is
			// taken without margins when it comes from a fixed size, since the margins are added
			// back below.
			if (bIsHoriz)
			{
				size.Width = args.m_rect.Width;
				if (dockResult != 0)
					size.Height = dockResult;
				else if (!bAutoSize)
					size.Height -= szBar.Height;
			}
			else if (bIsVert)
			{
				size.Height = args.m_rect.Height;
				if (dockResult != 0)
					size.Width = dockResult;
				else if (!bAutoSize)
					size.Width -= szBar.Width;
			}

			IAdornment adornment = args.m_adornment;
			// A full layout always recalculates frame margins, and auto sizing always recomputes
			// the best size.
			if ((args.m_flags & LayoutFlag.FullLayout) != 0)
				barState |= TextStyles.Underline;
			if (bAutoSize)
				barState |= TextStyles.Dimmed;
			if ((barState & TextStyles.Underline) != 0)
				CalcBarFrame(adornment);
			if ((barState & TextStyles.Italic) != 0)
				CalcBarLayout(args.m_gx);
			// The margins are taken again because the frame or titles may just have changed them.
			szBar = CalcBarSize();

			if ((barState & TextStyles.Dimmed) != 0)
			{
				barState &= ~TextStyles.Dimmed;
				BarBestSize bbs = new BarBestSize();
				bbs.rTotal = args.m_rect;
				Size sizeBarPadding = new Size(0,0), sizeTitlesPadding = new Size(0,0);
				// Plot-area-only bars span just the plot, so the ambient's margins are removed
				// from the length offered to the derived bar.
				if ((this.barFlags & BarFlags.PlotAreaOnly) != 0 && ambient != null)
					ambient.GetMargins(ref sizeBarPadding, ref sizeTitlesPadding);
				bbs.nDockPos = bbs.nCurrDockPos = this.dock;
				if (bIsHoriz)
					bbs.size = new Size(size.Width - sizeBarPadding.Width - sizeTitlesPadding.Width, size.Height);
				else if (bIsVert)
					bbs.size = new Size(size.Width, size.Height - sizeBarPadding.Height - sizeTitlesPadding.Height);
				bbs.size.Width -= szBar.Width;
				bbs.size.Height -= szBar.Height;
				bbs.sizeAvail = bbs.size;
				bbs.gx = args.m_gx;
				bbs.printing = (args.m_flags & LayoutFlag.Print) != 0;
				// The derived bar may shrink or grow bbs.size; the result is then widened to at
				// least the titles' width.
				OnBarEvent(BarEvent.BestSize, bbs);
				bbs.size.Width = System.Math.Max(bbs.size.Width, titlesExtent);
				// Example: a horizontal bar with vertical margins 6, best height 20 and a gap that
				// maps to 2 pixels gets a thickness of 28.
				int iExternalGap = ((IAmbientDisplay)ambient).LogicalToPhysical(externalGap);
				if (bIsHoriz)
					size.Height = bbs.size.Height + szBar.Height + iExternalGap;
				else if (bIsVert)
					size.Width = bbs.size.Width + szBar.Width + iExternalGap;
				// Reporting true makes the caller suppress layout while it moves the control.
				bRet = true;
			}
			else
			{
				if (bIsHoriz)
					size.Height += szBar.Height;
				else if (bIsVert)
					size.Width += szBar.Width;
			}

			// The unclamped size is kept for barRect; the size used for placement is clamped to
			// the area still available.
			Size bestSize = size;
			size.Width = System.Math.Min(size.Width, args.m_rect.Width);
			size.Height = System.Math.Min(size.Height, args.m_rect.Height);
			args.m_rectLastBarClient.Size = size;
			int barX = args.m_rect.X;
			int barY = args.m_rect.Y;
			if (bIsHoriz)
			{
				int barHeight = size.Height;
				int edge;
				// Bottom-docked bars sit at the far edge; the other horizontal docks take their
				// strip from the top and move the remaining area down, so later bars stack next to
				// this one.
				if (this.dock == DockArea.DockInBottom)
				{
					barY = args.m_rect.Bottom - barHeight;
					edge = args.m_rect.Y - args.m_rectBack.Y;
				}
				else
				{
					edge = args.m_rectBack.Bottom;
					args.m_rect.Y += barHeight;
					// The frame background rectangle is trimmed by the bar thickness minus the
					// internal overlap, or cut at the bar edge when the adornment has no pop area.
					if (args.m_bCalcDraw)
					{
						if ((this.barFlags & BarFlags.InternalLine) != 0)
							args.m_rectBack.Y = args.m_rect.Y;
						else
							args.m_rectBack.Y += barHeight - internalEdge;
					}
				}
				// Every horizontal bar shrinks the remaining area by its thickness.
				args.m_rect.Height -= barHeight;
				if (args.m_bCalcDraw)
				{
					if ((this.barFlags & BarFlags.InternalLine) != 0)
					{
						if (this.dock == DockArea.DockInTop)
							args.m_rectBack.Height = edge - args.m_rectBack.Y;
						else
							args.m_rectBack.Height = args.m_rect.Height + edge;
					}
					else
						args.m_rectBack.Height -= barHeight - internalEdge;
				}
			}
			else if (bIsVert)
			{
				int barWidth = size.Width;
				int edge;
				// Vertical bars follow the same rules: right docks sit at the far edge, other
				// vertical docks take their strip from the left.
				if (this.dock == DockArea.DockInRight)
				{
					barX = args.m_rect.Right - barWidth;
					edge = args.m_rect.X - args.m_rectBack.X;
				}
				else
				{
					edge = args.m_rectBack.Right;
					args.m_rect.X += barWidth;
					if (args.m_bCalcDraw)
					{
						if ((this.barFlags & BarFlags.InternalLine) != 0)
							args.m_rectBack.X = args.m_rect.X;
						else
							args.m_rectBack.X += barWidth - internalEdge;
					}
				}
				args.m_rect.Width -= barWidth;
				if (args.m_bCalcDraw)
				{
					if ((this.barFlags & BarFlags.InternalLine) != 0)
					{
						if (this.dock == DockArea.DockInLeft)
							args.m_rectBack.Width = edge - args.m_rectBack.X;
						else
							args.m_rectBack.Width = args.m_rect.Width + edge;
					}
					else
						args.m_rectBack.Width -= barWidth - internalEdge;
				}
			}

			int clientX = barX;
			int clientY = barY;
			// With no dock border, the frame is painted around the control, so the control is
			// inset by the frame margins.
			if (this.dockBorder == DockBorder.None)
			{
				args.m_rectLastBarClient.Height -= this.frameMargins.top + this.frameMargins.bottom;
				args.m_rectLastBarClient.Width -= this.frameMargins.left + this.frameMargins.right;
				clientY += this.frameMargins.top;
				clientX += this.frameMargins.left;
			}

			args.m_rectLastBar.Location = new Point(barX, barY);
			args.m_rectLastBar.Size = size;
			args.m_rectLastBarClient.Location = new Point(clientX, clientY);
			this.barRect.Location = args.m_rectLastBar.Location;
			this.barRect.Size = bestSize;
			this.clientRect = args.m_rectLastBarClient;

			//Store the position of the Control for purpose of double buffering management
			this.clientOffset = args.m_rectLastBarClient.Location;
			return bRet;
		}

		/// <summary>
		/// Paints the bar.
		/// </summary>
		/// <param name="paintBar">parts of the bar to be painted</param>
		/// <param name="paintInfo">painting context</param>
		/// <returns>generic return value</returns>
		protected bool Paint(PaintBar paintBar, ref PaintInfo paintInfo)
		{
			// No painting happens while the host is serializing; an ambient must be set before
			// Paint is called.
			if(ambient.IsSerializing)
				return false;

			Rectangle oldRect = paintInfo.r;
			Region oldClipRegion = null;
			Region clipRegion = null;
			// A Self pass paints over the bar's own rectangle instead of the given one.
			if ((paintBar & PaintBar.Self) != 0)
				paintInfo.r = barRect;

			// The client pass is either a non-user pass or any request that includes the client
			// part.
			bool bClientPass = (paintBar & PaintBar.User) == 0 || (paintBar & PaintBar.Client) != 0;
			bool bBackground = (paintBar & PaintBar.Background) != 0;
			bool bMirroredBorder = dockBorder == DockBorder.Mirrored;
			bool bFillBack = false;
			// The frame background needs painting under the bar outside the client pass when the
			// bar has a border or a color that is not fully opaque.
			if (bBackground && (paintBar & PaintBar.Client) == 0)
			{
				if (dockBorder != DockBorder.None)
					bFillBack = true;
				else
					bFillBack = BackColor.A != 255;
			}

			if (bClientPass)
			{
				// With no dock border, the frame adornment is drawn in the client pass, matching
				// the inset control from RecalcLayout; a pass without the client part ends here.
				if (dockBorder == DockBorder.None && (paintBar & PaintBar.BorderMask) != 0)
				{
					Rectangle r = paintInfo.r;
					this.PaintAdornment(paintBar, AdornmentItem.Frame, ref r, ref paintInfo, bBackground);
				}
				if ((paintBar & PaintBar.Client) == 0)
					return true;
			}
			else if (bFillBack)
				paintInfo.adornmentInfo.host.PaintBackground(ref paintInfo, ref paintInfo.r, this.dockBorder);

			paintInfo.adornmentBack = null;
			// Mirrored borders draw their own background through PaintAdornment further below.
			if (bBackground && !bMirroredBorder)
				AdornmentPainter.PaintAdornment(ref paintInfo, ref paintInfo.r, paintInfo.adornmentBack, BackColor);

			bool bIsHoriz = IsHorizontal;
			bool bIsVert = IsVertical;
			IAdornment adornment = paintInfo.adornment;
			// Pending frame or title recalculations are done here too, so painting never uses
			// stale margins.
			if ((this.barState & TextStyles.Underline) != 0)
				CalcBarFrame(adornment);
			if ((this.barState & TextStyles.Italic) != 0)
				CalcBarLayout(paintInfo.gx);

			Size sizeNear = new Size(0, 0);
			Size sizeFar = new Size(0, 0);
			Rectangle r9 = paintInfo.r;
			// Only the bar rectangle holds the frame margins; the control is already moved in by them.
			if ((paintBar & PaintBar.Client) != 0 && (paintBar & PaintBar.Self) != 0 && dockBorder == DockBorder.None)
				this.frameMargins.DeflateRectangle(ref r9);
			// Plot-area-only bars shrink their content along the dock edge to match the plot's
			// margins.
			if ((this.barFlags & BarFlags.PlotAreaOnly) != 0 && ambient != null)
			{
				ambient.GetMargins(ref sizeNear, ref sizeFar);
				if (bIsHoriz)
				{
					r9.X += sizeNear.Width;
					r9.Width -= sizeNear.Width + sizeFar.Width;
				}
				else if (bIsVert)
				{
					r9.Y += sizeNear.Height;
					r9.Height -= sizeNear.Height + sizeFar.Height;
				}
			}

			sizeNear.Width = this.titleMargins.left;
			sizeNear.Height = this.titleMargins.top;
			sizeFar.Width = this.titleMargins.right;
			sizeFar.Height = this.titleMargins.bottom;
			// A mirrored border also reserves the frame margins on both ends along the bar.
			if (bMirroredBorder)
			{
				sizeNear.Width += this.frameMargins.left;
				sizeNear.Height += this.frameMargins.top;
				sizeFar.Width += this.frameMargins.right;
				sizeFar.Height += this.frameMargins.bottom;
			}
			if (bIsHoriz)
			{
				r9.X += sizeNear.Width;
				r9.Width -= sizeNear.Width + sizeFar.Width;
			}
			else if (bIsVert)
			{
				r9.Y += sizeNear.Height;
				r9.Height -= sizeNear.Height + sizeFar.Height;
			}

			// Compact bars shrink their content to its own size and place it according to the
			// derived layout hint.
			if ((this.barFlags & BarFlags.Compact) != 0)
				AlignCompactRect(paintInfo.gx, this.dock, ref r9);

			if (externalGap != 0)
			{
				int gap = ((IAmbientDisplay)ambient).LogicalToPhysical(externalGap);
				// Example: a gap of 6 with no mirrored border leaves 3 on each side; with a
				// mirrored border the whole 6 is skipped on the top or left edge, while bottom and
				// right docks keep their offset at 0.
				int offset = bMirroredBorder ? gap : gap / 2;
				if (bIsHoriz)
				{
					r9.Height -= gap;
					if (!bMirroredBorder || this.dock == DockArea.DockInTop)
						r9.Y += offset;
				}
				else if (bIsVert)
				{
					r9.Width -= gap;
					if (!bMirroredBorder || this.dock == DockArea.DockInLeft)
						r9.X += offset;
				}
			}

			// The content rectangle is kept for hit testing, then widened back along the bar so
			// titles and the border can use the margins.
			this.paintRect = r9;
			if (bIsHoriz)
			{
				r9.X -= sizeNear.Width;
				r9.Width += sizeNear.Width + sizeFar.Width;
			}
			else if (bIsVert)
			{
				r9.Y -= sizeNear.Height;
				r9.Height += sizeNear.Height + sizeFar.Height;
			}

			if (bMirroredBorder)
				PaintAdornment(paintBar, AdornmentItem.Border, ref r9, ref paintInfo, bBackground);

			OnBarEvent(BarEvent.PrepareGraphics, paintInfo.gx);
			// The client pass is clipped to the current painting rectangle; the previous clip is
			// put back afterwards and both regions are disposed.
			if ((paintBar & PaintBar.Client) != 0 && paintInfo.gx.Graphics != null)
			{
				oldClipRegion = paintInfo.gx.Clip;
				clipRegion = new Region(paintInfo.r);
				paintInfo.gx.Clip = clipRegion;
			}

			//Begin Titles Painting
			if(this.titles != null)
			{
				Rectangle titlesInner = r9;
				this.titleMargins.DeflateRectangle(ref titlesInner);
				// Titles are painted into the margin strips between the outer and inner
				// rectangles, and the client gets only the inner part.
				Rectangle[] rects = AdornmentPainter.GetMarginsArray(r9, titlesInner, 0);
				this.titles.PaintItems(new SeriesPaintMark(paintInfo.gx), rects);
				r9 = titlesInner;
			}
			//End Titles Painting

			paintInfo.rClient = r9;
			bool b1 = PaintClient(paintBar, ref paintInfo);

			if (clipRegion != null)
			{
				paintInfo.gx.Clip = oldClipRegion;
				if (oldClipRegion != null)
					oldClipRegion.Dispose();
				clipRegion.Dispose();
			}
			// After painting, the rectangle is restored and then reduced by this bar's extent, so
			// the next bar painted with the same info gets the remaining area, as in layout.
			if ((paintBar & PaintBar.Self) != 0)
				paintInfo.r = oldRect;

			if (IsHorizontal)
			{
				int barHeight = barRect.Height;
				if (this.dock == DockArea.DockInTop)
					paintInfo.r.Y += barHeight;
				paintInfo.r.Height -= barHeight;
			}
			else if (IsVertical)
			{
				int barWidth = barRect.Width;
				if (this.dock == DockArea.DockInLeft)
					paintInfo.r.X += barWidth;
				paintInfo.r.Width -= barWidth;
			}
			return b1;
		}

		private void AlignCompactRect(IGraphicsEx gx, DockArea dockArea, ref Rectangle rect)
		{
			ContentLayout layout;
			// The derived bar reports its content size and whether to place it near, centered or
			// far.
			Size size = this.GetCompactDisplaySizeAndLayout(gx, rect, out layout);
			bool bAcross = AdornmentPainter.IsHorizontal(dockArea);
			int extent;
			int end;
			if (bAcross)
			{
				extent = Math.Max(size.Width, this.titlesExtent);
				// Content that does not fit leaves the rectangle unchanged.
				if (extent > rect.Width)
					return;
				end = rect.Right;
				rect.Width = extent;
			}
			else
			{
				extent = size.Height;
				if (extent > rect.Height)
					return;
				end = rect.Bottom;
				rect.Height = extent;
			}

			switch (layout)
			{
				case ContentLayout.Center:
					if (bAcross)
						rect.X += (end - rect.X - extent + 1) / 2;
					else
						rect.Y += (end - rect.Y - extent + 1) / 2;
					break;
				case ContentLayout.Far:
					if (bAcross)
						rect.X = end - extent;
					else
						rect.Y = end - extent;
					break;
			}
		}

		protected int IgnoreLayout
		{
			get
			{
				return this.ignoreLayoutCount;
			}
			set
			{
				this.ignoreLayoutCount = value;
			}
		}

		protected Rectangle PaintRectangle
		{
			get
			{
				return this.paintRect;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this is a vertical docked bar or not.
		/// </summary>
		/// <remarks>
		/// This returns <c>true</c> if this is a vertical docked bar.
		/// Vertical docked bar means a bar whose <see cref="DockArea">Dock</see> property
		/// is either set to <c>DockInLeft</c> or <c>DockInRight</c>.
		/// </remarks>
		internal bool IsVertical
		{
			get
			{
				return this.dock == DockArea.DockInLeft || 
					this.dock == DockArea.DockInRight;
			}
		}
		/// <summary>
		/// Gets a value indicating whether this is a horizontal docked bar or not.
		/// </summary>
		/// <remarks>
		/// This returns <c>true</c> if this is an horizontal docked bar.
		/// Horizontal docked bar means a bar whose <see cref="DockArea">Dock</see> property
		/// is either set to <c>DockInTop</c> or <c>DockInBottom</c>.
		/// </remarks>
		internal bool IsHorizontal
		{
			get
			{
				return this.dock == DockArea.DockInTop || 
					this.dock == DockArea.DockInBottom;
			}
		}

		#endregion
		#endregion
		#region IRequiresFrameAmbient Members

		void IRequiresFrameAmbient.SetAmbient(IFrameAmbient ambient)
		{
			// Reapplying Visible pushes the stored flag to the control and raises VisibleChanged
			// now that an ambient exists.
			this.ambient = ambient;
			Visible = this.visible;
			UpdateHitTestSink();
		}

		// Ambient display values
		Font IAmbientDisplay.AmbientFont
		{
			get
			{
				// The font is the only value here that is read safely without an ambient;
				// GetElementColor, LogicalToPhysical and IsSerializing require one.
				return ambient != null ? ambient.AmbientFont : null;
			}
		}

		void IAmbientDisplay.Repaint()
		{
			Repaint();
		}

		Color IAmbientDisplay.GetElementColor(ElementColor element)
		{
			return ambient.GetElementColor(element);
		}

		void IAmbientDisplay.RecalcLayout()
		{
			if (this.ambient != null)
				ambient.RecalcLayout();
		}

		int IAmbientDisplay.LogicalToPhysical(int v)
		{
			return ambient.LogicalToPhysical(v);
		}

		void IAmbientDisplay.ShowContextMenu(Point pointDevice, IUIObject target, bool bDefault)
		{
		}

		// Ambient margin
		void IFrameAmbient.UpdateMargin(RepaintFlags flags)
		{
			// Title changes force new title measurements, a new best size for auto-sized bars, a
			// frame layout and a ChangeClient notice; any update repaints.
			if((flags & RepaintFlags.TypeMask) != 0)
			{
				barState |= TextStyles.Italic;
				if(this.AutoSize)
					barState |= TextStyles.Dimmed;
				this.RecalcFrameLayout(true);
				OnBarEvent(BarEvent.ChangeClient, true);
			}
			Repaint();
		}

		void IFrameAmbient.GetMargins(ref Size margin, ref Size marginExternal)
		{
			// As the ambient for its own titles, the bar reports no extra margins.
			margin.Width = margin.Height = 0;
			marginExternal.Width = marginExternal.Height = 0;
		}

		bool IFrameAmbient.IsSerializing
		{
			get
			{
				return ambient.IsSerializing;
			}
		}

		#endregion
		#region Virtual Members

		/// <summary>
		/// Computes the default visible. Derived classes can override this
		/// method to return whether this bar should be visible or not by default.
		/// </summary>
		/// <value>Boolean indicating visibility.</value>
		protected virtual bool DefaultVisible
		{
			get { return false; }
		}

		/// <summary>
		/// Computes the display size and how data will be displayed in a compact manner.
		/// Derived classes should override this method.
		/// </summary>
		/// <param name="gx">context where to draw</param>
		/// <param name="rect">rectangle in where to draw</param>
		/// <param name="layout">Contains a hint on how it should be displayed</param>
		/// <returns>Size of bar.</returns>
		protected virtual Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle rect, out ContentLayout layout)
		{
			// By default compact content is placed near, with an empty size.
			layout = ContentLayout.Near;
			return Size.Empty;
		}

		#endregion 
		#region Properties

		/// <summary>
		/// <para>
		/// Gets/Sets back color to be used on this bar.
		/// </para>		
		/// </summary>
		[
		EldevexDescription("DockableBar.BackColor")
		]
		[
		NotifyParentProperty(true)
		]
		public Color BackColor
		{
			get
			{
				// Resolved against the current ambient each time it is read.
				return ambientBackColor.Get(ambient);
			}
			set
			{
				ambientBackColor.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// <para>Gets/Sets the dock border used by the bar.</para>
		/// </summary>
		[
		EldevexDescription("DockableBar.Border")
		]
		[
		NotifyParentProperty(true)
		]
		public DockBorder Border
		{
			get
			{
				return this.dockBorder;
			}
			set
			{
				this.dockBorder = value;
				// Border changes affect compact painting and frame margins, so both are reset
				// before relayout.
				UpdateCompact();
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Gets/Sets z-order of the bar.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int ZOrder
		{
			get
			{
				return zOrder;
			}
			set
			{
				zOrder = value; 
				RecalcFrameLayout(true);
			}
		}

		#endregion
		#region Property Support (ShouldSerializeXxx/ResetXxx methods)

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			// A back color is serialized only when it was set explicitly rather than taken from
			// the ambient.
			return !ambientBackColor.IsFromAmbient;
		}
		public void ResetBackColor()
		{
			BackColor = Color.Empty;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVisible()
		{
			return !(this.visible == this.DefaultVisible);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBorder()
		{
			return !(this.Border == this.DefaultDockBorder);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeDock()
		{
			return !(this.Dock == this.DefaultDock);
		}

		#endregion
		#region Bar events

		/// <summary>
		/// Occurs when the <see cref="Visible"/> status of the underlying Win32 Control changes.
		/// </summary>
		[
		Browsable(false)
		]
		public event EventHandler VisibleChanged;

		/// <summary>
		/// Raise the <see cref="VisibleChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnVisibleChanged(EventArgs e)
		{
			// Raised from the Visible setter and on SetAmbient.
			if(VisibleChanged != null)
				VisibleChanged(this, e);
		}

		#endregion
		#region Layout Support

		protected internal void RecalcFrameLayout(bool bNeedAutoSize)
		{
			// Only auto-sized bars are marked for new frame margins and a new best size; the
			// request then reaches the host unless layout is suppressed or no ambient is set.
			if (bNeedAutoSize && autoSize)
				barState |= TextStyles.Underline | TextStyles.Dimmed;
			if (ambient != null && ignoreLayoutCount == 0)
				((IAmbientDisplay)ambient).RecalcLayout();
		}

		protected internal BarFlags Flags
		{
			get
			{
				return barFlags;
			}
			set
			{
				this.barFlags = value;
			}
		}

		internal TextStyles State
		{
			get
			{
				return barState;
			}
			set
			{
				barState = value;
			}
		}

		/// <summary>
		/// ExternalGap property.
		/// Returns 0 when flag CompactPaint is unset; otherwise
		/// the getter returns the value that was set.
		/// </summary>
		protected int ExternalGap
		{
			get
			{
				if ((barFlags & BarFlags.CompactPaint) == 0)
					return 0;
				else
					return externalGap;
			}
			set
			{
				// Paint and RecalcLayout read the field directly, not this property.
				this.externalGap = value;
			}
		}

		protected Size InternalGap
		{
			get
			{
				return this.internalGap;
			}
			set
			{
				this.internalGap = value;
			}
		}

		protected bool Compact
		{
			get
			{
				return (this.barFlags & BarFlags.Compact) != 0;
			}
			set
			{
				if (value)
					this.barFlags |= BarFlags.Compact;
				else
					this.barFlags &= ~BarFlags.Compact;
				// Compact affects only painting, so it repaints without asking for a new layout.
				this.UpdateCompact();
				Repaint();
			}
		}

		protected TitleCollection Titles
		{
			get
			{
				if(titles == null)
				{
					// Titles are created on first access and connected to this bar as their
					// ambient.
					titles = new TitleCollection();
					AmbientUtils.SetFrameAmbient(titles, this);
				}
				return titles;
			}
		}

		protected internal IAmbientDisplay Ambient
		{
			get
			{
				return ambient;
			}
		}

		protected bool PlotAreaOnly
		{
			get
			{
				return (barFlags & BarFlags.PlotAreaOnly) != 0;
			}
			set
			{
				if(value)
					barFlags |= BarFlags.PlotAreaOnly;
				else
					barFlags &= ~BarFlags.PlotAreaOnly;
				// Plot-area-only changes the space offered for the best size, so a full relayout
				// is requested.
				UpdateCompact();
				RecalcFrameLayout(true);
			}
		}

		#endregion
		#region From Frame

		void IDockableBar.AddToFrame(IFrame obj)
		{
			// Layout requests raised while the derived bar handles Init are held back; the frame
			// is set first so Init can reach it.
			ignoreLayoutCount++;
			frame = obj;
			OnBarEvent(BarEvent.Init, null);
			ignoreLayoutCount--;
		}

		int IDockableBar.ExternalGap
		{
			get { return ExternalGap; }
		}

		IFrame IDockableBar.Frame
		{
			get { return frame; }
		}

		#endregion
	}

	#endregion
}
