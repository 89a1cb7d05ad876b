/*
 * Lays out and paints one band of a chart's plot area, with its own collection of Y axes, an
 * optional title and a background color or adornment. ComputeHeight measures the title band and
 * caches it in zDesp, and UpdateOffsets reads that cache to set offsetFromMin and offsetFromMax.
 * GetInnerBounds and GetTitleBounds then cut those offsets out of the scale info's chart
 * rectangle, so ComputeHeight and UpdateOffsets must run before painting or hit testing. Painting
 * goes through PaintPane, GetAxisPaint and PaintAxes, and each returns early while the pane is
 * hidden. Property setters ask the ambient to repaint, with flags that match how much layout the
 * change affects.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;


namespace DravoTec.NetIEClient
{
	/// <summary>
	/// This class represents a <B>Pane</B> to layout charts, legends, or any other
	/// compatible object.
	/// </summary>	
	[TypeConverter(typeof(DravoTec.NetIEClient.Internal.InstanceDescriptorConverter))]
	public class Pane : MarshalByRefObject, IRequiresAmbient, IRequiresIndex, IPersistable, IUIObject, IDisposable
	{
		/// <summary>
		/// Used as the title band height when there is no title, the layout is vertical and
		/// separation is negative; tMargin is added after a real title's height in the same case.
		/// </summary>
		private const int iMargin = 15;	// left offset
		private const int tMargin = 4;	// top offset

		/// <summary>
		/// Starts at -1 from the internal constructor; ToString shows it one-based, and
		/// ShouldSerializeAxisY is true only above zero.
		/// </summary>
		private int index;
		private IAmbient ambient;
		private bool visible;
		private AmbientColor color;
		private Title title;
		/// <summary>
		/// Set by UpdateOffsets and cleared by ResetOffsets; read by GetInnerBounds, GetTitleBounds
		/// and each axis's ApplyLayout.
		/// </summary>
		private int offsetFromMin;
		private int offsetFromMax;
		private double proportion;
		/// <summary>
		/// A negative value means the band height falls back to tMargin or iMargin in
		/// ComputeHeight.
		/// </summary>
		private int separation;
		/// <summary>
		/// Cached title band height written only by ComputeHeight; -1 until that runs.
		/// </summary>
		private int zDesp;
		private AxisYCollection axes;
		private IAdornment background;

		/// <summary>
		/// Initializes a new instance of the Pane class.
		/// </summary>
		public Pane() : this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Pane class.
		/// </summary>
		/// <param name="index">Index of the pane</param>
		public Pane(int index) : this(null)
		{
			// The chained constructor first sets index to -1, then this line replaces it.
			this.index = index;
		}

		/// <summary>
		/// The ambient may be null here; Invalidate and Repaint do nothing until one is set through
		/// IRequiresAmbient.
		/// </summary>
		internal Pane(IAmbient ambient)
		{
			this.ambient = ambient;
			index = -1;
			separation = -1;
			proportion = 1;
			zDesp = -1;
			// The axis collection gets the same ambient and this pane as its owner.
			axes = new AxisYCollection(ambient, this);
			// Defaults to the ambient's plot area color; BackColor resolves it through the ambient
			// on each read.
			color = new AmbientColor(ElementColor.PlotArea);
			visible = true;
		}
		#region IRequiresAmbient Members
		/// <summary>
		/// Passes the new ambient down to the axes and the title so all share one host.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient value)
		{
			ambient = value;
			AmbientUtils.SetAmbient(axes, value);
			AmbientUtils.SetAmbient(title, value);

			// Keeps an existing title's default alignment at Near, as the Title getter does for a
			// title it creates.
			if(title != null)
				title.AlignmentDefault = StringAlignment.Near;
		}

		#endregion
		#region IRequiresIndex Members

		void IRequiresIndex.SetIndex(int index)
		{
			this.index = index;
		}

		#endregion
		// -------
		// | API |
		// -------
		#region IPersistable Members
		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			// The file content bits decide which groups are read or written; the third argument of
			// each Serialize call is the default value.
			FileContents iFlags = (FileContents)persist.FileContents;
			persist.Serialize("Index", ref index, 0);
			persist.Serialize("Proportion", ref proportion, 1.0);
			persist.Serialize("Separation", ref separation, -1);

			// Back color and inside background are persisted only when the ColorsAndStyles bit is
			// set.
			if( ( iFlags & FileContents.ColorsAndStyles) != 0 )
			{
				color.Serialize("BackColor", persist);
				background = (IAdornment)persist.Serialize("InsideBackground", background, null, ObjFlags.NoCreateInstance);
			}

			// The axes are persisted whatever the content bits are.
			axes = (AxisYCollection)persist.Serialize("Axes", axes, "AxisYCollection", ObjFlags.DeepCopy | ObjFlags.Logged);

			// The title is persisted only when the Titles bit is set.
			if( ( iFlags & FileContents.Titles) != 0 ) 
				title = (Title)persist.Serialize("Title", title, "Title");

			persist.Serialize("Visible", ref visible, true);
		}
		#endregion
		#region IDisposable Members

		/// <summary>
		/// Disposes the axes and, if one was ever created, the title.
		/// </summary>
		void IDisposable.Dispose()
		{
			((IDisposable)axes).Dispose();
			if( title != null)
				((IDisposable)title).Dispose();
		}

		#endregion
		/// <summary>
		/// Does nothing while no ambient is attached.
		/// </summary>
		private void Invalidate()
		{
			if(ambient != null)
				ambient.Repaint(RepaintFlags.Invalidate);
		}

		// Repaint in different ways...
		private void Repaint(RepaintFlags repaintFlags)
		{
			if(ambient != null)
				ambient.Repaint(repaintFlags);
		}

		// Computes the height of the pane title band.
		internal int ComputeHeight(IGraphicsEx gx, bool horizontal)
		{
			// Worked cases: a title 20 high with separation -1 gives 24; no title, separation -1,
			// vertical gives 15; the same but horizontal gives 0; separation 5 gives the title
			// height plus 5.
			int heigth = 0;

			if(title != null)
				heigth = title.GetHeight(gx);

			if (heigth > 0)
			{
				if (separation >= 0)
					heigth += separation;
				else
					heigth += tMargin;
			}
			else
			{
				if (separation >= 0)
					heigth += separation;
				else
					heigth += horizontal? 0 : iMargin;
			}

			// The result is cached because GetTitleBounds and UpdateOffsets read zDesp later, not
			// the return value.
			return (zDesp = heigth);
		}

		internal void PaintAxes(ScaleInfoBase sai, IGraphicsEx gx, RepaintFlags iRepaintFlags, ref Rectangle rcPaintClip)
		{
			if(!visible)
				return;

			axes.PaintAxes(sai, gx, iRepaintFlags, ref rcPaintClip);
		}
		
		internal void PaintAxesWithOffsets(ScaleInfoBase sai, IGraphicsEx gx, int zPos, int zSpace)
		{
			if(!visible)
				return;

			// Each axis gets this pane's offsets so it lays itself out inside the pane's band.
			foreach(Axis ax in axes)
				ax.ApplyLayout(sai, gx, zPos, zSpace, offsetFromMin, offsetFromMax);
		}

		/// <summary>
		/// A hidden pane returns None without painting its title.
		/// </summary>
		internal AxisPaint GetAxisPaint(SeriesPaintMark paint, Rectangle[] arcAxisTotal, AxisPaint iWhat)
		{
			if(!visible)
				return AxisPaint.None;

			// The title is painted only in the Before pass, ahead of the axis paint mask that the
			// collection computes.
			if ((iWhat&AxisPaint.Before)!=0)
				PaintTitle(paint);

			return axes.ComputeAxisPaint(paint, arcAxisTotal, iWhat);
		}

		/// <summary>
		/// The background is painted in 3D or 2D depending on the Show3D flag, and the axes are
		/// laid out afterwards only when asked.
		/// </summary>
		internal void PaintPane(SeriesPaintMark paint, IAdornment Insideadorn, bool paintAxes)
		{
			if(!visible)
				return;

			// Draw the pane background and frame
			if(paint.IsFlag(AttributesFlags.Show3D))
				paintMono3D(paint);
			else
				paintMono(paint, Insideadorn);

			if(paintAxes)
				((AxisCollection)axes).LayoutAxes(paint);
		}

		// Paints the pane background and frame (2D)
		private void paintMono(PaintMarkBase dr, IAdornment Insideadorn)
		{
			Color c;
			bool fillPane;
			Rectangle Rectangle;
			bool bBottom, bTop, bLeft, bRight;
			UsedMargins bottom, top, left, right;
			Color borderColor;

			// Get the fill color of the Pane
			if (dr.IsStyle(ChartStyles.Monochrome))
				c = Color.Transparent;
			else
				c = BackColor;

			// The pane's own Background takes priority over the adornment passed in.
			if (Background != null)
				Insideadorn = background;

			// Filling is skipped when the color is transparent and there is no adornment.
			fillPane = (c != Color.Transparent) || (Insideadorn != null);

			// Get the bounding (paint) rectangle of the Pane
			Rectangle = GetInnerBounds(dr.m_scaleInfo);

			// Fill the pane with the backcolor
			if (fillPane && ((int)dr.m_wPaintBar & 2) != 0)
			{
				// CurrentObject points at this pane only during the fill and is cleared right
				// after.
				dr.m_gx.CurrentObject = this;
				AdornmentPainter.PaintAdornment(dr.m_gx, ref Rectangle, Insideadorn, c);
				dr.m_gx.CurrentObject = null;
			}

			// None returns after the fill. Frame3D draws a sunken edge and returns, unless
			// monochrome, where it falls through to line drawing. Math and FlatFrame fall through,
			// and any other style returns.
			switch (dr.m_axesStyle)
			{
				case AxesStyle.None:
					return;

				case AxesStyle.Frame3D:
					if (!dr.IsStyle(ChartStyles.Monochrome))
					{
						Color edgeColor;
						// The rectangle grows by one pixel in each dimension so the edge surrounds
						// the filled area.
						Rectangle.Width += 1;
						Rectangle.Height += 1;
						// A fully transparent back color is replaced by the ambient foreground
						// color for the edge.
						if (BackColor.A != 0)
							edgeColor = BackColor;
						else
							edgeColor = ((IAmbientDisplay)Ambient).GetElementColor(ElementColor.Foreground);

						SimpleBorderCore.DrawEdge(dr.m_gx, ref Rectangle, BorderCoreType.SunkenFlat, BorderCoreFlag.All, edgeColor, false);
						return;
					}
					break;

				case AxesStyle.Math:
				case AxesStyle.FlatFrame:
					break;

				default:
					return;
			}

			// Non-Math styles draw all four sides; Math draws only the sides whose bit is set in
			// m_usedMargins.
			if (dr.m_axesStyle != AxesStyle.Math)
			{
				bBottom = bTop = bLeft = bRight = true;
			}
			else
			{
				if(dr.m_scaleInfo.m_bHorizontal)
				{
					bottom = UsedMargins.Bottom; 
					top    = UsedMargins.Top; 
					left   = UsedMargins.Left; 
					right  = UsedMargins.Right;
				}
				else
				{
					// In a vertical layout the margin bits are remapped, so bBottom tests Left,
					// bTop tests Right, bLeft tests Bottom and bRight tests Top.
					bottom = UsedMargins.Left; 
					top    = UsedMargins.Right; 
					left   = UsedMargins.Bottom; 
					right  = UsedMargins.Top;
				}
				bBottom = (dr.m_scaleInfo.m_usedMargins & bottom) != 0? true: false; 
				bTop    = (dr.m_scaleInfo.m_usedMargins & top)    != 0? true: false; 
				bLeft   = (dr.m_scaleInfo.m_usedMargins & left)   != 0? true: false; 
				bRight  = (dr.m_scaleInfo.m_usedMargins & right)  != 0? true: false;
			}

			// Monochrome forces black; otherwise Color.Empty is passed to CreatePen.
			borderColor = dr.IsStyle(ChartStyles.Monochrome)? Color.Black: Color.Empty;
			AxisY axisY = dr.m_axisY;
			// The Y axis pen draws the two vertical edges, left for bBottom and right for bTop;
			// Inverted only reverses each line's direction.
			Pen pen = axisY.Line.CreatePen(borderColor);
			try
			{
				if ((axisY.Style&AxisStyles.Inverted)!=0)
				{
					// Inverted
					if(bBottom)
						dr.m_gx.DrawLine(pen, Rectangle.Left, Rectangle.Top, Rectangle.Left, Rectangle.Bottom);
					if(bTop)
						dr.m_gx.DrawLine(pen, Rectangle.Right, Rectangle.Top, Rectangle.Right, Rectangle.Bottom);
				}
				else
				{
					// Not Inverted
					if(bBottom)
						dr.m_gx.DrawLine(pen, Rectangle.Left, Rectangle.Bottom, Rectangle.Left, Rectangle.Top);
					if(bTop)
						dr.m_gx.DrawLine(pen, Rectangle.Right, Rectangle.Bottom, Rectangle.Right, Rectangle.Top);
				}
			}
			finally
			{
				pen.Dispose();
			}

			// The X axis pen draws the two horizontal edges, top for bRight and bottom for bLeft.
			Axis axisX = dr.m_axisX;
			pen = axisX.Line.CreatePen(borderColor);
			try
			{
				if ((axisX.Style&AxisStyles.Inverted)!=0)
				{
					// Inverted
					if(bRight)
						dr.m_gx.DrawLine(pen, Rectangle.Right, Rectangle.Top, Rectangle.Left, Rectangle.Top);
					if(bLeft)
						dr.m_gx.DrawLine(pen, Rectangle.Right, Rectangle.Bottom, Rectangle.Left, Rectangle.Bottom);
				}
				else
				{
					// Not Inverted
					if(bRight)
						dr.m_gx.DrawLine(pen, Rectangle.Left, Rectangle.Top, Rectangle.Right, Rectangle.Top);
					if(bLeft)
						dr.m_gx.DrawLine(pen, Rectangle.Left, Rectangle.Bottom, Rectangle.Right, Rectangle.Bottom);
				}
			}
			finally
			{
				pen.Dispose();
			}
		}

		// Paints the pane background and frame (3D)
		private void paintMono3D(PaintMarkBase dr)
		{
			Color colorFull;
			ScaleInfoBase sai;
			bool hasFloor;
			Rectangle rc;
			int zSpace;
			Pen pen;
			SolidBrush Brush;
			bool bPen;
			int scrollbarSize;
			int barHeight;
			bool allowScroll;
			Color fntColor;
			
			sai = dr.m_scaleInfo;
			// If we have a floor, we have two lines looking like walls.
			hasFloor = sai.HasFloor;

			colorFull = dr.IsStyle(ChartStyles.Monochrome)? Color.Transparent: BackColor;

			// The wall thickness is converted from logical to physical units.
			zSpace = dr.m_scaleInfo.LogicalToPhysical(sai.m_wallWidth);

			// Get the bounding (paint) rectangle of the Pane
			rc = GetInnerBounds(sai);

			dr.m_gx.CurrentObject = null;

			switch (dr.m_axesStyle)
			{
				case AxesStyle.Frame3D:
				case AxesStyle.FlatFrame:
				{
					// Outside monochrome a fully transparent color is replaced by the foreground
					// color so the walls stay visible.
					if (!dr.IsStyle(ChartStyles.Monochrome) && colorFull.A == 0)
						colorFull = ((IAmbientDisplay)Ambient).GetElementColor(ElementColor.Foreground);

					// bPen tells whether this method owns the pen and must dispose it.
					pen = dr.CreateBorderPen(colorFull, BorderEffect.Opposite, out bPen);
					Brush  = new SolidBrush(colorFull);
					dr.m_engine3D.SelectColor(dr.m_gx, Brush, colorFull, BorderEffect.None);

					allowScroll = sai.IsStyle(ChartStyles.ScrollBars) && sai.IsStyle(ChartStyles.AllowScroll);
					// With scrolling allowed and AutoScroll on, a wall is at least 8 thick to
					// leave room for a scrollbar; zSpace 4 becomes 8, and zSpace 12 stays 12.
					scrollbarSize = (allowScroll && dr.m_axisY.AutoScroll)? Math.Max(zSpace, 8): zSpace;
					barHeight = (allowScroll && dr.m_axisX.AutoScroll)? Math.Max(zSpace, 8): zSpace;

					// Drawing is attributed to this pane while the cuboids are drawn, then cleared
					// before returning.
					dr.m_gx.CurrentObject = this;	// Redirect to the Pane (to store zSortData).

					Point3D ptMin3 = new Point3D(), ptMax3 = new Point3D();

					// Wall between the X and Y axes
					ptMin3.x = sai.m_xWall;
					// m_x3DSig picks the side of m_xWall the wall grows toward.
					ptMax3.x = sai.m_xWall + scrollbarSize * sai.m_x3DSig;
					ptMin3.y = rc.Y;
					// With a floor, the wall reaches down by barHeight to meet it.
					ptMax3.y = rc.Bottom + (hasFloor? barHeight: 0);
					// The depth range is extended by zSpace on the side given by m_zSig: a
					// positive sign gives 0 to zMax+zSpace, otherwise -zSpace to zMax.
					ptMin3.z = sai.m_zSig > 0? 0: -zSpace;
					ptMax3.z = sai.m_zSig > 0? sai.m_zMax + zSpace: sai.m_zMax;
					dr.m_engine3D.Cuboid(dr.m_gx, ptMin3, ptMax3, Brush, pen, null, Face.All, Flag3D.None);

					// Wall between the Z and Y axes
					ptMin3.x = rc.Left;
					ptMax3.x = rc.Right;
					ptMin3.z = sai.m_zWall;
					ptMax3.z = sai.m_zWall + zSpace * sai.m_zSig;
					dr.m_engine3D.Cuboid(dr.m_gx, ptMin3, ptMax3, Brush, pen, null, Face.All, Flag3D.None);

					if(hasFloor)
					{
						// Wall between the X and Z axes
						ptMin3.x = rc.Left;
						ptMax3.x = rc.Right;
						ptMin3.y = rc.Bottom;
						ptMax3.y = rc.Bottom + barHeight;
						ptMin3.z = 0;
						ptMax3.z =  sai.m_zMax;
						dr.m_engine3D.Cuboid(dr.m_gx, ptMin3, ptMax3, Brush, pen, null, Face.All, Flag3D.None);
					}

					Brush.Dispose();
					if(bPen)
						pen.Dispose();

					dr.m_gx.CurrentObject = null;
					return;
				}

				case AxesStyle.Math:
				{
					//  Draw the bounding lines on axes X, Z & Y
					fntColor = dr.IsStyle(ChartStyles.Monochrome)? Color.Black: Color.Empty;
					Axis axisX = dr.m_axisX;
					pen = axisX.Line.CreatePen(fntColor);
					dr.m_engine3D.DrawLine(dr.m_gx, pen, sai.m_xWall, rc.Y-1, 0, sai.m_xWall, rc.Bottom, 0);
					pen.Dispose();
					AxisY axisY = dr.m_axisY;
					pen = axisY.Line.CreatePen(fntColor);
					dr.m_engine3D.DrawLine(dr.m_gx, pen, rc.Left, rc.Bottom, 0, rc.Right+1, rc.Bottom, 0);
					dr.m_engine3D.DrawLine(dr.m_gx, pen, sai.m_xWall, rc.Bottom, 0, sai.m_xWall, rc.Bottom, sai.m_zMax);
					pen.Dispose();
					return;
				}

				default:
					return;
			}
		}

		// Paints the pane title
		private void PaintTitle(SeriesPaintMark paint)
		{
			// Highlight state stays Never unless a highlight mode is active, and then the resolver
			// decides.
			ScaleInfoBase sai = paint.m_scaleInfo;
			if(!HasTitle(paint))
				return;

			Rectangle rc = GetTitleBounds(sai);
			HighlightState state = HighlightState.Never;
			if(paint.m_modeHighlight != 0)
				state = paint.m_highlightManager.Resolver.GetState(HighlightType.Pane, this);

			title.DrawTitle(paint, null, ref rc, true, state);
		}

		/// <summary>
		/// A title is never drawn or hit in a rotated view, even when one exists.
		/// </summary>
		private bool HasTitle(PaintMarkBase dr)
		{
			return title != null && !dr.m_rotatedView;
		}

		/// <summary>
		/// Axes are tested first, then the inner area unless borderOnly is set, then the title; the
		/// first match is returned.
		/// </summary>
		internal IUIObject HitTest(SeriesPaintMark paint, Rectangle[] arcAxisTotal, int x, int y, bool borderOnly)
		{
			IUIObject E;

			E = axes.HitTestAxes(paint, arcAxisTotal, x, y, borderOnly);
			if(E != null)
				return E;

			if(!borderOnly && GetInnerBounds(paint.m_scaleInfo).Contains(x, y))
				return this;

			if(HasTitle(paint) && GetTitleBounds(paint.m_scaleInfo).Contains(x, y))
				return title;

			return null;
		}

		/// <summary>
		/// A hidden pane has empty bounds, which also makes it miss hit tests on its area.
		/// </summary>
		internal Rectangle GetInnerBounds(ScaleInfoBase sai)
		{
			if(!visible)
				return Rectangle.Empty;

			Rectangle rc = (Rectangle)sai.m_rcChart;

			// Horizontal layouts narrow the X range. Vertical ones move down by offsetFromMax and
			// shrink by both offsets: Y 10, height 300, offsets 50 and 20 give Y 30, height 230.
			if(sai.m_bHorizontal)
			{
				rc.X += offsetFromMin;
				rc.Width -= offsetFromMin + offsetFromMax;
			}
			else
			{
				rc.Y += offsetFromMax;
				rc.Height -= offsetFromMin + offsetFromMax;
			}
			return rc;
		}

		private Rectangle GetTitleBounds(ScaleInfoBase sai)
		{
			Rectangle rc;
			rc = (Rectangle)sai.m_rcChart;

			// Shifts by the scale info's depth offset, not by the pane's own zDesp.
			rc.Y -= sai.m_zDesp;
			rc.X += sai.m_zDesp;

			// The band is as thick as the cached zDesp. Vertical example: shifted Y 10,
			// offsetFromMax 44, zDesp 24 give Y 31 and height 24.
			int height = zDesp;
			if(sai.m_bHorizontal)
			{
				rc.X = rc.Right - offsetFromMax - 1; 
				rc.Width = height;
			}
			else
			{
				rc.Y += offsetFromMax - height + 1;
				rc.Height = height;
			}
			return rc;
		}

		internal void DockTitle(ScaleInfoBase sai)
		{
			if(title == null) 
				return;

			// Dock side matches where GetTitleBounds places the band: right in horizontal layouts,
			// top otherwise.
			title.Dock = sai.m_bHorizontal? DockArea.Right: DockArea.Top;
		}

		internal void UpdateOffsets(int zMax, double minp, double maxp, ref int hSpace, ref int vSpace)
		{
			// hSpace and vSpace are caller totals passed by ref, so each call changes the base the
			// next pane starts from.
			hSpace += zDesp;
			vSpace -= zDesp;

			// Sets the fields that define the insideMargin.
			offsetFromMin = (int)((minp-proportion) *zMax / maxp + vSpace); 
			offsetFromMax = (int)((maxp - minp) *zMax / maxp + hSpace); 
		}

		internal int OffsetFromMin
		{
			get {return offsetFromMin;}
		}
		internal int OffsetFromMax
		{
			get {return offsetFromMax;}
		}

		internal void ResetOffsets()
		{
			offsetFromMax = offsetFromMin = 0;
		}

		internal int Index
		{
			get {return index;} 
		}

		internal IAmbient Ambient
		{
			get {return ambient;} 
		}

		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.Pane;
			}
		}
		object IHitTestElement.ContextData
		{
			get { return null; }
		}
		int IUIObject.GetCommandMenu()
		{
			// EditTitle is enabled only when title changes are allowed and the title is absent or
			// not rich text; the method then returns a fixed value.
			ICommand command = ambient.GetCommand(CommandId.EditTitle);
			command.Enabled = (ambient.ScaleInfo.IsChangeAllowed(AllowChanges.Titles) && (title == null || !title.RichText));
			return 34;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
		{
			switch((CommandId)e.nID)
			{
				case CommandId.Color:
				{
					// A fully transparent current color sets the chart's BackColor instead of the
					// pane's.
					Color oldColor = BackColor;
					Color newColor = ambient.GetPaletteColor(e.nID2);
					if(oldColor.A == 0)
					{
						((Chart)ambient).BackColor = newColor;
					}
					else if(color.IsFromAmbient)
					{	//append
						Chart chart = (Chart)ambient;
						chart.PlotAreaColor = AdornmentPainter.ApplyAlpha(chart.PlotAreaColor.A, newColor);
					}
					else 
					{
						// Otherwise the pane's own color is replaced, keeping its existing alpha.
						BackColor = AdornmentPainter.ApplyAlpha(color.Get(null).A, newColor);
					}
					break;
				}

				case CommandId.EditTitle:
					handled = false;
					// Reading Title creates one if it is missing, so the refresh always has an
					// object.
					Title.RefreshTitle();
					break;

				default:
					// Unhandled commands are marked to continue to other handlers.
					e.bContinue = true;
					break;
			}
		}

		string IUIObject.GetString(UIString which)
		{
			switch(which)
			{
				case UIString.Text:
					if(title != null)
						return title.Text;
					return String.Empty;

				case UIString.Identity:
					// Example: index 2 gives "B,2".
					return String.Format(CultureInfo.InvariantCulture, "{0},{1}", 'B', index);
			}

			return String.Empty;
		}

		object IUIObject.GetValue(UIValue Id)
		{
			switch(Id)
			{
				case UIValue.BackColor:	return BackColor;
			}
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		/// <summary>
		/// Returns a String that represents the current Pane.
		/// </summary>
		public override string ToString()
		{
			// Index 0 gives "Pane #1"; the default -1 gives "Pane #0".
			return "Pane #" + (index+1).ToString(CultureInfo.InvariantCulture);
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Visible"]/*' />
		[SfxDescription("Pane.Visible")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool Visible
		{
			get {return visible;}
			set
			{
				visible = value;
				// Hiding or showing changes the bounds every pane derives, so scales, bounds, axes
				// and legends are all recalculated.
				Repaint(RepaintFlags.UpdateScaleInfo|RepaintFlags.RecalculateNumericScale|RepaintFlags.RecalculateTimeScale|RepaintFlags.RecalculateTextScale|RepaintFlags.RecalculateLabelSize|RepaintFlags.RecalculateBounds|RepaintFlags.Invalidate|RepaintFlags.RecalculateAxis|RepaintFlags.SynchronizeLegends|RepaintFlags.UpdatePlotArea);
			}
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Axes"]/*' />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxisYCollection Axes
		{
			get {return axes;}
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.AxisY"]/*' />
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[SfxDescription("Pane.AxisY")]
		public AxisY AxisY
		{
			// AxisY is the collection's first axis.
			get {return axes[0];}
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Proportion"]/*' />
		[SfxDescription("Pane.Proportion")]
		[NotifyParentProperty(true)]
		[DefaultValue(1.0)]
		public double Proportion
		{
			get { return proportion; }
			set
			{
				this.proportion = value;
				Repaint(RepaintFlags.UpdateScaleInfo|RepaintFlags.Invalidate);
			}
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Separation"]/*' />
		[NotifyParentProperty(true)]
		[SfxDescription("Pane.Separation")]
		[DefaultValue(-1)]
		public int Separation
		{
			get { return separation; }
			set
			{
				this.separation = value;
				Repaint(RepaintFlags.UpdateScaleInfo|RepaintFlags.Invalidate);
			}
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Title"]/*' />
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[SfxDescription("Pane.Title")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public Title Title
		{
			get 
			{
				// Created on first read, so reading Title makes ShouldSerializeTitle return true
				// from then on.
				if(title == null)
				{
					title = new Title();
					title.AlignmentDefault = title.Alignment = StringAlignment.Near;
					AmbientUtils.SetAmbient(title, ambient);
				}
				return title;
			}
			set 
			{
				title = value;
				Repaint(RepaintFlags.UpdateScaleInfo|RepaintFlags.Invalidate);
			}
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Background"]/*' />
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IAdornment Background
		{
			get { return background; }
			set
			{
				background = value;
				if(background != null)
				{
					// The host becomes null when the ambient does not implement IAdornmentHost.
					background.Host = Ambient as IAdornmentHost;
				}
				Invalidate();
			}
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.BackColor"]/*' />
		[SfxDescription("Pane.BackColor")]
		public Color BackColor
		{
			get { return color.Get(ambient); }
			set
			{
				color.Set(value);
				Invalidate();
			}
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.BoundingRectangle"]/*' />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Rectangle BoundingRectangle
		{
			get
			{
                // Scale info is refreshed first so the offsets and chart rectangle are current.
                ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				return GetInnerBounds(ambient.ScaleInfo);
			}
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.ShouldSerializeBackColor"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			// A color that follows the ambient is not serialized.
			return !(color.IsFromAmbient);
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.ResetBackColor"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBackColor()
		{
			color.Set(Color.Empty);
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.ShouldSerializeTitle"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTitle()
		{
			return (title != null);
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.ShouldSerializeAxisY"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAxisY()
		{
			// Only panes with an index above zero serialize their first axis.
			return (index > 0);
		}
	}
}
