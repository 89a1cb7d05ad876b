/*
 * Prepares per-paint state for drawing series marks, steps through each mark, resolves highlight
 * and dim colors, and frees the drawing resources afterwards. PrepareDrawing has to run first: it
 * copies ranges, directions and pixel limits from m_scaleInfo into fields that BeginLoop then
 * reads and advances for each series and point. DimOrHighlight asks the highlight manager for a
 * state and ApplyHighlight changes the working attributes to match. ReleaseResources closes the 3D
 * paint and label organizer begun in PrepareDrawing and disposes brushes and the detection bitmap
 * created along the way.
 */
using System;
using System.Drawing;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;
using Highlight = DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
    internal sealed partial class SeriesPaintMark : PaintMarkBase
	{
		// Methods
		public bool PrepareDrawing(bool bAxis)
		{
			if(m_engine3D != null)m_engine3D.BeginPaint();
			// Both working attribute fields refer to one clone, so per-mark changes never alter
			// m_attributesOrg.
			m_attributesThis = m_attributesBase = m_attributesOrg.Clone();
			// With any highlight mode, Color is flagged in the base mask that BeginLoop copies
			// into m_dwMultiMask for each mark.
			if(m_modeHighlight != Highlight.HighlightModes.None)
				m_multiMaskBase |= MultiFlag.Color;
			ApplyGalleryProps(m_attributesOrg.typeProp);
			m_bAxis = bAxis;
			m_rcChart = m_scaleInfo.m_rcChart;
			m_rcThisPane = m_rcChart;
			m_bFirst = true;
			m_previousPoint = m_previousSeries = -1;
			// Without axes, all marks from 0 are walked forward and setup ends here, before the
			// brush, pixel limits and label organizer are set; it returns true even when there are
			// no marks.
			if(!bAxis)
			{
				m_firstSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				m_firstPoint = 0;
				m_lastPoint = m_scaleInfo.m_nNumMark - 1;
				m_pointSign = 1;
				m_seriesSign = 1;
				return true;
			}
			if(m_scaleInfo.m_nNumMark == 0 || m_scaleInfo.m_visibleSeriesCount == 0)
				return false;
			// Visible points are capped by the points left after scrolling, e.g. 10 marks, 25
			// points and scroll 20 (not inverted) give min(10, 5) = 5.
			int nPoints = System.Math.Min(m_scaleInfo.m_nNumMark, m_chart.AxisX.Inverted? m_scaleInfo.m_pointCount+m_scaleInfo.m_nScrollPos: m_scaleInfo.m_pointCount-m_scaleInfo.m_nScrollPos);
			m_firstSeries = m_scaleInfo.m_firstSeries;
			m_lastSeries = m_scaleInfo.m_lastSeries;
			// Indexes are clamped to nPoints-1 and then shifted by the scroll, so with nPoints 5,
			// scroll 20 and scale range 0..9 the range becomes 20..24.
			m_firstPoint = System.Math.Min(m_scaleInfo.m_firstPoint, nPoints-1)+m_scaleInfo.m_nScrollPos;
			m_lastPoint = System.Math.Min(m_scaleInfo.m_lastPoint, nPoints-1)+m_scaleInfo.m_nScrollPos;
			if(m_chart.AxisX.Inverted)
			{
				m_firstPoint += m_scaleInfo.m_pointCount-nPoints;
				m_lastPoint += m_scaleInfo.m_pointCount-nPoints;
			}
			m_pointSign = m_scaleInfo.m_pointSign;
			m_seriesSign = m_scaleInfo.m_seriesSign;
			// In detecting mode points run in reverse; series are reversed too, but only when the
			// series is not stacked and the scale is not multi-stacked.
			if(m_bDetecting)
			{
				AdornmentPainter.Swap(ref m_firstPoint, ref m_lastPoint);
				m_pointSign = -m_pointSign;
				if(m_attributesThis.stacked == Stacked.No && !m_scaleInfo.m_multiStacked)
				{
					m_seriesSign = -m_seriesSign;
					AdornmentPainter.Swap(ref m_firstSeries, ref m_lastSeries);
				}
			}
			// Cluster and side counters start at slot 0 going forward, or at the last slot
			// (depth-1, sideBySide-1) going backward.
			m_nCluster = m_seriesSign > 0 ? 0 : m_nDepth-1;
			m_nSide = m_seriesSign > 0 ? 0 : m_nSideBySide-1;
			m_nThisCluster = GetReqSeries(m_firstSeries);
			// set up pane specific settings
			if(m_paneStates != null)
			{
				// Each pane gets the same start rule, using its own depth and side-by-side count.
				for(int nPane=0; nPane<m_paneStates.Length; nPane++)
				{
					m_paneStates[nPane].cluster = m_seriesSign>0?0:m_scaleInfo.m_paneInfo[nPane].depth-1;
					m_paneStates[nPane].side = m_seriesSign>0?0:m_scaleInfo.m_paneInfo[nPane].sideBySide-1;
				}
			}
			m_currentSeries = m_firstSeries;
			m_currentPoint = m_firstPoint;
			m_xyIndex = m_xyValue = -1;
			// Disposed and nulled again in ReleaseResources.
			m_brushClipped = new SolidBrush(Color.Gray);
			// Point count times visible series; the method returns true only when this is
			// positive.
			m_nValues = nPoints*m_scaleInfo.m_visibleSeriesCount;
			m_minYPix = m_scaleInfo.m_minYPix;
			m_maxYPix = m_scaleInfo.m_maxYPix;
			m_minXPix = m_scaleInfo.m_minXPix;
			m_maxXPix = m_scaleInfo.m_maxXPix;
			// The organizer is kept only if enabled; its Begin is matched by End in
			// ReleaseResources.
			if(m_chart.AllSeries.PointLabels.Visible)
				if((m_labelOrganizer = m_chart.AllSeries.PointLabelOrganizer).Enabled)m_labelOrganizer.Begin();else m_labelOrganizer = null;
			// Clears the remembered border line, fill colors and hatch pattern left from any
			// previous paint.
			m_lastBorderLine = default(LineInfo);
			m_clrLastFill = m_clrLastAlternate = Color.Empty;
			m_lastPattern = System.Drawing.Drawing2D.HatchStyle.Horizontal;
			return m_nValues>0;
		}


		/// <summary>
		/// Each resource is null-checked, disposed and set to null, so a second call skips the
		/// disposals.
		/// </summary>
		public void ReleaseResources()
		{
			if((m_brushClipped != null))((System.IDisposable)m_brushClipped).Dispose();
			m_brushClipped = null;
			// In detecting mode the fill brush, marker font, pens and label resources are left
			// alone.
			if(!m_bDetecting)
			{
				if(m_brushFill != null)m_brushFill.Dispose();
				m_brushFill = null;
				if(m_markerFont != null)m_markerFont.Dispose();
				m_markerFont = null;
				if(m_penBorder != null)m_penBorder.Dispose();
				m_penBorder = null;
				if(m_penMarker != null)m_penMarker.Dispose();
				m_penMarker = null;
				if(m_udtLabels != null)m_udtLabels.Dispose();
				m_udtLabels = null;
				if(m_udtLabelsInvert != null)m_udtLabelsInvert.Dispose();
				m_udtLabelsInvert = null;
			}
			// The 1x1 bitmap and its GraphicsEx are created lazily by DimmedColor.
			if(m_bitmapDetect != null)m_bitmapDetect.Dispose();
			m_bitmapDetect = null;
			if(m_gxUtil != null)((System.IDisposable)m_gxUtil).Dispose();
			m_gxUtil = null;
			if(m_engine3D != null)m_engine3D.EndPaint();
			if(m_brushAlternate != null)m_brushAlternate.Dispose();
			m_brushAlternate = null;
			if(m_brushHatch != null)m_brushHatch.Dispose();
			m_brushHatch = null;
			if(m_labelOrganizer != null)
			{
				m_labelOrganizer.End();
				m_labelOrganizer = null;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsHighlightActive()
		{ return m_modeHighlight != Highlight.HighlightModes.None; }

		/// <summary>
		/// Records the state; Highlighted applies the manager's attributes unless NoHighlightAttr
		/// is set, Dimmed recolors only when the Dimmed mode bit is on, and any other state leaves
		/// the attributes as they are.
		/// </summary>
		public override void ApplyHighlight(HighlightState highlightState)
		{
			m_highlightState = highlightState;
			if(highlightState == HighlightState.Highlighted)
			{
				if((m_flags & PaintMarkFlags.NoHighlightAttr) == PaintMarkFlags.None)
					m_highlightManager.ApplyHighlight(m_attributesThis);
			}else if(highlightState == HighlightState.Dimmed &&
				(m_modeHighlight & Highlight.HighlightModes.Dimmed) != Highlight.HighlightModes.None)
			{
				m_attributesThis.color = DimmedColor(m_attributesThis.color);
				m_attributesThis.alternateColor = DimmedColor(m_attributesThis.alternateColor);
				m_attributesThis.pointLabels.textColor = DimmedColor(m_attributesThis.pointLabels.textColor);
				m_attributesThis.pointLabels.backColor = DimmedColor(m_attributesThis.pointLabels.backColor);
				m_attributesThis.pointLabels.borderColor = DimmedColor(m_attributesThis.pointLabels.borderColor);
				// Flags the recolored attributes in the mask so they count as per-mark values.
				m_attributesThis.multiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.PointLabelTextColor | MultiFlag.PointLabelBackColor | MultiFlag.PointLabelBorderColor;
			}
		}

		/// <summary>
		/// Returns true for any state other than Normal.
		/// </summary>
		public override bool DimOrHighlight(int nSeries, int nPoint, bool bInBetween)
		{
			HighlightState state = ResolveHighlightState(nSeries, nPoint, bInBetween);
			ApplyHighlight(state);
			return state != HighlightState.Normal;
		}

		/// <summary>
		/// nSeries -3 means Normal and -2 means Highlighted; -1 looks up a point alone, a negative
		/// nPoint looks up a whole series, and otherwise a series point with its in-between flag.
		/// m_highlightPoint is reused, so fields not set here keep earlier values.
		/// </summary>
		private HighlightState ResolveHighlightState(int nSeries, int nPoint, bool bInBetween)
		{
			Highlight.HighlightType ht;
			if (nSeries == -3)
				return HighlightState.Normal;
			else if (nSeries == -2)
				return HighlightState.Highlighted;
			else if (nSeries == -1)
			{
				ht = Highlight.HighlightType.Point;
				this.m_highlightPoint.Point = nPoint;
			}
			else if (nPoint < 0)
			{
				ht = Highlight.HighlightType.Series;
				this.m_highlightPoint.Series = nSeries;
			}
			else
			{
				ht = Highlight.HighlightType.SeriesPoint;
				this.m_highlightPoint.Series = nSeries;
				this.m_highlightPoint.Point = nPoint;
				this.m_highlightPoint.InBetween = bInBetween;
			}
			return this.m_highlightManager.GetState(ht, this.m_highlightPoint);
		}

		public Color GetHighlightColor(Color cr, HighlightState state)
		{
			// Dims Dimmed and Never states, but only when the Dimmed mode bit is set.
			if ((this.m_modeHighlight & Highlight.HighlightModes.Dimmed) != Highlight.HighlightModes.None &&
				(state == HighlightState.Dimmed || state == HighlightState.Never))
			{
				cr = DimmedColor(cr);
			}
			return cr;
		}

		public override Color DimmedColor(Color color)
		{
			if(!color.IsEmpty)
			{
				Color transparentColor = Color.Empty;
				GalleryProp typeProp = this.m_attributesOrg.typeProp;
				// One-series galleries get alpha 96, others 32; an empty color is returned
				// unchanged.
				if((typeProp & GalleryProp.OneSeries) != GalleryProp.None)
					transparentColor = AdornmentPainter.ApplyAlpha(96, color);
				else
					transparentColor = AdornmentPainter.ApplyAlpha(32, color);

				// NoTransparency galleries need an opaque color, so the tint is drawn over a white
				// pixel and the blended result is read back.
				if((typeProp & GalleryProp.NoTransparency) != GalleryProp.None)
				{
					// resolve the transparent color against a white background
					if(m_bitmapDetect == null)
					{
						m_bitmapDetect = new Bitmap(1, 1);
						Graphics graphics  = Graphics.FromImage(m_bitmapDetect);
						m_gxUtil = new GraphicsEx(graphics);
					}
					// force white background
					m_bitmapDetect.SetPixel(0, 0, Color.White);
					Brush brush = new SolidBrush(transparentColor);
					// The 4x4 fill covers the bitmap's single pixel.
					m_gxUtil.FillRectangle(brush, 0, 0, 4, 4);
					brush.Dispose();
					// detect color of specified tint
					transparentColor = m_bitmapDetect.GetPixel(0,0);
				}

				return transparentColor;
			}
			else
				return color;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override AttributesBase AttributesGlobal
		{ get { return m_attributesOrg; } }

		public override void BeginLoop()
		{
			m_dwMultiMask = m_multiMaskBase;
			m_multiMaskPoint = MultiFlag.None;
			int nIndex = m_currentSeries;
			// A new series resets clipping and hidden-point tracking, then selects that series'
			// attributes and pane layout.
			if(m_currentSeries != m_previousSeries)
			{
				m_clippedFlagsLast = m_clippedFlags = Outside.None;
				m_hiddenCount = 0;
				int nPane = m_axisY.Pane.Index;
				// Set attributes for this series
				nIndex = SelectSeries(m_currentSeries);
				ApplyPaneLayout(nPane);
			}
			if(m_bConnected && m_currentPoint == m_firstPoint)
			{
				if((m_modeHighlight & Highlight.HighlightModes.On) != Highlight.HighlightModes.None)
				{
					// dim/highlight the first point
					SelectPoint(nIndex, m_currentPoint, true);
				}
			}else
			{
				// Connected types moving forward select the point before the current one; at the
				// first connected point, selection happens only when highlighting is on.
				SelectPoint(nIndex, m_bConnected && m_pointSign > 0 ? m_currentPoint-1 : m_currentPoint, true);
			}
			m_nOriginalMarkerShape = m_attributesThis.markerShape;
			int iPoint = m_currentPoint, iStep = 0;
			// A negative step offsets the count: step -3 at point 1 gives iPoint 3 and keeps the
			// marker when connected. A positive step is at least 1, so step 3 keeps connected
			// markers at 0, 3, 6 and other markers at 2, 5, 8.
			if(m_attributesThis.markerStep < 0)
			{
				iStep = -m_attributesThis.markerStep;
				iPoint += iStep-1;
			}else
				iStep = System.Math.Max(m_attributesThis.markerStep,(short)1);
			// Connected types also drop the marker while the point is clipped.
			if(m_bConnected && (m_clippedFlags != Outside.None || iPoint % iStep != 0))
				m_attributesThis.markerShape = MarkerShape.None;
			else if(!m_bConnected && (iPoint+1) % iStep != 0)
				m_attributesThis.markerShape = MarkerShape.None;
			m_bPaint = true;

			if(m_bAxis)
			{
				m_xyDist = m_scaleInfo.m_xyDist;
				// Calculate column width
				if(!m_fixedSpacing)
					m_xyDist = m_axisX.GetDistance(m_xyDist,m_currentPoint);
				else
				{
					bool bExtraMargin;
					// With a remainder a column gains a pixel when its truncated start plus width
					// misses the rounded next start: 10.5 px per unit at point 1 gives 10+10=20
					// against (int)21.5=21, so 10 becomes 11.
					if(m_scaleInfo.m_nRemainder != 0)
						bExtraMargin = (int)(m_currentPoint*m_chart.AxisX.PixelsPerUnit)+m_xyDist != (int)((m_currentPoint+1)*m_chart.AxisX.PixelsPerUnit+0.5);
					else
						bExtraMargin = false;
					if(bExtraMargin)m_xyDist++;
				}
			}else{
				ComputeAccumulatedValue();
				return;
			}
			// volume is a percentage of the distance, e.g. 20 px at volume 80 gives 16.
			m_xyWidth = m_xyDist*m_attributesThis.volume/100;
			// calc. positions
			if(m_currentPoint != m_previousPoint)
			{
				m_dAcumMax = m_dAcumMin = 0;
				if((m_nAccumulate & ACCUMFLAG.PerValue) != ACCUMFLAG.None)
				{
					m_dTotalValue = m_scaleInfo.m_data.GetPointTotal(m_currentPoint, out m_dTotalValueP, out m_dTotalValueN);
					if((m_nAccumulate & ACCUMFLAG.ReplacePercentage) != ACCUMFLAG.None)
						if(!m_attributesOrg.axisY.LabelsFormat.IsPercentage)m_dTotalValue/=100;
				}
			}
			ComputeAccumulatedValue();
			m_xyZero = m_axisY.ValueToPixel(m_scaleInfo, m_iniValue);
			m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);

			if(m_hiddenCount != 0)
			{
				m_hiddenCount--;
			}
			// A hidden point sits at the minimum Y pixel; a connected run starts a counter of 1 or
			// 2 depending on interpolation, and further hidden points raise it. Painting stays off
			// while the counter is nonzero.
			if(m_scaleInfo.m_data.IsHidden(m_currentSeries, m_currentPoint))
			{
				// start to interpolate
				m_hidden = true;
				m_xyValue = m_minYPix;
				if(m_bConnected && m_hiddenCount == 0)
				{
					m_hiddenCount = (m_scaleInfo.m_data.InterpolateHidden ? 1 : 2);
				}else
					m_hiddenCount++;
			}else
			{
				m_xyValue = m_axisY.ValueToPixel(m_scaleInfo, m_dValue);
				m_hidden = false;
			}

			m_bPaint = m_bPaint && (m_hiddenCount == 0);
			// Depth is the cluster slot plus half the spare depth, e.g. cluster 2, zDist 10,
			// zWidth 6 gives 22.
			m_p3DMarker.z = m_nCluster*m_zDist+(m_zDist-m_zWidth)/2;
		}
    }
}
