/*
 * Computes the pixel layout of a chart's plot area before painting: the margins around the plot
 * rectangle, how many points are visible and how far apart they are, 3D depth and wall positions,
 * axis directions, and the order in which series and points are drawn. Work is driven by the flags
 * in m_pendingUpdates, and each step clears the flag it handles, so unchanged parts are not
 * recomputed. UpdateScale commits and reorders data, may load personalization, and recalculates
 * the data scale. RenderScale then runs CalculateData, which sizes margins through InitRectangles
 * and CalculateSize, counts visible series, fits points and depth into the plot width, and lays
 * out axes and panes. CalculateData repeats its pass when a gallery extension's ScaleResize asks
 * for a new layout.
 */
using System;
using System.Drawing;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient {
	internal sealed class ChartScaleInfo : ScaleInfoBase
	{
		/// <summary>
		/// If any of these side flags is pending, CalculateSize recomputes the matching side of
		/// m_rcGap.
		/// </summary>
		private const RepaintFlags MarginFlags = RepaintFlags.Left | RepaintFlags.Top | RepaintFlags.Right | RepaintFlags.Bottom;

		private Chart paint;
		/// <summary>
		/// Margins between the control rectangle and the plot rectangle; InitRectangles passes each
		/// side through LogicalToPhysical before applying it, while GetPlotInsets returns them
		/// unconverted.
		/// </summary>
		private RECT m_rcGap;

		/// <summary>
		/// Starts with all margin, field and layout flags pending, so the first render computes
		/// everything.
		/// </summary>
		internal ChartScaleInfo(Chart paint)
		{
			this.paint = paint;
			m_nLogX = m_nLogY = 0;
			m_nScrollPos = 0;
			m_xyDist = 0;
			m_zMax = 0;
			m_nRemainder = 0;
			m_pendingUpdates = MarginFlags | RepaintFlags.Field | RepaintFlags.Layout;
			m_engine3D = new Renderer3D(paint.View3D);
		}
		#region RepaintImage
		/// <summary>
		/// CalculateData clears the Field flag first, so the second check runs another pass only if
		/// something during the first pass (extensions, axis or pane layout) raised it again.
		/// </summary>
		internal void RenderScale(IGraphicsEx gx, bool applyClipping, ref Rectangle appliedClipping)
		{
			if ((m_pendingUpdates & RepaintFlags.Field) != 0)
				CalculateData(gx, ref appliedClipping, applyClipping);
			if ((m_pendingUpdates & RepaintFlags.Field) != 0)
				CalculateData(gx, ref appliedClipping, applyClipping);
		}

		private bool CalculateData(IGraphicsEx gx, ref Rectangle appliedClipping, bool applyClipping)
		{
			// Cleared up front so that a request raised during this pass survives for the second
			// check in RenderScale.
			m_pendingUpdates &= ~RepaintFlags.Field;

			GlobalAttributes allSeries = paint.AllSeries;
			m_dwTypeProp = allSeries.TypeProp;
			m_attributesFlags = allSeries.Attributes.flags;
			m_bUseXData = UseXData;
			m_chartAllowChanges = paint.AllowChanges;
			m_wallWidth = paint.View3D.BoxThickness;
			m_seriesCount = this.m_data.Series;
			m_pointCount = this.m_data.Points;
			GetRowMask();
			m_flags &= ~ScaleFlags.StackExpand;
			// Extensions may replace appliedClipping with the frame's inside rectangle, so this
			// must run before m_rcControl is built from it.
			PaintRecalcExtensions(gx, ref appliedClipping, applyClipping);

			PaneCollection panes = null;
			// Pane info exists only for axis galleries with serialized panes; ComputeSeriesInfo
			// then tallies series, depth and side-by-side slots per pane.
			if ((m_dwTypeProp & GalleryProp.Axis) != 0 && paint.ShouldSerializePanes())
				panes = paint.Panes;
			if (panes != null)
				m_paneInfo = new PaneScaleInfo[panes.Count];
			else
				m_paneInfo = null;

			// Loops only when the gallery extension's ScaleResize returns true; every other path
			// returns false.
			while (true)
			{
				if (applyClipping)
					m_flags |= ScaleFlags.Print;
				else
					m_flags &= ~ScaleFlags.Print;

				m_rcControl = new RECT(appliedClipping.Left, appliedClipping.Top, appliedClipping.Right, appliedClipping.Bottom);
				bool disposeGraphics = false;
				// Starts by assuming all points are visible; the scroll settings below may narrow
				// this.
				m_nNumMark = m_pointCount;
				m_visibleSeriesCount = m_seriesCount;
				SeriesPaintMark view = new SeriesPaintMark(paint, false, false);
				view.m_gx = gx;
				view.PrepareDrawing(false);
				m_rotatedView = view.m_rotatedView;
				Compute3DSigns(view);
				InitRectangles(view);
				ComputeSeriesInfo(view);

				// With no Y data or an axis-less gallery, the axes get default ranges at scroll 0
				// and spacing is the chart width over the point count, e.g. 600 pixels and 12
				// points give 50. No depth or pane layout is done.
				if (!m_data.Y.HasData || (this.m_dwTypeProp & GalleryProp.Axis) == 0)
				{
					paint.AxisX.ApplyScaleRange(this);
					paint.AxisX.UpdateScroll(this, 0, true);
					paint.AxisY.ApplyScaleRange(this);
					paint.AxisY.UpdateScroll(this, 0, true);
					if (m_pointCount != 0)
						m_xyDist = AdornmentPainter.ToShort(m_rcChart.Width / m_pointCount);
					m_engine3D.Resize(ref m_rcControl, 0, AdornmentPainter.MulDiv(m_rcChart.Width, view.m_nDepthVal, 100), m_nDepth);
					view.ReleaseResources();
					return false;
				}

				if ((m_dwTypeProp & GalleryProp.OneSeries) != 0)
					m_visibleSeriesCount = 1;

				double depthOffset = 0;
				double depthFactor = 1;
				// depthFactor is the depth percentage as a fraction. With a single depth row it is
				// divided further: depth 100, two side-by-side slots and volume 49 give 1 / (2 *
				// 100 / 50) = 0.25. depthOffset is measured in point widths and stays 0 for
				// rotated views.
				if (view.IsFlag(AttributesFlags.Show3D))
				{
					depthFactor = view.m_nDepthVal / 100.0;
					if (m_nDepth == 1)
						depthFactor /= m_nSideBySide * (100.0 / (allSeries.Attributes.volume + 1));
					if (!view.m_rotatedView)
						depthOffset = depthFactor * (0.35355 * m_nDepth);
				}

				int width = m_rcChart.Width;
				int height = m_rcChart.Height;
				// In horizontal charts the category axis runs vertically, so width and height are
				// swapped and the rest works in axis terms.
				if (m_bHorizontal)
					AdornmentPainter.Swap(ref width, ref height);

				bool autoScroll = paint.AxisX.AutoScroll;
				// The visible mark count comes from the scroll view range, or from how many marks
				// fit at PixelsPerUnit. For example, width 600 at 20 pixels per unit with
				// depthOffset 0.5 gives 29.
				if (paint.AxisX.CalculateScrollFromMinMax && !m_bUseXData)
				{
					double minXData, maxXData;
					paint.AxisX.GetScrollView(out minXData, out maxXData);
					m_nNumMark = Math.Abs((int)(maxXData - minXData));
				}
				else if (autoScroll && !m_bUseXData)
				{
					double pixelsPerUnit = LogicalToPhysical(paint.AxisX.PixelsPerUnit);
					m_nNumMark = (int)(width / pixelsPerUnit - depthOffset);
				}

				// Clamped to between 1 and the point count; the Min comes last, so a point count
				// of 0 yields 0.
				m_nNumMark = Math.Max(m_nNumMark, 1);
				m_nNumMark = Math.Min(m_nNumMark, m_pointCount);

				int pointWidth;
				// XY data uses a fixed logical width per point; otherwise the width is shared
				// among the marks plus the depth offset, e.g. 600 / 29.5 gives 20.
				if (m_bUseXData)
					pointWidth = LogicalToPhysical(40);
				else
					pointWidth = (int)(width / (m_nNumMark + depthOffset));

				// The depth band is capped at 90% of the height. When it is exceeded, pointWidth
				// is recomputed to about cap / depthOffset, so with height 100 and offset 1, width
				// 200 becomes 90 and depthSpace becomes 90.
				int depthSpace = (int)(pointWidth * depthOffset);
				int maxDepthSpace = 9 * height / 10;
				if (depthSpace != 0 && depthSpace > maxDepthSpace)
				{
					int totalWidth = (int)(maxDepthSpace * (m_nNumMark + depthOffset) / depthOffset);
					pointWidth = (int)(totalWidth / (m_nNumMark + depthOffset));
					depthSpace = (int)(pointWidth * depthOffset);
				}

				// Shrinks the plot at top and right to leave room for the receding back face;
				// m_zDesp keeps the shift.
				m_rcChart.top += depthSpace;
				m_rcChart.right -= depthSpace;
				m_zDesp = depthSpace;
				height -= depthSpace;
				width -= depthSpace;
				SolveVolume(view, depthFactor, pointWidth);

				// The caller supplied no graphics, and axis and pane layout need one to measure
				// text, so one is created and flagged for disposal at the end of this pass.
				if (gx == null)
				{
					disposeGraphics = true;
					gx = AdornmentPainter.CreateGraphics(paint);
					view.m_gx = gx;
				}

				view.AdjustFor3DView();
				// Axes and panes are laid out in the reduced area, using width - 1 and height - 1
				// as the last pixel; pane bounds are read only after this.
				paint.AxesX.PaintAxes(this, gx, width - 1, height - 1);
				paint.Panes.ArrangePanes(this, gx, width - 1, height - 1);
				ComputePaneBounds();

				// With autoscroll, the axis range produced by the layout sets the mark count
				// again.
				if (!m_bUseXData && autoScroll)
				{
					double minXData, maxXData;
					paint.AxisX.GetRange(out minXData, out maxXData, true);
					m_nNumMark = Math.Abs((int)(maxXData - minXData));
				}

				// Integer pixels per mark plus the leftover, e.g. 605 pixels over 20 marks gives
				// 30 with remainder 5.
				if (m_nNumMark != 0)
				{
					m_xyDist = AdornmentPainter.ToShort(width / m_nNumMark);
					m_nRemainder = (short)(width % m_nNumMark);
				}

				// RestrictScale can trim m_rcChart, and ComputeXYScale reads it afterwards, so
				// this order matters.
				RestrictScale(width);
				ComputeXYScale();

				// Draw order is computed only for a positive area. When ScaleResize returns true,
				// the whole pass starts again from the top.
				if (height > 0 && width > 0)
				{
					ComputeOrder(view, m_firstSeries, m_lastSeries);
					if (allSeries.GalleryTypeEx != null &&
						allSeries.GalleryTypeEx.ScaleResize(allSeries.GalleryIndex, gx, ref appliedClipping, applyClipping))
					{
						view.ReleaseResources();
						continue;
					}
				}

				if (disposeGraphics)
					((IDisposable)gx).Dispose();
				view.ReleaseResources();
				return false;
			}
		}
		#endregion

		internal void UpdateScale()
		{
			CommitData();
			UpdateFull();
			TryAutoLoad();
			RecalculateScale();
		}

		/// <summary>
		/// Finds the first and last visible series, the number of depth rows (m_nDepth) and
		/// side-by-side slots (m_nSideBySide), and per-pane tallies. When the Gallery flag is
		/// pending, it also checks that series groups fit their gallery. Mixed galleries, stacking
		/// or panes need a walk over each series; otherwise the counts follow by arithmetic.
		/// </summary>
		private void ComputeSeriesInfo(SeriesPaintMark view)
		{
			GlobalAttributes allSeries = paint.AllSeries;
			m_multiStacked = view.IsMulti(MultiFlag.Stacked);
			m_bHorizontal = allSeries.ComputeHorizontal();
			int firstSeries = 0;
			int lastSeries = m_seriesCount - 1;
			bool validGallery = true;

			if (m_multiStacked || view.IsMulti(MultiFlag.Gallery | MultiFlag.Visible) || m_paneInfo != null)
			{
				int depthCount = 0;
				int sideBySideCount = 0;
				Gallery previousGallery = Gallery.None;
				// A gallery mix with stacking enabled is treated as stacked too.
				m_multiStacked = m_multiStacked || (view.IsMulti(MultiFlag.Gallery) && view.m_attributesThis.stacked != Stacked.No);
				firstSeries = -1;
				int requiredSeries = 0;
				// Steps by RequiredSeries, so a gallery that needs 2 series visits 0, 2, 4 and
				// treats each pair as one group.
				for (int series = 0; series < m_seriesCount; series += requiredSeries)
				{
					SeriesAttributes seriesAttributes = paint.GetSeriesAttributes(series);
					Gallery gallery = seriesAttributes.Gallery;
					GalleryProp type = seriesAttributes.TypeProp;
					requiredSeries = seriesAttributes.RequiredSeries;

					if ((m_pendingUpdates & RepaintFlags.Gallery) != 0)
					{
						// A group must fit within the series count and all its members must share
						// one gallery; otherwise the gallery is invalid.
						int end = series + requiredSeries;
						if (end > m_seriesCount)
						{
							validGallery = false;
							break;
						}
						for (int i = series + 1; i < end; i++)
						{
							if (paint.GetSeriesAttributes(i).Gallery != gallery)
							{
								validGallery = false;
								break;
							}
						}
					}

					// Hidden groups reduce the visible count and get no depth row or slot.
					if (!seriesAttributes.Visible)
					{
						m_visibleSeriesCount -= requiredSeries;
						continue;
					}

					if (firstSeries == -1)
						firstSeries = series;
					lastSeries = series + requiredSeries - 1;

					// A stacked series that follows the same gallery joins the previous stack;
					// only a new stack or a change of gallery adds a depth row (cluster) or a
					// side-by-side slot.
					bool stacked = paint.GetSeriesAttributes(series).Stacked && (type & GalleryProp.Stacked) != 0;
					if (!stacked || gallery != previousGallery)
					{
						if (view.IsFlag(AttributesFlags.Cluster))
							depthCount++;
						if (view.IsStyle(ChartStyles.SideBySide) ||
							(!view.IsFlag(AttributesFlags.Cluster) && (type & GalleryProp.SideBySide) != 0))
							sideBySideCount++;
					}
					previousGallery = gallery;

					// With panes, the counts go to the pane of the series' Y axis and then reset,
					// so each pane tallies only its own series.
					if (this.m_paneInfo != null)
					{
						int paneIndex = paint.GetSeriesAttributes(series).AxisY.Pane.Index;
						++this.m_paneInfo[paneIndex].seriesCount;
						this.m_paneInfo[paneIndex].depth += depthCount;
						this.m_paneInfo[paneIndex].sideBySide += sideBySideCount;
						depthCount = 0;
						sideBySideCount = 0;
					}
				}

				lastSeries = Math.Min(lastSeries, m_seriesCount - 1);
				if (this.m_paneInfo == null)
				{
					this.m_nDepth = Math.Max(depthCount, 1);
					this.m_nSideBySide = Math.Max(sideBySideCount, 1);
				}
				else
				{
					// Overall depth and side-by-side are the maxima across panes, and each pane's
					// depth is at least 1.
					this.m_nDepth = m_nSideBySide = 1;
					int paneCount = this.m_paneInfo.Length;
					for (int i = 0; i < paneCount; i++)
					{
						this.m_paneInfo[i].depth = Math.Max(this.m_paneInfo[i].depth, 1);
						this.m_nDepth = Math.Max(this.m_nDepth, this.m_paneInfo[i].depth);
						this.m_nSideBySide = Math.Max(this.m_nSideBySide, this.m_paneInfo[i].sideBySide);
					}
				}
			}
			else
			{
				// Uniform case: the series count must be a multiple of the group size. The group
				// count rounds up, e.g. 7 series in groups of 2 give 4.
				int requiredSeries = allSeries.RequiredSeries;
				if ((m_pendingUpdates & RepaintFlags.Gallery) != 0)
				{
					int seriesCount = m_seriesCount;
					if (requiredSeries > seriesCount || seriesCount % requiredSeries != 0)
						validGallery = false;
				}
				int latestSeries = (m_seriesCount + requiredSeries - 1) / requiredSeries;
				// A clustered, unstacked chart puts each group in its own depth row; otherwise
				// there is one row, with one slot per group only for unstacked side-by-side
				// galleries.
				if (view.IsFlag(AttributesFlags.Cluster) && view.m_attributesThis.stacked == Stacked.No)
				{
					this.m_nDepth = latestSeries;
					this.m_nSideBySide = 1;
				}
				else
				{
					this.m_nDepth = 1;
					if (view.m_attributesThis.stacked == Stacked.No && (this.m_dwTypeProp & GalleryProp.SideBySide) != 0)
						this.m_nSideBySide = latestSeries;
					else
						this.m_nSideBySide = 1;
				}
			}

			m_firstSeries = firstSeries;
			m_lastSeries = lastSeries;
			// With no points, the Gallery flag stays pending and no invalid state is recorded.
			if (m_pointCount == 0)
				return;
			if (validGallery)
				m_pendingUpdates &= ~RepaintFlags.Gallery;
			else
			{
				// The Gallery flag stays pending here, so validation repeats on the next pass.
				view.ReleaseResources();
				m_flags |= ScaleFlags.InvalidGallery;
			}
		}

		/// <summary>
		/// Caches each pane's inner bounds; it must follow ArrangePanes.
		/// </summary>
		private void ComputePaneBounds()
		{
			if (m_paneInfo == null)
				return;
			for (int i = 0; i < m_paneInfo.Length; i++)
				m_paneInfo[i].bounds = paint.Panes[i].GetInnerBounds(this);
		}

		/// <summary>
		/// m_zSig becomes -1 for rotated views with angleY strictly between 90 and 270, and
		/// m_x3DSig becomes +1 for rotated views past 180. SolveVolume and CalculateSize use these
		/// to pick wall sides. The floor flag is dropped for rotated views with angleX past 180.
		/// </summary>
		private void Compute3DSigns(SeriesPaintMark view)
		{
			if (view.IsFlag(AttributesFlags.Show3D))
			{
				int angleY = m_engine3D.AngleY;
				if (view.m_rotatedView && angleY > 90 && angleY < 270)
					m_zSig = -1;
				else
					m_zSig = 1;
				if (view.m_rotatedView && angleY > 180)
					m_x3DSig = 1;
				else
					m_x3DSig = -1;
			}
			else
			{
				m_zSig = 1;
				m_x3DSig = -1;
			}

			int angleX = m_engine3D.AngleX;
			if (view.m_rotatedView && angleX > 180)
				m_flags &= ~ScaleFlags.Floor;
			else
				m_flags |= ScaleFlags.Floor;
		}

		/// <summary>
		/// Total depth is pointWidth * depth * m_nDepth, e.g. 20 * 0.5 * 2 = 20. The back wall sits
		/// at that depth (at least 1) or at 0, and the side wall at the right or left plot edge.
		/// </summary>
		private void SolveVolume(SeriesPaintMark view, double depth, int pointWidth)
		{
			if (!view.IsFlag(AttributesFlags.Show3D))
			{
				m_zMax = 0;
				m_xWall = AdornmentPainter.ToShort(this.m_rcChart.left);
				m_zWall = 1;
				return;
			}

			m_zMax = AdornmentPainter.ToShort((int)(pointWidth * depth * m_nDepth));
			if (m_zSig >= 0)
				m_zWall = AdornmentPainter.ToShort(Math.Max(m_zMax, 1));
			else
				m_zWall = 0;
			if (m_x3DSig >= 0)
				m_xWall = AdornmentPainter.ToShort(this.m_rcChart.right);
			else
				m_xWall = AdornmentPainter.ToShort(this.m_rcChart.left);
		}

		/// <summary>
		/// Vertical charts grow Y upward, so the Y minimum is at the bottom and ySign is -1;
		/// horizontal charts swap the axes so X runs from bottom to top.
		/// </summary>
		private void ComputeXYScale()
		{
			if (this.m_bHorizontal)
			{
				this.m_ySign = 1;
				this.m_xSign = -1;
				this.m_minYPix = AdornmentPainter.ToShort(this.m_rcChart.left);
				this.m_maxYPix = AdornmentPainter.ToShort(this.m_rcChart.right);
				this.m_minXPix = AdornmentPainter.ToShort(this.m_rcChart.bottom);
				this.m_maxXPix = AdornmentPainter.ToShort(this.m_rcChart.top);
				return;
			}
			this.m_ySign = -1;
			this.m_xSign = 1;
			this.m_minYPix = AdornmentPainter.ToShort(this.m_rcChart.bottom);
			this.m_maxYPix = AdornmentPainter.ToShort(this.m_rcChart.top);
			this.m_minXPix = AdornmentPainter.ToShort(this.m_rcChart.left);
			this.m_maxXPix = AdornmentPainter.ToShort(this.m_rcChart.right);
		}

		/// <summary>
		/// Fast scroll forces whole-pixel spacing and trims the plot to exactly marks * spacing,
		/// anchored where the axis starts. With width 605 and 20 marks, the spacing is 604 / 20 =
		/// 30 and the span is 600.
		/// </summary>
		private void RestrictScale(int width)
		{
			if (!paint.RealTime.FastScroll)
			{
				m_flags &= ~ScaleFlags.EvenSpacing;
				return;
			}
			m_flags |= ScaleFlags.EvenSpacing;
			if (m_nNumMark == 0)
				return;

			m_xyDist = AdornmentPainter.ToShort((width - 1) / m_nNumMark);
			paint.AxisX.RoundStep();
			if (this.m_bHorizontal)
			{
				if (paint.AxisX.Inverted)
					this.m_rcChart.top = this.m_rcChart.bottom - (m_nNumMark * this.m_xyDist);
				else
					this.m_rcChart.bottom = this.m_rcChart.top + (m_nNumMark * this.m_xyDist);
			}
			else
			{
				if (paint.AxisX.Inverted)
					this.m_rcChart.left = this.m_rcChart.right - (this.m_nNumMark * this.m_xyDist);
				else
					this.m_rcChart.right = this.m_rcChart.left + (this.m_nNumMark * this.m_xyDist);
			}
			m_nRemainder = 0;
		}

		/// <summary>
		/// Caches both the raw and processed data views; it must run before anything reads m_data.
		/// </summary>
		internal IDataEx LoadData()
		{
			IDualData dualData = paint;
			IDataEx rawData = dualData.RawData;
			m_dataRaw = rawData;
			m_data = dualData.Data;
			return rawData;
		}

		/// <summary>
		/// Gaps are recomputed only when a side flag is pending; z values are preset first for
		/// CalculateSize. The Print flag is cleared meanwhile so CalculateSize uses the view's
		/// graphics when one exists, then restored.
		/// </summary>
		private void InitRectangles(SeriesPaintMark view)
		{
			int angleY = m_engine3D.AngleY;
			if ((m_pendingUpdates & MarginFlags) != 0)
			{
				if (!view.IsFlag(AttributesFlags.Show3D))
				{
					m_zWall = 1;
					m_zMax = 0;
				}
				else
				{
					m_zMax = 1;
					if (view.m_rotatedView && angleY > 90 && angleY < 270)
						m_zWall = 0;
					else
						m_zWall = 1;
				}

				bool printing = IsPrinting;
				m_flags &= ~ScaleFlags.Print;
				CalculateSize(view);
				if (printing)
					m_flags |= ScaleFlags.Print;
			}

			m_rcChart.left = m_rcControl.left + LogicalToPhysical(m_rcGap.left);
			m_rcChart.top = m_rcControl.top + LogicalToPhysical(m_rcGap.top);
			m_rcChart.right = m_rcControl.right - LogicalToPhysical(m_rcGap.right);
			m_rcChart.bottom = m_rcControl.bottom - LogicalToPhysical(m_rcGap.bottom);
		}

		/// <summary>
		/// A pending DataSource request reloads the data; otherwise random data is filled if needed
		/// and changes are committed. Series are then synced and counts refreshed. Returns whether
		/// the data changed.
		/// </summary>
		private bool CommitData()
		{
			bool changed = false;
			IDataEx data = LoadData();
			if ((m_pendingUpdates & RepaintFlags.DataSource) != 0)
			{
				m_pendingUpdates &= ~RepaintFlags.DataSource;
				paint.DataSourceSettings.ReloadData();
				changed = true;
			}
			else
			{
				data.RandomIfNeeded(RandomFlags.None);
				changed = data.CommitChanges();
			}
			paint.Series.SyncWithData(m_data);
			m_seriesCount = m_data.Series;
			m_pointCount = m_data.Points;
			return changed;
		}

		/// <summary>
		/// Loads personalization once, because AutoLoaded stays set, and never in design mode;
		/// PersLoading is set only while Load runs.
		/// </summary>
		internal bool TryAutoLoad()
		{
			if (!paint.Personalize.AutoLoad)
				return false;
			if ((m_flags & ScaleFlags.AutoLoaded) != 0)
				return false;
			if (paint.IsDesignMode)
				return false;

			paint.Personalize.SetAsDefault();
			m_flags |= ScaleFlags.AutoLoaded | ScaleFlags.PersLoading;
			paint.Personalize.Load();
			m_flags &= ~ScaleFlags.PersLoading;
			return true;
		}

		/// <summary>
		/// Arguments go in a boxed array and are not read back, so the caller's rectangle changes
		/// only by being replaced with the frame's inside rectangle when a matching method ran.
		/// Always returns false.
		/// </summary>
		private bool PaintRecalcExtensions(IGraphicsEx gx, ref Rectangle appliedClipping, bool applyClipping)
		{
			if (!paint.ShouldSerializeExtensions())
				return false;

			m_flags |= ScaleFlags.IgnoreInvalDraw;
			object[] args = new object[] { gx, appliedClipping, applyClipping };
			if (paint.Extensions.InvokeMatchingMethods(StepKind.Step1, IPaintXMethod.PaintRecalc, args))
			{
				Rectangle insideRectangle = paint.Frame.InsideRectangle;
				AdornmentPainter.CopyRectangle(out appliedClipping, ref insideRectangle);
			}
			m_flags &= ~ScaleFlags.IgnoreInvalDraw;
			return false;
		}

		/// <summary>
		/// Asks the data to recalculate its scale once per pending request.
		/// </summary>
		private bool RecalculateScale()
		{
			if ((m_pendingUpdates & RepaintFlags.RecalcScale) != 0)
			{
				m_pendingUpdates &= ~RepaintFlags.RecalcScale;
				((IDataEx)m_data).RecalculateScale();
				return true;
			}
			return false;
		}

		/// <summary>
		/// When Content is pending, copies the 3D and cluster settings into the shared attributes
		/// and refreshes the cached flags read earlier in CalculateData.
		/// </summary>
		private void GetRowMask()
		{
			AttributesBase attributes =  paint.AllSeries.Attributes;
			if ((m_pendingUpdates & RepaintFlags.Content) != 0)
			{
				attributes.SetFlag( AttributesFlags.Show3D, paint.View3D.Enabled );
				attributes.SetFlag( AttributesFlags.Cluster, paint.View3D.Cluster);
				m_attributesFlags = attributes.flags;
				m_pendingUpdates &= ~RepaintFlags.Content;
			}
		}

		/// <summary>
		/// Renumbers series to their order in the collection; newOrder[i] holds the old index of
		/// the series now at i, so old numbers 1, 0 give [1, 0]. The SeriesOrder flag is set after
		/// any change and cleared only when nothing moved and every series is at its original
		/// position.
		/// </summary>
		private void UpdateFull()
		{
			if ((m_pendingUpdates & RepaintFlags.DataOrder) == 0)
				return;

			m_pendingUpdates &= ~RepaintFlags.DataOrder;
			int[] newOrder = new int[m_seriesCount];
			int seriesIndex = 0;
			bool sameOrder = true;
			bool originalOrder = true;
			foreach(SeriesAttributes sa in paint.Series)
			{
				int newSeries = sa.Series;
				if (newSeries != seriesIndex)
				{
					sa.Series = seriesIndex;
					sameOrder = false;
				}
				newOrder[seriesIndex++] = newSeries;
				if (newSeries != sa.OriginalPosition)
					originalOrder = false;
			}
			if (!sameOrder)
			{
				paint.AllSeries.Attributes.multiMask |= MultiFlag.SeriesOrder;
				((IDataEx)m_data).ReorderSeries(newOrder);
			}
			else if (originalOrder)
				paint.AllSeries.Attributes.multiMask &= ~MultiFlag.SeriesOrder;
		}

		/// <summary>
		/// True only when X values exist, data-driven mode is not forced, and the gallery is XY.
		/// </summary>
		public override bool UseXData
		{
			get {
				if ((paint.ExtraStyle & ChartStyles.ForceDataDriven) == 0 && m_data.X.HasData)
					return ((paint.AllSeries.TypeProp & GalleryProp.XY) != 0 );
				return false;
			}
		}

		public override Rectangle[] GetMarginsArray()
		{
			int margin = paint.NagMessageHeight;
			return AdornmentPainter.GetMarginsArray(m_rcControl, m_rcChart, margin);
		}

		/// <summary>
		/// Delegates to the chart.
		/// </summary>
		public override void GetSeriesRange(int value, out int point1, out int point2)
		{
			this.paint.GetSeriesRange(value, out point1, out point2);
		}

		/// <summary>
		/// Measures axes, panes, 3D walls, series labels and titles into rc, whose X, Y, Width and
		/// Height serve as left, top, right and bottom margin amounts. For each pending side, a
		/// nonzero PlotAreaMargin wins; otherwise the frame gap plus the measured amount is used,
		/// or else a default. The result is never below the measured amount: frame gap 10 with rc.X
		/// 40 gives 50, and an explicit 20 with rc.X 40 gives 40.
		/// </summary>
		private void CalculateSize(SeriesPaintMark view)
		{
			if (view == null)
				view = new SeriesPaintMark(paint, false, false);

			IGraphicsEx gx = view.m_gx;
			bool disposeGraphics = false;
			if (gx == null || (m_flags & ScaleFlags.Print) != 0)
			{
				gx = AdornmentPainter.CreateGraphics(paint);
				disposeGraphics = true;
			}

			// The flags are copied before the sides are cleared, and the copy tells the measuring
			// calls which sides to recompute.
			RepaintFlags pendingUpdates = m_pendingUpdates;
			m_pendingUpdates &= ~MarginFlags;
			Rectangle rc = new Rectangle(0,0,0,0);
			bool hasAxis = (paint.AllSeries.TypeProp & GalleryProp.Axis) != 0;

			if (hasAxis)
			{
				paint.Panes.LayoutPanes(this, gx, pendingUpdates, ref rc);
				paint.AxesX.PaintAxes(this, gx, pendingUpdates, ref rc);
				if (view.IsFlag(AttributesFlags.Show3D))
				{
					// Wall thickness goes on the side chosen by m_x3DSig; with scroll bars, an
					// autoscrolling axis gets at least 8.
					int wallSize = LogicalToPhysical(m_wallWidth);
					int scrollWallSize = wallSize;
					if (IsStyle(ChartStyles.ScrollBars))
						scrollWallSize = Math.Max(wallSize, 8);

					if (m_x3DSig >= 0)
						rc.Width += paint.AxisY.AutoScroll ? scrollWallSize : wallSize;
					else
						rc.X += paint.AxisY.AutoScroll ? scrollWallSize : wallSize;

					if (HasFloor)
						rc.Height += paint.AxisX.AutoScroll ? scrollWallSize : wallSize;

					if (!view.m_rotatedView)
					{
						// For non-rotated views, the wall's depth projection adds space at top and
						// right.
						int depthSize = (int)(wallSize * 0.35355);
						rc.Y += depthSize;
						rc.Width += depthSize;
					}

					ILabelCollection labels = view.GetSeriesLabels();
					if (labels != null)
					{
						bool isInTextSpace;
						Size dimensions = labels.GetTextExtent(gx, paint.AxisX.Font, false, out isInTextSpace);
						if (!isInTextSpace)
							dimensions.Width = LogicalToPhysical(dimensions.Width);
						rc.Width += dimensions.Width;
					}
				}
			}

			if (paint.ShouldSerializeTitles())
				paint.Titles.MeasureItems(gx, pendingUpdates, ref rc);

			RECT frameGaps = paint.Frame.Gaps;
			RECT margins;
			if (hasAxis)
				margins = new RECT(35,30,30,30);
			else
				margins = new RECT(30,30,30,30);

			if ((pendingUpdates & RepaintFlags.Left) != 0)
			{
				int xGap = paint.PlotAreaMargin.Left;
				if (xGap == 0)
				{
					xGap = frameGaps.left;
					if (xGap != 0)
						xGap += rc.X;
					else
						xGap = margins.left;
				}
				m_rcGap.left = Math.Max(xGap, rc.X);
			}
			if ((pendingUpdates & RepaintFlags.Top) != 0)
			{
				int yGap = paint.PlotAreaMargin.Top;
				if (yGap == 0)
				{
					yGap = frameGaps.top;
					if (yGap != 0)
						yGap += rc.Y;
					else
						yGap = margins.top;
				}
				m_rcGap.top = Math.Max(yGap, rc.Y);
			}
			if ((pendingUpdates & RepaintFlags.Right) != 0)
			{
				int xGap = paint.PlotAreaMargin.Right;
				if (xGap == 0)
				{
					xGap = frameGaps.right;
					if (xGap != 0)
						xGap += rc.Width;
					else
						xGap = margins.right;
				}
				m_rcGap.right = Math.Max(xGap, rc.Width);
			}
			if ((pendingUpdates & RepaintFlags.Bottom) != 0)
			{
				// The bottom margin also reserves the nag message height.
				rc.Height += paint.NagMessageHeight;
				int yGap = paint.PlotAreaMargin.Bottom;
				if (yGap == 0)
				{
					yGap = frameGaps.bottom;
					if (yGap != 0)
						yGap += rc.Height;
					else
						yGap = margins.bottom;
				}
				m_rcGap.bottom = Math.Max(yGap, rc.Height);
			}

			if (disposeGraphics)
				((IDisposable)gx).Dispose();
		}

		/// <summary>
		/// Recomputes stale margins with a fresh view, then returns m_rcGap without unit
		/// conversion.
		/// </summary>
		internal void GetPlotInsets(ref Size leftTop, ref Size rightBottom)
		{
			if ((m_pendingUpdates & MarginFlags) != 0)
				CalculateSize(null);

			leftTop.Width = m_rcGap.left;
			leftTop.Height = m_rcGap.top;

			rightBottom.Width = m_rcGap.right;
			rightBottom.Height = m_rcGap.bottom;
		}

		/// <summary>
		/// Rotated views probe the 3D engine's visibility to reverse point or series order. Flat or
		/// non-rotated views reverse series when there are several depth rows, or when the chart is
		/// flat and unstacked. Inverted X flips point order, and the point range spans m_nNumMark.
		/// </summary>
		private void ComputeOrder(SeriesPaintMark view, int firstSeries, int lastSeries)
		{
			m_pointSign = m_seriesSign = 1;
			if (view.m_rotatedView)
			{
				Point3D point;
				if (m_bHorizontal)
				{
					if (m_engine3D.IsVisible(0, -100, 0, out point))
						m_pointSign = -1;
				}
				else if (m_engine3D.IsVisible(-100, 0, 0, out point))
					m_pointSign = -1;

				if (m_nDepth > 1 && !m_engine3D.IsVisible(0, 0, 100, out point))
					m_seriesSign = -1;
				else if (m_nDepth == 1 && m_nSideBySide > 1)
					m_seriesSign = m_pointSign;
			}
			else if (m_nDepth > 1 ||
				(!view.IsFlag(AttributesFlags.Show3D) && view.m_attributesThis.stacked == Stacked.No && !m_multiStacked))
				m_seriesSign = -1;

			if (m_seriesSign >= 0)
			{
				m_firstSeries = firstSeries;
				m_lastSeries = lastSeries;
			}
			else
			{
				m_firstSeries = lastSeries;
				m_lastSeries = firstSeries;
			}

			if (paint.AxisX.Inverted)
				m_pointSign = (short)(-m_pointSign);

			if (m_pointSign >= 0)
			{
				m_firstPoint = 0;
				m_lastPoint = m_nNumMark - 1;
			}
			else
			{
				m_firstPoint = m_nNumMark - 1;
				m_lastPoint = 0;
			}
		}

		/// <summary>
		/// The stored position is 0 when X data drives the axis. The data grid receives the
		/// absolute value, so -5 becomes 5, and the legend repaints when X axis items are shown in
		/// it.
		/// </summary>
		public override void ScrollDataTo(int position)
		{
			if (position == m_nScrollPos)
				return;

			m_nScrollPos = m_bUseXData ? 0 : position;
			if (position < 0)
				position = -position;

			if (paint.ShouldSerializeDataGrid() && paint.DataGrid.UseChartSize)
				paint.DataGrid.ScrollPosition = position;

			if (paint.ShouldSerializeLegendBox() && ((ILegendItemCollection)paint.AxisX).ShowInLegend)
				paint.LegendBox.Repaint();
		}
	}
}
