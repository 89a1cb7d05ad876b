/*
 * Builds per-chart drawing state for series and then paints one chart frame. The constructors copy
 * scale, highlight and 3D settings from a chart and clone its global attributes. Gallery
 * properties then adjust the horizontal, 3D, cluster and stacked flags, the 3D engine and the
 * per-pane slots. PaintFrame paints the background, checks that the chart can be drawn, and then
 * calls ComputeAxisPaint, the marker or label drawing, and PaintAxes in that order. The AxisPaint
 * value returned by ComputeAxisPaint is passed to PaintAxes so that parts deferred until after the
 * markers are drawn there.
 */
using System.Drawing;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	internal sealed partial class SeriesPaintMark : PaintMarkBase
	{
		#region Fields
		private Chart m_chart;
		private IAmbient m_ambient;
		private AttributesBase m_attributesOrg, m_attributesBase;
		private MultiFlag m_multiMaskBase, m_multiMaskPoint;
		private PointLabelOrganizer m_labelOrganizer;
		private Brush m_labelBackBrush, m_brushAlternate, m_brushHatch;
		private Pen m_labelBorderPen;
		private Color m_clrLastFill, m_clrLastAlternate;
		private FillMode m_lastFillMode;
		private System.Drawing.Drawing2D.HatchStyle m_lastPattern;
		private LineInfo m_lastBorderLine;
		private PaneCollection m_panes;
		/// <summary>
		/// One entry per pane, allocated only when m_panes is kept by the constructor.
		/// </summary>
		private PaneState[] m_paneStates;
		private IEngine3D m_savedEngine3D;
		private DravoTec.NetIEClient.Internal.Highlight.SeriesPointInfo m_highlightPoint;
		private bool m_connectedMarkers, m_fixedSpacing, m_hasAxisAttributes, bUserPoints, m_contour, m_stacked;
		private static Image watermarkImage;

		// Side-by-side and cluster slot reached in each pane, so a pane resumes where it left off.
		private struct PaneState
		{
			public int side, cluster;
		}
		#endregion Fields

		/// <summary>
		/// Sets only the graphics surface, the paint bar set and the highlight state; every
		/// chart-derived field keeps its default.
		/// </summary>
		public SeriesPaintMark(IGraphicsEx gx)
		{
			this.m_gx = gx;
			this.m_wPaintBar = PaintBar.All;
			this.m_highlightState = HighlightState.Normal;
		}

		/// <summary>
		/// Chains to the full constructor as a non-detecting painter with the 3D rectangle
		/// adjustment on, then attaches the graphics surface.
		/// </summary>
		public SeriesPaintMark(Chart chart, IGraphicsEx gx) : this(chart, false, true)
		{
			this.m_gx = gx;
		}

		public SeriesPaintMark(Chart chart, bool detecting, bool adjustFor3D)
		{
			this.m_chart = chart;
			this.m_ambient = chart;
			this.m_culture = this.m_ambient.Culture;
			this.m_scaleInfo = this.m_ambient.ScaleInfo;
			this.m_engine3D = this.m_scaleInfo.m_engine3D;
			this.m_wPaintBar = PaintBar.All;
			this.m_bDetecting = detecting;
			if (this.m_scaleInfo.m_bUseXData)
			{
				this.m_flags |= PaintMarkFlags.UseXData;
			}
			this.m_nDepth = this.m_scaleInfo.m_nDepth;
			this.m_nSideBySide = this.m_scaleInfo.m_nSideBySide;
			this.m_highlightManager = chart.Highlight;
			this.m_highlightState = HighlightState.Normal;
			// Detecting mode never highlights; otherwise highlighting stays on only when the
			// manager's mode has the On bit.
			if (detecting)
			{
				this.m_modeHighlight = DravoTec.NetIEClient.Internal.Highlight.HighlightModes.None;
			}
			else
			{
				this.m_modeHighlight = this.m_highlightManager.Mode;
				if ((this.m_modeHighlight & DravoTec.NetIEClient.Internal.Highlight.HighlightModes.On) != 0)
				{
					// The resolver is asked about three highlight kinds using one shared
					// SeriesPointInfo, and each answer other than No sets its own paint flag.
					DravoTec.NetIEClient.Internal.Highlight.IHighlightResolver resolver = this.m_highlightManager.Resolver;
					this.m_highlightPoint = new DravoTec.NetIEClient.Internal.Highlight.SeriesPointInfo();
					if (resolver.CanHighlight(DravoTec.NetIEClient.Internal.Highlight.HighlightType.Series, this.m_highlightPoint) != DravoTec.NetIEClient.Internal.Highlight.Highlightable.No)
					{
						this.m_flags |= PaintMarkFlags.HighlightSeries;
						this.m_highlightedSeries = this.m_highlightPoint.Series;
					}
					if (resolver.CanHighlight(DravoTec.NetIEClient.Internal.Highlight.HighlightType.Point, this.m_highlightPoint) != DravoTec.NetIEClient.Internal.Highlight.Highlightable.No)
					{
						this.m_flags |= PaintMarkFlags.HighlightPoint;
					}
					if (resolver.CanHighlight(DravoTec.NetIEClient.Internal.Highlight.HighlightType.SeriesPoint, this.m_highlightPoint) != DravoTec.NetIEClient.Internal.Highlight.Highlightable.No)
					{
						this.m_flags |= PaintMarkFlags.HighlightMarker;
					}
				}
				else
				{
					this.m_modeHighlight = DravoTec.NetIEClient.Internal.Highlight.HighlightModes.None;
				}
			}
			// The attribute setup below runs only on the first validation; any count above one
			// returns here.
			this.m_nValidated++;
			if (this.m_nValidated > 1)
			{
				return;
			}
			this.m_attributesOrg = this.m_ambient.GlobalAttributes.Clone();
			// Base, current and original attributes are the same clone, so later flag edits on
			// m_attributesOrg are seen through all three.
			this.m_attributesBase = (this.m_attributesThis = this.m_attributesOrg);
			this.m_attributesThis.markerSize = (short)this.m_scaleInfo.LogicalToPhysical((int)this.m_attributesThis.markerSize);
			this.m_attributesThis.pointLabels.textColor = this.ResolveColor(ElementColor.PointLabels, this.m_attributesOrg.pointLabels.textColor);
			this.m_nDepthVal = this.m_chart.View3D.Depth;
			this.m_rotatedView = this.m_chart.View3D.Rotated;
			this.m_dwTypeExVal = this.m_chart.ExtraStyle;
			this.m_dwMultiMask = (this.m_multiMaskBase = this.m_ambient.GlobalAttributes.multiMask);
			// The m_dwTypeProp bits tested from here on are read after applying the gallery's type
			// properties.
			this.ApplyGalleryProps(this.m_attributesOrg.typeProp);
			// Panes are kept only when the chart serializes panes and the gallery has axes;
			// otherwise m_panes and m_paneStates stay null.
			this.m_panes = (this.m_chart.ShouldSerializePanes() && (this.m_dwTypeProp & GalleryProp.Axis) != 0) ? this.m_chart.Panes : null;
			if (this.m_panes != null)
			{
				this.m_paneStates = new PaneState[this.m_panes.Count];
			}
			if ((this.m_dwTypeProp & GalleryProp.Horz) == 0)
			{
				this.m_attributesOrg.flags &= ~AttributesFlags.Horizontal;
			}
			if ((this.m_dwTypeProp & GalleryProp.No3D) != 0)
			{
				this.m_attributesOrg.flags &= ~AttributesFlags.Show3D;
			}
			Attributes3D view = this.m_chart.View3D;
			// A gallery that cannot show a 3D view, on a rotated view, gets a fresh enabled view
			// and engine and is treated as not rotated.
			if ((this.m_dwTypeProp & GalleryProp.No3DView) != 0 && this.m_rotatedView)
			{
				view = new Attributes3D(null);
				view.Enabled = true;
				this.m_engine3D = new Renderer3D(view);
				this.m_rotatedView = false;
			}
			bool multiGallery = this.IsMulti(MultiFlag.Gallery);
			// Cluster is cleared for flat axis galleries and NoCluster galleries. MustCluster
			// forces it only on unstacked, non-multi-stacked charts, and not on a multi-gallery
			// axis chart.
			if ((!this.IsFlag(AttributesFlags.Show3D) && (this.m_dwTypeProp & GalleryProp.Axis) != 0) || (this.m_dwTypeProp & GalleryProp.NoCluster) != 0)
			{
				this.m_attributesOrg.flags &= ~AttributesFlags.Cluster;
			}
			else if ((this.m_dwTypeProp & GalleryProp.MustCluster) != 0)
			{
				if ((!multiGallery || (this.m_dwTypeProp & GalleryProp.Axis) == 0) && this.m_attributesOrg.stacked == Stacked.No && !this.m_scaleInfo.m_multiStacked)
				{
					this.m_attributesOrg.flags |= AttributesFlags.Cluster;
				}
			}
			// Single-gallery charts drop stacking when the gallery cannot stack, and they force
			// horizontal layout when the gallery is always horizontal.
			if (!multiGallery)
			{
				if ((this.m_dwTypeProp & GalleryProp.Stacked) == 0)
				{
					this.m_attributesOrg.stacked = Stacked.No;
				}
				if ((this.m_dwTypeProp & GalleryProp.AlwaysHorz) != 0)
				{
					this.m_attributesOrg.flags |= AttributesFlags.Horizontal;
				}
				if (this.m_attributesOrg.gallery == Gallery.Contour)
				{
					// A contour is viewed straight down: AngleX 90, no perspective, rotated, with
					// Cluster and Show3D forced on.
					view = new Attributes3D(null);
					view.Enabled = true;
					view.AngleX = 90;
					view.AngleY = 0;
					view.Perspective = 0;
					view.Rotated = (this.m_rotatedView = true);
					this.m_engine3D = new Renderer3D(view);
					this.m_attributesOrg.flags |= (AttributesFlags.Cluster | AttributesFlags.Show3D);
					// The zero-height check avoids a division by zero; in that case the View3D
					// depth read earlier stays.
					if (this.m_scaleInfo.m_rcControl.Height != 0)
					{
						this.m_nDepthVal = AdornmentPainter.MulDiv(100, this.m_scaleInfo.m_rcControl.Width, this.m_scaleInfo.m_rcControl.Height);
					}
					this.m_contour = true;
				}
			}
			// Without Show3D the rotation is dropped and a default engine replaces any engine
			// chosen above.
			if ((this.m_attributesOrg.flags & AttributesFlags.Show3D) == 0)
			{
				this.m_rotatedView = false;
				this.m_engine3D = Renderer3D.Create();
			}
			if (detecting)
			{
				// Detection draws without shadows and in monochrome; the shadow is removed by
				// cloning whichever view is current, the chart's or the replacement.
				if (this.m_engine3D.Shadow != Shadow.None)
				{
					Attributes3D view3 = view.Clone();
					view3.Shadow = Shadow.None;
					view3.Enabled = view.Enabled;
					this.m_engine3D = new Renderer3D(view3);
				}
				this.m_dwMultiMask &= ~MultiFlag.Shadow;
				this.m_dwTypeExVal |= ChartStyles.Monochrome;
			}
			// adjustFor3D lets the caller leave out the 3D resizing of the control and chart rectangles.
			if (adjustFor3D)
			{
				this.AdjustFor3DView();
			}
			this.m_axesStyle = chart.AxesStyle;
			this.m_axisX = this.m_attributesOrg.axisX;
			this.m_axisY = this.m_attributesOrg.axisY;
			// Spacing counts as fixed unless the X axis is non-linear.
			this.m_fixedSpacing = ((this.m_axisX.Flags & AxisFlags.NonLinear) == 0);
			this.m_hasAxisAttributes = ((this.m_axisX.Flags & AxisFlags.PointAttr) != 0);
		}

		/// <summary>
		/// Returns true only with no license error, no serialization in progress, nonzero series
		/// and point counts, and no invalid-gallery flag. A_0 asks for the failure text in A_1,
		/// which stays null on success or when A_0 is false. A license message may be a format
		/// string that takes the license argument.
		/// </summary>
		private bool TryGetGalleryError(bool A_0, out string A_1)
		{
			A_1 = null;
			if (this.m_chart.HasLicenseError)
			{
				if (A_0)
				{
					string licenseArgument;
					string message = this.m_chart.GetLicenseStatus(out licenseArgument);
					A_1 = this.m_ambient.GetStringFromTable(message);
					if (licenseArgument != null)
					{
						A_1 = string.Format(this.m_culture, A_1, new object[]
						{
							licenseArgument
						});
					}
				}
				return false;
			}
			if (!this.m_chart.IsSerializing && this.m_scaleInfo.m_seriesCount != 0 && this.m_scaleInfo.m_pointCount != 0)
			{
				if ((this.m_scaleInfo.m_flags & ScaleFlags.InvalidGallery) == 0)
				{
					return true;
				}
				if (A_0)
				{
					A_1 = this.m_ambient.GetStringFromTable("GalleryInconsistency");
				}
				return false;
			}
			if (A_0)
			{
				A_1 = this.m_ambient.GetStringFromTable("NoData");
			}
			return false;
		}

		/// <summary>
		/// Despite its name, this returns true when the chart can be drawn; it asks
		/// TryGetGalleryError without the message text.
		/// </summary>
		private bool HasGalleryError()
		{
			string text;
			return this.TryGetGalleryError(false, out text);
		}

		/// <summary>
		/// A_1 reports the mark count plus the scroll position when axes are drawn, and 0
		/// otherwise. The background is painted even when the chart itself cannot be drawn.
		/// </summary>
		internal void PaintFrame(IFrame A_0, out int A_1)
		{
			A_1 = 0;
			string text;
			bool flag = this.TryGetGalleryError(true, out text);
			if ((this.m_wPaintBar & PaintBar.Background) != 0)
			{
				this.PaintBarAdornment(this.m_wPaintBar, A_0.Background, flag, A_0.Origin);
			}
			if (this.IsStyle(ChartStyles.PaintNoChart))
			{
				return;
			}
			// An empty or inverted chart rectangle leaves nothing to plot.
			if (this.m_scaleInfo.m_rcChart.right <= this.m_scaleInfo.m_rcChart.left || this.m_scaleInfo.m_rcChart.bottom <= this.m_scaleInfo.m_rcChart.top)
			{
				return;
			}
			this.m_ambient.PrepareGraphics(this.m_gx);
			AxisPaint axisPaint = AxisPaint.None;
			bool flag2 = (this.m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0;
			bool flag3 = this.IsFlag(AttributesFlags.Show3D);
			bool flag4 = false;
			// PrepareDrawing runs only for a drawable chart, and ReleaseResources is paired with
			// it only when it returned true.
			bool flag5 = flag && this.PrepareDrawing(flag2);
			string licenseText = this.m_chart.License.GetNagMessage();
			CustomPaintEventArgs paintArgs = new CustomPaintEventArgs(this.m_gx.Graphics, this.m_scaleInfo.m_rcControl.Width, this.m_scaleInfo.m_rcControl.Height);
			this.m_chart.OnPrePaint(paintArgs);
			// A pre-paint handler that sets Handled skips the series and the axes, but the
			// post-paint event is still raised.
			if (!paintArgs.Handled)
			{
				if (flag)
				{
					this.m_chart.StopLoadingAnimation();
					axisPaint = this.ComputeAxisPaint(flag3, flag2);
					flag4 = true;
					if (flag2)
					{
						this.RenderMarkers();
						A_1 = this.m_scaleInfo.m_nNumMark + this.m_scaleInfo.m_nScrollPos;
					}
					else
					{
						this.DrawSeriesLabels();
					}
				}
				else if (this.m_chart.DrawLoadingImage(this.m_gx) && !this.m_chart.License.IsRuntimeAllowed())
				{
					this.DrawCaption(this.m_chart.Font, text);
					licenseText = null;
				}
			}
			if (flag4)
			{
				this.PaintAxes(flag3, flag2, axisPaint);
			}
			if (flag5)
			{
				this.ReleaseResources();
			}
			this.m_chart.OnPostPaint(paintArgs);
			if (licenseText != null && !this.m_chart.License.IsAllowedHost(true))
			{
				Font font = ((IAmbientDisplay)this.m_ambient).AmbientFont;
				Brush brush = new SolidBrush(((IAmbientDisplay)this.m_ambient).GetElementColor(ElementColor.Watermark));
				// The nag text is centred in a strip one font height tall along the bottom of the
				// control.
				Rectangle rcPaint = (Rectangle)this.m_scaleInfo.m_rcControl;
				int height = font.Height;
				rcPaint.Y = rcPaint.Bottom - height;
				rcPaint.Height = height;
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				// The current object is cleared while the text is drawn and then restored.
				object currentObject = this.m_gx.CurrentObject;
				this.m_gx.CurrentObject = null;
				this.m_gx.DrawString(licenseText, font, brush, rcPaint, format);
				this.m_gx.CurrentObject = currentObject;
				brush.Dispose();
			}
			if ((this.m_chart.License.GetEnabledFeatures() & LocaleOptions.Option26) != 0)
			{
				DrawWatermark(this.m_gx, this.m_chart, 0f);
			}
		}

		/// <summary>
		/// Lays out panes and axes and paints the parts flagged Before. It returns the combined
		/// AxisPaint bits from panes and X axes so that PaintAxes can draw the After parts over the
		/// markers.
		/// </summary>
		private AxisPaint ComputeAxisPaint(bool show3D, bool hasAxes)
		{
			AxisPaint axisPaint;
			Rectangle[] marginsArray = this.m_scaleInfo.GetMarginsArray();
			if (!hasAxes || this.IsStyle(ChartStyles.OnlyChart))
			{
				axisPaint = AxisPaint.None;
			}
			else
			{
				this.m_chart.Panes.ApplyAdornment(this, this.m_chart.PlotAreaBackground, !this.m_contour);
				this.m_chart.AxesX.LayoutAxes(this);
				// In a contour chart the panes paint only their Before pass, without axis lines,
				// grid, labels or titles.
				AxisPaint paneAxisPaint = this.m_contour ? AxisPaint.Before : (AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before);
				axisPaint = this.m_chart.Panes.CollectAxisPaint(this, marginsArray, paneAxisPaint);
				axisPaint |= this.m_chart.AxesX.ComputeAxisPaint(this, marginsArray, AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before);
				// Z labels are drawn only for clustered 3D charts.
				if (show3D && this.IsFlag(AttributesFlags.Cluster))
				{
					this.DrawZLabels();
				}
				this.DrawGridFront(show3D, true);
			}
			if (this.m_chart.ShouldSerializeTitles())
			{
				this.m_chart.Titles.PaintItems(this, marginsArray);
			}
			if (this.m_chart.ShouldSerializeExtensions())
			{
				this.m_chart.Extensions.InvokeMatchingMethods(StepKind.Step1, IPaintXMethod.PaintBefore, new object[]
				{
					this.m_gx,
					(Rectangle)this.m_scaleInfo.m_rcControl,
					this.m_scaleInfo.IsPrinting,
					this.m_scaleInfo.m_nLogX,
					this.m_scaleInfo.m_nLogY
				});
			}
			return axisPaint;
		}

		/// <summary>
		/// Draws the front grid, any After axis parts and the markers, then invokes the extensions'
		/// PaintAfter step; without axes only the extensions run.
		/// </summary>
		private void PaintAxes(bool show3D, bool hasAxes, AxisPaint axisPaint)
		{
			if (hasAxes)
			{
				this.DrawGridFront(show3D, false);
				if ((axisPaint & AxisPaint.After) != AxisPaint.None)
				{
					Rectangle[] marginsArray = this.m_scaleInfo.GetMarginsArray();
					this.m_chart.AxesX.ComputeAxisPaint(this, marginsArray, axisPaint);
					this.m_chart.Panes.CollectAxisPaint(this, marginsArray, this.m_contour ? AxisPaint.None : axisPaint);
				}
				this.DrawMarkers();
			}
			if (this.m_chart.ShouldSerializeExtensions())
			{
				this.m_chart.Extensions.InvokeMatchingMethods(StepKind.Step1, IPaintXMethod.PaintAfter, new object[]
				{
					this.m_gx,
					(Rectangle)this.m_scaleInfo.m_rcControl,
					this.m_scaleInfo.IsPrinting,
					this.m_scaleInfo.m_nLogX,
					this.m_scaleInfo.m_nLogY
				});
			}
		}

		/// <summary>
		/// An empty colour falls back to the ambient colour of the element.
		/// </summary>
		internal Color ResolveColor(ElementColor element, Color color)
		{
			if (color.IsEmpty)
			{
				return ((IAmbientDisplay)this.m_ambient).GetElementColor(element);
			}
			return color;
		}

		/// <summary>
		/// Does nothing unless Show3D is set. The wall width in physical units widens the engine's
		/// depth range on both sides; for example, a wall of 8 and a zMax of 50 give a range of -8
		/// to 58.
		/// </summary>
		public void AdjustFor3DView()
		{
			if (this.IsFlag(AttributesFlags.Show3D))
			{
				int num = this.m_scaleInfo.LogicalToPhysical(this.m_scaleInfo.m_wallWidth);
				this.m_engine3D.Resize(ref this.m_scaleInfo.m_rcControl, -num, this.m_scaleInfo.m_zMax + num, 1);
				RECT chart = this.m_scaleInfo.m_rcChart;
				// The chart rectangle grows by the wall width at the bottom when there is a floor,
				// and on the right or left side by the sign of m_x3DSig.
				if (this.m_scaleInfo.HasFloor)
				{
					chart.bottom += num;
				}
				if (this.m_scaleInfo.m_x3DSig >= 0)
				{
					chart.right += num;
				}
				else
				{
					chart.left -= num;
				}
				this.m_engine3D.SelectView(ref this.m_scaleInfo.m_rcControl, ref chart, -num, this.m_scaleInfo.m_zMax + num);
			}
		}
	}
}
