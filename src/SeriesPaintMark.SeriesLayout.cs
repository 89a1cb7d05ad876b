/*
 * Computes stacked point values, lays out the chart area as one cell per visible series or as a
 * single area, and loads per-series attributes, axes and pane state for painting. DrawSeriesLabels
 * drives the layout: for each series it selects it, sizes its rectangle with ArrangeSeriesRect,
 * swaps the 3D engine with Setup3DEngine, paints the gallery and then calls RestoreEngine3D.
 * ComputeAccumulatedValue keeps running positive and negative sums in m_dAcumMax and m_dAcumMin,
 * which ComputeSeriesTotals and ApplyPaneLayout reset to zero. GetPercentageLabel depends on the
 * StringBuilder, number format and label collection that InitPercentageLabel stores in
 * PercLabelInfo.
 */
using System;
using System.Text;
using System.Drawing;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;
namespace DravoTec.NetIEClient {
        internal sealed partial class SeriesPaintMark: PaintMarkBase {
        /// <summary>
        /// Sets the base m_iniValue and the drawn m_dValue for the current point. When
        /// accumulating, the marker value is added to the running sum for its sign. For example,
        /// with m_dAcumMax 5 and a value of 3, the base is 5 and m_dValue becomes 8. With
        /// m_dAcumMin -2 and a value of -4, the base is -2 and m_dValue becomes -6.
        /// </summary>
        private void ComputeAccumulatedValue() {
            double fmin;
            double dValue = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
            if (m_scaleInfo.m_data.YFrom.HasData && (m_dwTypeProp & GalleryProp.UseIniValues) != 0) {
                m_iniValue = m_scaleInfo.m_data.YFrom[m_currentSeries, m_currentPoint];
            }
            else {
                // Without YFrom data, the base is the running sum on the value's side, or m_fZero
                // while that sum is still zero.
                if (dValue >= 0) {
                    m_iniValue = fmin = m_dAcumMax;
                    if (fmin == 0)
                        m_iniValue += m_fZero;
                }
                else {
                    m_iniValue = fmin = m_dAcumMin;
                    if (fmin == 0)
                        m_iniValue = m_fZero - m_iniValue;
                }
            }
            // The base is clamped to the Y axis range read by ArrangeSeriesRect, so bars never
            // start outside the axis.
            if (m_iniValue > m_maxY)
                m_iniValue = m_maxY;
            else if (m_iniValue < m_minY)
                m_iniValue = m_minY;
            if ((m_flags & PaintMarkFlags.UseXData) != 0)
                m_dXValue = m_scaleInfo.m_data.X[m_currentSeries,m_currentPoint];
            // When not accumulating, the raw value is drawn directly, and m_dMarkerValue and the
            // running sums stay untouched.
            if (m_nAccumulate == 0) {
                m_dValue = dValue;
                return;
            }
            m_dMarkerValue = DataValues.ZeroIfHidden(dValue);
            if ((m_dwTypeProp & GalleryProp.Percentage) != 0) {
                m_dMarkerValue = Math.Abs(m_dMarkerValue);
            }
            // Converts the value to a fraction of the total, so a value of 5 with a total of 20
            // adds 0.25. A zero total skips the division to avoid producing infinity.
            if ((m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0) {
                if (m_dTotalValue != 0)
                    m_dMarkerValue /= m_dTotalValue;
            }
            if (m_dMarkerValue < 0) {
                m_dAcumMin += m_dMarkerValue;
                m_dValue = m_dAcumMin;
            }
            else {
                m_dAcumMax += m_dMarkerValue;
                m_dValue = m_dAcumMax;
            }
        }
        /// <summary>
        /// UseXData is recomputed on every call, so it is set only when X data exists and the
        /// gallery is XY. m_savedEngine3D is cleared first, so RestoreEngine3D does nothing unless
        /// a swap happened here.
        /// </summary>
        private void Setup3DEngine() {
            m_savedEngine3D = null;
            if (m_scaleInfo.m_data.X.HasData && (m_dwTypeProp & GalleryProp.XY) != 0)
                m_flags |= PaintMarkFlags.UseXData;
            else
                m_flags &= (~PaintMarkFlags.UseXData);
            if ((m_dwTypeProp & GalleryProp.No3D) != 0) {
                if (IsFlag(AttributesFlags.Show3D)) {
                    m_savedEngine3D = m_engine3D;
                    // The 3D engine in use is kept in m_savedEngine3D and replaced with a fresh one while
                    // Show3D is cleared. RestoreEngine3D puts back both the engine and the flag.
                    m_engine3D = Renderer3D.Create();
                    m_attributesThis.flags &= ~AttributesFlags.Show3D;
                }
            }
        }
        /// <summary>
        /// Must follow each Setup3DEngine call so that a No3D gallery does not leave Show3D cleared
        /// for the next series.
        /// </summary>
        private void RestoreEngine3D() {
            if (m_savedEngine3D != null) {
                m_attributesThis.flags |= AttributesFlags.Show3D;
                m_engine3D = m_savedEngine3D;
            }
        }
        /// <summary>
        /// Paints every visible series, either one gallery per grid cell with the series label
        /// drawn above it, or all series together in the full chart area.
        /// </summary>
        public void DrawSeriesLabels() {
            if (m_scaleInfo.m_visibleSeriesCount == 0)
                return;
            DravoTec.NetIEClient.Internal.ILabelCollection labels = null;
            if (m_chart.HasMultiFlag())
                labels = m_chart.Series;
            Color lc;
            if (IsStyle(ChartStyles.Monochrome))
                lc = Color.Black;
            else
                lc = this.ResolveColor(DravoTec.NetIEClient.Internal.ElementColor.PointLabels, Color.Empty);
            DravoTec.NetIEClient.Internal.DrawText hd = new DravoTec.NetIEClient.Internal.DrawText(lc, StringAlignment.Center, StringAlignment.Center);
            int nMarkHeight, nMarkDepth;
            // The grid is used only when more than one series is visible and the gallery draws a
            // single series or the series use multiple galleries.
            if (m_scaleInfo.m_visibleSeriesCount > 1 && ((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsMulti(MultiFlag.Gallery))) {
                int cellSizeX = ComputeGridColumns();
                int idx = 0;
                m_currentSeries = m_scaleInfo.m_firstSeries;
                // The loop advances by GetReqSeries, so galleries that need several series use
                // them as one cell. idx counts only series that are not hidden, so hidden series
                // leave no empty cell.
                while (m_currentSeries <= m_scaleInfo.m_lastSeries) {
                    m_lastSeries = m_firstSeries = m_currentSeries;
                    SelectSeries(m_currentSeries);
                    if (!IsFlag(AttributesFlags.HideSeries)) {
                        // The returned margin is the height of the strip above the inset cell
                        // where the series label is drawn.
                        int labelOfSet = this.ArrangeSeriesRect(cellSizeX, idx, (int)m_attributesThis.volume);
                        this.Setup3DEngine();
                        this.PaintGallery(out nMarkHeight, out nMarkDepth);
                        this.RestoreEngine3D();
                        if (labels != null && labels.Count != 0) {
                            String lab;
                            lab = labels[m_currentSeries];
                            Rectangle re;
                            re = new Rectangle(m_rcChart.X, m_rcChart.Y - labelOfSet, m_rcChart.Width, labelOfSet);
                            hd.DrawString(m_gx, m_labelFont, lab, ref re);
                        }
                        idx++;
                    }
                    m_currentSeries += m_attributesThis.GetReqSeries();
                }
            }
            else {
                m_firstSeries = m_currentSeries = m_scaleInfo.m_firstSeries;
                m_lastSeries = m_scaleInfo.m_lastSeries;
                // MarkIndex -1 selects the unit branch, which uses the whole control and chart
                // rectangles.
                this.ArrangeSeriesRect(1, -1, 100);
                SelectSeries(m_currentSeries);
                this.Setup3DEngine();
                this.PaintGallery(out nMarkHeight, out nMarkDepth);
                this.RestoreEngine3D();
            }
            // Clears the current UI object so later drawing is not tied to the last series
            // painted.
            m_gx.CurrentObject = null;
            hd.Dispose();
        }
        /// <summary>
        /// Picks a column count close to the square root of the series count, scaled by the aspect
        /// ratio, then drops columns while the row count still fits every series. For example, 5
        /// series at ratio 2 give ceil(sqrt(10)) = 4 columns and 2 rows. Three columns still fit
        /// with 2 rows, but two do not, so 3 is returned.
        /// </summary>
        private int ComputeGridColumns() {
            double fRatio = (double)m_scaleInfo.m_rcChart.Width / (double)m_scaleInfo.m_rcChart.Height;
            int iSeries = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
            int iCellHeight = (int)Math.Ceiling(Math.Sqrt(iSeries * fRatio));
            int iCellWidth = (iSeries + iCellHeight - 1) / iCellHeight;
            while (iCellWidth * (iCellHeight - 1) >= iSeries) {
                iCellHeight--;
            }
            return iCellHeight;
        }

        /// <summary>
        /// Sets m_rcChart to the cell for MarkIndex, selects the 3D view for it and reloads the Y
        /// range. It returns the vertical inset, which is 0 in the unit case.
        /// </summary>
        private int ArrangeSeriesRect(int nColumns, int MarkIndex, int volume) {
            int nSeriesWidth, nSeriesHeight = 0;
            int nRows;
            int nSeriesCount = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
            DravoTec.NetIEClient.Internal.RECT rcView;
            if (MarkIndex < 0) {
                // Unit Series Charts:
                rcView = m_scaleInfo.m_rcControl;
                m_rcChart = (Rectangle)m_scaleInfo.m_rcChart;
            }
            else {
                nRows = (nSeriesCount + nColumns - 1) / nColumns;
                // Keeps an out-of-range index in the last cell of the grid.
                if (MarkIndex >= nColumns * nRows)
                    MarkIndex = nColumns * nRows - 1;
                int nWidth = m_scaleInfo.m_rcChart.Width;
                int nHeight = m_scaleInfo.m_rcChart.Height;
                int nCol = MarkIndex % nColumns;
                int nRow = MarkIndex / nColumns;
                // Each side is inset by half of (100 - volume) percent of the cell. For example, a
                // width of 600 with 3 columns and volume 80 gives 600*20/600 = 20 pixels, so a
                // 200-pixel cell shrinks to 160.
                nSeriesWidth = AdornmentPainter.MulDiv(nWidth, 100 - volume, 200 * nColumns);
                nSeriesHeight = AdornmentPainter.MulDiv(nHeight, 100 - volume, 200 * nRows);
                // Cell edges come from MulDiv on the full width and height, so neighbouring cells
                // share edges and the last cell ends exactly at the chart edge.
                rcView = new DravoTec.NetIEClient.Internal.RECT(m_scaleInfo.m_rcChart.left + AdornmentPainter.MulDiv(nWidth, nCol, nColumns), m_scaleInfo.m_rcChart.top + AdornmentPainter.MulDiv(nHeight, nRow, nRows), m_scaleInfo.m_rcChart.left + AdornmentPainter.MulDiv(nWidth, nCol + 1, nColumns), m_scaleInfo.m_rcChart.top + AdornmentPainter.MulDiv(nHeight, nRow + 1, nRows));
                m_rcChart = (Rectangle)rcView;
                m_rcChart.Inflate(-nSeriesWidth, -nSeriesHeight);
            }
            m_scaleInfo.m_zDesp = 0;
            if (IsFlag(AttributesFlags.Show3D)) {
                // The depth is m_nDepthVal percent of the cell width.
                m_scaleInfo.m_zMax = AdornmentPainter.ToShort(AdornmentPainter.MulDiv(m_rcChart.Width, m_nDepthVal, 100));
                if (!this.m_engine3D.Rotated) {
                    // When the view is not rotated, the depth is split into a shorter z range plus
                    // a z displacement. Their sum stays about equal to the depth before the split.
                    m_scaleInfo.m_zMax = (int)(m_scaleInfo.m_zMax / 1.35355);
                    m_scaleInfo.m_zDesp = (int)(m_scaleInfo.m_zMax * 0.35355);
                }
                DravoTec.NetIEClient.Internal.RECT rcChart = new DravoTec.NetIEClient.Internal.RECT(m_rcChart.Left, m_rcChart.Top, m_rcChart.Right, m_rcChart.Bottom);
                this.m_engine3D.SelectView(ref rcView, ref rcChart, 0, m_scaleInfo.m_zMax);
            }
            else
                m_scaleInfo.m_zMax = 0;
            // The Y range is read after the view is chosen, so it is current for the series being
            // laid out.
            m_axisY.GetRange(out m_minY, out m_maxY, true);
            return nSeriesHeight;
        }
        /// <summary>
        /// Prepares the shared buffer, the number format and the category labels, and measures the
        /// widest label for the layout.
        /// </summary>
        public override void InitPercentageLabel(out DravoTec.NetIEClient.Internal.PercLabelInfo info) {
            info = new DravoTec.NetIEClient.Internal.PercLabelInfo();
            info.m_sb = new StringBuilder(128);
            // A format of "f" plus the axis decimals, so 1 decimal formats 0.256 as 25.6.
            info.m_sFormat = "f" + m_axisY.GetActiveValueFormat().Decimals;
            info.m_pLabel = m_axisX.GetLabelCollection();
            info.m_nLabelCount = info.m_pLabel.Count;
            this.ConfigurePointLabels(true);
            Size zsp;
            if (m_attributesThis.pointLabels.visible) {
                // A sample of 1.0 with index -1 measures the text "100%" without any category
                // prefix.
                info.m_szSizeLabel = m_gx.MeasureString(this.BuildPercentageText(info, 1.0, -1), m_labelFont).ToSize();
                // Without a legend, the category name is written before the percentage, so its
                // widest extent is added to the label width.
                if (!this.LegendVisible) {
                    zsp = System.Drawing.Size.Empty;
                    if (info.m_nLabelCount != 0) {
                        bool bMultiLine;
                        zsp = info.m_pLabel.GetTextExtent(m_gx, m_labelFont, false, out bMultiLine);
                    }
                    else
                        if (m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared) {
                        zsp = m_axisX.MeasureLabels(m_gx, m_labelFont, true);
                    }
                    info.m_szSizeLabel.Width += zsp.Width;
                }
            }
        }
        /// <summary>
        /// A custom point label format replaces everything else. Otherwise the shared builder is
        /// cleared and reused. For example, label "Q1" with dPT 0.256 and 1 decimal gives "Q1:
        /// 25.6%" in m_culture. When point labels are hidden, only the category text is returned.
        /// </summary>
        private String BuildPercentageText(DravoTec.NetIEClient.Internal.PercLabelInfo info, double dPT, int nIndex) {
            StringBuilder a;
            if (m_attributesThis.pointLabels.format != null)
                return m_chart.GetInfoString(m_attributesThis.pointLabels.format, DravoTec.NetIEClient.Internal.HitType.PointLabel, m_currentSeries, m_currentPoint, 0);
            else {
                a = info.m_sb;
                a.Length = 0;
            }
            if (nIndex >= 0) {
                if (!this.LegendVisible) {
                    if (info.m_nLabelCount != 0) {
                        a.Append(info.m_pLabel[nIndex]);
                    }
                    else
                        if (m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared) {
                        a.Append(m_axisX.GetActiveValueFormat().FormatNumber(m_scaleInfo.m_data.X[nIndex]));
                    }
                }
            }
            if (m_attributesThis.pointLabels.visible) {
                if (a.Length != 0) {
                    a.Append(": ");
                }
                dPT *= 100;
                a.Append(dPT.ToString(info.m_sFormat, m_culture));
                a.Append("%");
            }
            return a.ToString();
        }
        public override string GetPercentageLabel(DravoTec.NetIEClient.Internal.PercLabelInfo info, double dPT) {
            return this.BuildPercentageText(info, dPT, m_currentPoint);
        }
        /// <summary>
        /// Under PerSeries accumulation, stacking restarts for each series, and the series total
        /// and its positive and negative parts are loaded.
        /// </summary>
        private void ComputeSeriesTotals() {
            if ((m_nAccumulate & ACCUMFLAG.PerSeries) != 0) {
                m_dAcumMax = m_dAcumMin = 0;
                m_dTotalSeries = m_scaleInfo.m_data.GetSeriesTotal(m_currentSeries, out m_dTotalSeriesP, out m_dTotalSeriesN);
            }
        }
        /// <summary>
        /// Works on a clone, so m_attributesOrg stays unchanged. The clone is adopted only when
        /// ApplyAttributeAt reports that attributes were applied, but the totals are recomputed in
        /// every case.
        /// </summary>
        private void LoadSeriesAttributes(int nSeries) {
            if (m_chart.HasMultiFlag()) {
                m_attributesBase = m_attributesOrg.Clone();
                if (m_chart.Series.ApplyAttributeAt(nSeries, m_attributesBase)) {
                    m_attributesThis = m_attributesBase;
                    this.ApplyGalleryProps(m_attributesThis.typeProp);
                }
            }
            this.ComputeSeriesTotals();
        }
        private void PrepareSeriesAttributes(int nSeries) {
            DravoTec.NetIEClient.Internal.MultiFlag xorMask;
            // The mask in use before m_attributesBase is replaced is kept, so m_multiMaskPoint combines the multi flags of the
            // previous and the new attributes.
            xorMask = m_attributesBase.multiMask;
            // With EachBar set, default series colors are not applied to the attributes.
            bool bDefaultColors = !IsFlag(AttributesFlags.EachBar);
            if (m_chart.HasMultiFlag()) {
                m_attributesBase = m_attributesOrg.Clone();
                if (bDefaultColors) {
                    int index = nSeries;
                    // Colors follow the series' original position whenever the series collection
                    // is not empty.
                    if (m_chart.Series.Count > 0)
                        index = m_chart.GetSeriesAttributes(nSeries).OriginalPosition;
                    this.ApplyDefaultColors(m_attributesBase, index);
                }
                m_chart.Series.ApplyAttributeAt(nSeries, m_attributesBase);
                // The marker size is converted from logical to physical units once per series.
                m_attributesBase.markerSize = (short)m_scaleInfo.LogicalToPhysical((int)m_attributesBase.markerSize);
                // Galleries that cannot stack have stacking turned off, even if the series
                // requested it.
                if ((m_attributesBase.typeProp & GalleryProp.Stacked) == 0)
                    m_attributesBase.stacked = Stacked.No;
            }
            else {
                if ((m_flags & PaintMarkFlags.HighlightSeries) != 0)
                    m_attributesBase = m_attributesOrg.Clone();
                if (bDefaultColors)
                    this.ApplyDefaultColors(m_attributesBase, nSeries);
            }
            this.ApplyMonochromeColors(m_attributesBase);
            m_attributesThis = m_attributesBase;
            m_attributesThis.seriesIndex = nSeries;
            if ((m_flags & PaintMarkFlags.HighlightSeries) != 0)
                DimOrHighlight(nSeries, -2, false);
            // Gallery properties and the X and Y axes are taken from the attributes now in use, so
            // painting and scaling follow this series.
            this.ApplyGalleryProps(m_attributesThis.typeProp);
            m_axisX = m_attributesThis.axisX;
            m_axisY = m_attributesThis.axisY;
            m_multiMaskPoint = xorMask | m_attributesBase.multiMask;
            m_currentSeriesAttributes = nSeries;
        }
        /// <summary>
        /// Stores the current side and cluster in slot nPane. If the Y axis lives in another pane,
        /// it loads that pane's depth, side-by-side count (at least 1), slots, pixel limits and
        /// clip region, and resets the running sums.
        /// </summary>
        private void ApplyPaneLayout(int nPane) {
            if (m_paneStates == null)
                return;
            m_paneStates[nPane].side = m_nSide;
            m_paneStates[nPane].cluster = m_nCluster;
            int idx = m_axisY.Pane.Index;
            if (idx != nPane) {
                m_dAcumMax = m_dAcumMin = 0;
                m_nDepth = Math.Max(m_scaleInfo.m_paneInfo[idx].depth, 1);
                m_nSideBySide = Math.Max(m_scaleInfo.m_paneInfo[idx].sideBySide, 1);
                m_nSide = m_paneStates[idx].side;
                m_nCluster = m_paneStates[idx].cluster;
                // The pane offsets are applied in the direction of m_ySign, which moves both pixel
                // limits inward toward the pane.
                m_minYPix = m_scaleInfo.m_minYPix + m_scaleInfo.m_ySign * m_panes[idx].OffsetFromMin;
                m_maxYPix = m_scaleInfo.m_maxYPix - m_scaleInfo.m_ySign * m_panes[idx].OffsetFromMax;
                m_rcThisPane = m_scaleInfo.m_paneInfo[idx].bounds;
                this.SetClipRegion(m_rcThisPane);
            }
        }
        /// <summary>
        /// This overload leaves the current UI object unchanged.
        /// </summary>
        public override void SelectSeriesPointUIObject(int s, int p) {}
        public override void SelectSeriesPointUIObject(int s, int p, bool bInBetween) {
            SeriesPointIndex uiPoint = new SeriesPointIndex(s, p);
            uiPoint.inBetween = bInBetween;
            m_gx.CurrentObject = uiPoint;
        }
        /// <summary>
        /// The current UI object changes only when series attributes exist and an item is found at
        /// sIdx.
        /// </summary>
        public override void SelectSeriesUIObject(int sIdx) {
            Object user = null;
            if (m_chart.HasMultiFlag()) {
                user = m_chart.Series.GetItemAt(sIdx);
            }
            if (null != user) {
                m_gx.CurrentObject = user;
            }
        }
        public override void SelectPointUIObject(int idx) {
            Object user = null;
            // The index is mapped through GetPointIndex before the lookup, and per-point
            // attributes are read only when the chart has point data to keep.
            idx = m_scaleInfo.m_data.GetPointIndex(idx);
            if (m_chart.ShouldSerializePoint()) {
                user = m_chart.Points.GetAttributes(-1, idx);
            }
            if (null != user) {
                m_gx.CurrentObject = user;
            }
        }
    }
}
