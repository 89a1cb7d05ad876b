/*
 * Chooses the drawing attributes for each series and each point before they are painted, and
 * builds the GDI objects that follow from them. SelectSeries prepares a series' attributes, may
 * switch to a dynamic series named by the gallery, then recomputes axis ranges, baseline and depth
 * spacing, and then totals. SelectPoint leaves m_attributesThis either as m_attributesBase or as a
 * clone of it carrying per-point, highlight, axis or monochrome overrides. It ORs the overridden
 * attribute bits into m_multiMaskPoint. ConfigurePointLabels and CreateGDIObjects read that mask
 * to decide which fonts, brushes and pens to rebuild.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.NetIEClient.Internal;
using FlagsProp = DravoTec.NetIEClient.Internal.GalleryProp;
using FlagsAttributes = DravoTec.NetIEClient.Internal.AttributesFlags;
using FlagsMulti = DravoTec.NetIEClient.Internal.MultiFlag;

namespace DravoTec.NetIEClient
{
	internal sealed partial class SeriesPaintMark : PaintMarkBase
	{
        private void UpdateAxisLayout()
		{
			// Baseline rule: without BreakZero the baseline is the range minimum. With BreakZero
			// it is 0 when the range spans zero, otherwise the range end nearest zero. For
			// example, a range of -5..-1 gives -1, and 2..10 gives 2.
			if (m_bAxis)
			{
				m_axisY.GetRange(out m_minY, out m_maxY, true);
				m_axisX.GetRange(out m_minX, out m_maxX, true);

				double minAxisY = m_axisY.Min, maxAxisY = m_axisY.Max;
				if (minAxisY > maxAxisY)
				{
					AdornmentPainter.Swap(ref minAxisY, ref maxAxisY);
				}

				if ((m_axisY.Style & AxisStyles.BreakZero) == 0)
				{
					m_fZero = m_minY;
				}
				else
				{
					if (m_minY <= 0 && m_maxY >= 0)
					{
						m_fZero = 0.0;
					}
					else if (m_maxY < 0)
					{
						m_fZero = m_maxY;
					}
					else
					{
						m_fZero = m_minY;
					}
				}
			}

			// Galleries without markers force MarkerShape.None; otherwise the series' original
			// shape is restored unless the marker shape is flagged as varying.
			if ((m_dwTypeProp & FlagsProp.Marker) == 0)
			{
				m_attributesThis.markerShape = MarkerShape.None;
			}
			else if (!IsMulti(FlagsMulti.MarkerShape))
			{
				m_attributesThis.markerShape = m_attributesOrg.markerShape;
			}

			if (IsMulti(FlagsMulti.Gallery))
			{
				m_bFirst = true;
			}

			// m_zDist is one slot of the z depth. With several slots, volume is the percentage of
			// the slot that is filled. For example, m_zMax 120 and depth 3 give a slot of 40, and
			// volume 50 gives a width of 20.
			m_zDist = m_scaleInfo.m_zMax / m_nDepth;

			if (m_nDepth > 1)
			{
				m_zWidth = m_zDist * m_attributesThis.volume / 100;
			}
			else
			{
				m_zWidth = m_zDist;
			}

            // Without per-point attributes the labels are set up once here for the whole series;
            // otherwise SelectPoint sets them up per point.
            if (!m_chart.ShouldSerializePoint())
            {
                ConfigurePointLabels(false);
            }
		}

        /// <summary>
        /// Returns the index of the series actually prepared, which differs from the argument when
        /// the gallery reports a dynamic series.
        /// </summary>
        public override int SelectSeries(int seriesIndex)
        {
            PrepareSeriesAttributes(seriesIndex);

            if (m_currentPoint != -1)
            {
                object objDyn = m_attributesThis.galleryType.GetAttr(m_attributesThis.galleryIndex, GalleryAttribute.DynamicSeries, 0, this);

                // The original gallery is only consulted when both its type and its index differ
                // from the current ones.
                if (objDyn == null &&
                    m_attributesThis.galleryType != m_attributesOrg.galleryType &&
                    m_attributesThis.galleryIndex != m_attributesOrg.galleryIndex)
                {
                    objDyn = m_attributesOrg.galleryType.GetAttr(m_attributesOrg.galleryIndex,
                        GalleryAttribute.DynamicSeriesOnMainGallery, 0, this);
                }

                // For example, asking for series 0 when the attribute holds 2 prepares series 2
                // again and returns 2.
                if (objDyn != null && (int) objDyn != seriesIndex)
                {
                    seriesIndex = (int) objDyn;
                    PrepareSeriesAttributes(seriesIndex);
                }
            }

			// Layout and totals run after the final series is chosen, so they use its attributes.
			UpdateAxisLayout();
			ComputeSeriesTotals();
			return seriesIndex;
        }

        /// <summary>
        /// Returns true when the point has its own stored attributes or when DimOrHighlight reports
        /// a change.
        /// </summary>
        public override bool SelectPoint(int subPointIndex, int pointIndex, bool dim)
        {
			// The previous override's mask is captured before m_attributesThis is replaced, so its
			// bits still reach m_multiMaskPoint.
			FlagsMulti cur_multiMask = 0;
			if (m_attributesThis != m_attributesBase)
			{
				cur_multiMask = m_attributesThis.multiMask;
			}

			int userPointIndex = pointIndex;
			pointIndex = m_scaleInfo.m_data.GetPointIndex(pointIndex);

			bool eachBar;
			// Single-series galleries colour every point separately, whatever the EachBar flag
			// says.
			if ((m_dwTypeProp & FlagsProp.OneSeries) != 0)
			{
				eachBar = true;
			}
			else
			{
				eachBar = IsFlag(FlagsAttributes.EachBar);
			}

			// The previous point used axis-supplied attributes, so the current set is first reset
			// to the base set.
			if (bUserPoints)
			{
				m_attributesThis = m_attributesBase;
			}

			// Per-point colours go into a clone indexed by the resolved point, so m_attributesBase
			// itself is left unchanged.
			if (eachBar)
			{
				m_attributesThis = m_attributesBase.Clone();
				ApplyDefaultColors(m_attributesThis, pointIndex);
			}

            bool retVal = false;
			bool labelsChanged = false;
			bool highlight = false;

			if (m_chart.ShouldSerializePoint())
			{
				// The eachBar branch has already cloned; cloning again would drop its default
				// colours.
				if (!eachBar)
				{
					m_attributesThis = m_attributesBase.Clone();
				}

				m_chart.Points.ApplyAttributes(subPointIndex, pointIndex, m_attributesThis);
				labelsChanged = true;

				if (m_modeHighlight != 0)
				{
					highlight = true;
				}

				retVal = true;
			}
			else
			{
				if (m_modeHighlight != 0)
				{
					// Without stored point attributes, highlighting applies only when a highlight
					// flag is set or each bar has its own clone.
					highlight = (m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0 || eachBar;
				}

				if (highlight)
				{
					if (!eachBar)
					{
						m_attributesThis = m_attributesBase.Clone();
					}

					labelsChanged = true;
				}
			}

			m_attributesThis.pointIndex = pointIndex;
			bUserPoints = false;

			// Axis-supplied attributes replace the current set entirely, and bUserPoints makes the
			// next call start again from the base set.
			if (m_hasAxisAttributes)
			{
				AttributesBase axisAttributes = m_axisX.ApplyAttributes(m_attributesThis);
				if (axisAttributes != null)
				{
					bUserPoints = true;
					m_attributesThis = axisAttributes;
					labelsChanged = true;
				}
			}

			if (highlight)
			{
				retVal |= DimOrHighlight(subPointIndex, userPointIndex, dim);
			}

			// Monochrome is applied last, so it overrides colours from every earlier step.
			ApplyMonochromeColors(m_attributesThis);

			// Here the point mask is only ORed, so a bit set by one point keeps the matching
			// objects rebuilt for later points.
			if (m_attributesThis != m_attributesBase)
			{
				m_multiMaskPoint |= cur_multiMask | m_attributesThis.multiMask;
			}

			if (labelsChanged)
			{
				ConfigurePointLabels(false);
			}

            return retVal;
        }

        /// <summary>
        /// Returns early while detecting, unless fShadows is set, and when labels are hidden and
        /// not forced by the gallery.
        /// </summary>
        private void ConfigurePointLabels(bool fShadows)
        {
            if (m_bDetecting && !fShadows)
                return;

            if (!fShadows && !m_attributesThis.pointLabels.visible &&
                (m_dwTypeProp & FlagsProp.ForcePointLabel) == 0)
                return;

            // POINT LABELS FONT
            if (m_labelFont == null ||
                (m_multiMaskPoint & (FlagsMulti.PointLabelAlignment | FlagsMulti.PointLabelAngle |
                       FlagsMulti.AxisY | FlagsMulti.PointLabelTextColor |
                       FlagsMulti.PointLabelFont)) != 0)
            {
                if (m_attributesThis.pointLabels.font != null)
                {
                    m_labelFont = m_attributesThis.pointLabels.font;
                }
                else
                {
                    m_labelFont = ((IAmbientDisplay)m_chart).AmbientFont;
                }

                m_labelsAlignment = m_attributesThis.pointLabels.alignment;
                m_labelsLineAlignment = m_attributesThis.pointLabels.lineAlignment;

                // Alignments are adjusted in order: for an inverted Y axis, then for stacked
                // series, then swapped between the two axes for horizontal charts.
                if (m_axisY.Inverted)
                {
                    m_labelsAlignment = InvertAlignment(m_labelsAlignment);
                    m_labelsLineAlignment = InvertAlignment(m_labelsLineAlignment);
                }

                m_cyLabel = (int) m_gx.GetFontHeight(m_labelFont);

                if (m_attributesOrg.stacked != Stacked.No)
                {
                    m_labelsLineAlignment = InvertAlignment(m_labelsLineAlignment);
                    // For stacked series the label height changes sign together with the line
                    // alignment.
                    m_cyLabel = -m_cyLabel;
                }

                if (m_scaleInfo.m_bHorizontal)
                {
                    StringAlignment curAlign = m_labelsAlignment;
                    m_labelsAlignment = InvertAlignment(m_labelsLineAlignment);
                    m_labelsLineAlignment = InvertAlignment(curAlign);
                }

                if (m_scaleInfo.m_bHorizontal)
                {
                    // For an offset of (3, 4), a horizontal chart gets (4, -3) and a vertical one
                    // gets (3, -4). Y is negated because GDI+ Y grows downward.
                    m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.Y;
                    m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.X;
                }
                else
                {
                    m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.X;
                    m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.Y;
                }

                // The cached label objects depend on the font and alignment just computed, so they
                // are released to be built again.
                if (m_udtLabels != null)
                {
                    m_udtLabels.Dispose();
                    m_udtLabels = null;
                }

                if (m_udtLabelsInvert != null)
                {
                    m_udtLabelsInvert.Dispose();
                    m_udtLabelsInvert = null;
                }
            }

            // POINT LABELS BACK BRUSH
            if ((m_labelBackBrush == null && !m_attributesThis.pointLabels.backColor.IsEmpty) ||
                (m_multiMaskPoint & FlagsMulti.PointLabelBackColor) != 0)
            {
                // The old brush is disposed only when m_labelOrganizer is null; otherwise the
                // reference is simply replaced.
                if (m_labelBackBrush != null && m_labelOrganizer == null)
                {
                    m_labelBackBrush.Dispose();
                    m_labelBackBrush = null;
                }

                if (!m_attributesThis.pointLabels.backColor.IsEmpty)
                {
                    m_labelBackBrush = new SolidBrush(m_attributesThis.pointLabels.backColor);
                }
            }

            // POINT LABELS BORDER PEN
            if ((m_labelBorderPen == null && !m_attributesThis.pointLabels.borderColor.IsEmpty) ||
                (m_multiMaskPoint & (FlagsMulti.PointLabelBorderColor | FlagsMulti.PointLabelBorderWidth)) != 0)
            {
                if (m_labelBorderPen != null && m_labelOrganizer == null)
                {
                    m_labelBorderPen.Dispose();
                    m_labelBorderPen = null;
                }

                if (!m_attributesThis.pointLabels.borderColor.IsEmpty)
                {
                    m_labelBorderPen = AdornmentPainter.CreatePen(m_attributesThis.pointLabels.borderColor, m_attributesThis.pointLabels.borderWidth);
                }
            }
        }

        /// <summary>
        /// With fShadows false every group is rebuilt. With fShadows true only the fill, line or
        /// marker group whose mask bits are set is rebuilt, and the marker font is also rebuilt
        /// when it does not yet exist.
        /// </summary>
        public override void CreateGDIObjects(bool fShadows)
        {
			if (m_bDetecting)
				return;

			m_flags &= ~(PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker);

            FlagsMulti fAreaAttrib = FlagsMulti.Picture | FlagsMulti.FillMode | FlagsMulti.Color |
                FlagsMulti.BkColor | FlagsMulti.Pattern;

            if (!fShadows || (m_multiMaskPoint & fAreaAttrib) != 0)
            {
                // The fill is sized to the Y axis pane when panes exist, otherwise to the whole
                // chart rectangle.
                Rectangle rect = m_rcChart;

                if (m_scaleInfo.m_paneInfo != null)
                    rect = m_scaleInfo.m_paneInfo[m_axisY.Pane.Index].bounds;

                UpdateFillBrush(ref rect, true);
            }

            FlagsMulti fLineAttrib = FlagsMulti.BorderWidth | FlagsMulti.BorderStyle | FlagsMulti.BorderColor |
                FlagsMulti.BorderEffect | FlagsMulti.Color | FlagsMulti.LineCap;

            if (!fShadows || (m_multiMaskPoint & fLineAttrib) != 0)
            {
                UpdatePens();
            }

            bool fMarkerAttrib = (m_multiMaskPoint & (FlagsMulti.MarkerSize | FlagsMulti.MarkerFont)) != 0;

			if (!fShadows ||
				((m_dwTypeProp & FlagsProp.Marker) != 0 && (fMarkerAttrib || m_markerFont == null)))
			{
				RecreateMarkerFont();
			}
        }

		/// <summary>
		/// Only negative marker shapes use a font, and its size is markerSize * 2 + 1, so a marker
		/// size of 4 gives a 9-point font.
		/// </summary>
		public void RecreateMarkerFont()
		{
			if (m_attributesThis.markerShape >= 0)
				return;

			String fontName = m_attributesThis.markerFont.Name;
			FontStyle fontStyle = m_attributesThis.markerFont.Style;
			int nFontSize = m_attributesThis.markerSize * 2 + 1;

			if (m_markerFont != null)
			{
				m_markerFont.Dispose();
			}

			m_markerFont = new Font(fontName, nFontSize, fontStyle);
		}

		/// <summary>
		/// The colour bits are marked as varying both in the series mask and in the given set. A
		/// pattern of -1 becomes the point index as a hatch style. An empty colour takes the
		/// ambient default for that index, and an empty alternate colour is derived from the colour
		/// with BorderEffect.Opposite.
		/// </summary>
		private void ApplyDefaultColors(AttributesBase attr, int pointIndex)
		{
			m_dwMultiMask |= FlagsMulti.BorderColor | FlagsMulti.Color | FlagsMulti.Pattern;
			attr.multiMask |= FlagsMulti.BorderColor | FlagsMulti.Color | FlagsMulti.Pattern;

			attr.pattern = m_attributesOrg.pattern == (HatchStyle)(-1) ? (HatchStyle) pointIndex : m_attributesOrg.pattern;
			attr.color = m_attributesOrg.color.IsEmpty ? m_ambient.GetDefaultSeriesColor(pointIndex) : m_attributesOrg.color;
			attr.alternateColor = m_attributesOrg.alternateColor.IsEmpty ? AdornmentPainter.GetBorderEffectColor(BorderEffect.Opposite, attr.color) : m_attributesOrg.alternateColor;
		}

		/// <summary>
		/// Monochrome draws black on white: the colour and label text become black, the alternate
		/// colour white, and the fill mode Monochrome.
		/// </summary>
		public void ApplyMonochromeColors (AttributesBase attr)
		{
			if (IsStyle (ChartStyles.Monochrome))
			{
				attr.alternateColor = Color.White;
				attr.color = Color.Black;
				attr.pointLabels.textColor = Color.Black;
				attr.fillMode = FillMode.Monochrome;
			}
		}
	}
}
