/*
 * Paints one chart axis and also hit-tests it, because detection runs through the same PaintAxis
 * path with paint.m_bDetecting set. PaintAxis builds an AxisPaintInfo and hands it by ref to
 * helpers (scroll bar, axis line, label layout, label pass, map areas, title, custom grid), which
 * fill in and read its fields. In detect mode a hit returns early with AxisPaint.Before or
 * AxisPaint.Detected, and axisSection carries the hit section back. The returned AxisPaint flags
 * and the merged repaintFlags tell the caller what still needs painting and which chart sides
 * already hold an axis.
 */
namespace DravoTec.NetIEClient {
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Design;

    using DravoTec.NetIEClient.Internal;
    using DravoTec.NetIEClient.Internal.Highlight;


    /// <summary>
    /// Represents an axis on the chart.
    /// </summary>
    public abstract partial class Axis: AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable {
        /// <summary>
        ///  Finds the axis section at the given pixel position
        /// </summary>
        private AxisSection FindSection(SeriesPaintMark paint, int xW, int yW) {
            // Null sections means no hit. Both branches scan from the last section down, so where
            // sections overlap the later one is returned.
            if (sections != null) {
                // In 3D a pixel cannot be mapped back to one value, so each section's range is
                // filled in detect mode and DetectCheck reports whether the probe point was
                // covered.
                if (paint.IsFlag(AttributesFlags.Show3D)) {
                    for (int nItem = sections.Count - 1; nItem >= 0; nItem--) {
                        AxisSection section = sections[nItem];

                        paint.FillAxisRange(paint.m_brushFill, paint.m_attributesThis.color, section.From, section.To, this);
                        if (paint.DetectCheck() == true) {
                            return section;
                        }
                    }
                } else {
                    // In 2D the probe pixel becomes an axis value: the x coordinate for a
                    // horizontal axis, the y coordinate otherwise.
                    double dValue = IsHorizontal(paint.m_scaleInfo) == true ? PixelToValue(xW) : PixelToValue(yW);
                    for (int nItem = sections.Count - 1; nItem >= 0; nItem--) {
                        AxisSection section = sections[nItem];

                        // Both ends are inclusive, so a value lying exactly on a shared boundary
                        // goes to the later section.
                        if (dValue >= section.From && dValue <= section.To) {
                            return section;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Paints the axis, or hit-tests it when paint is detecting. Returns AxisPaint.None when the
        /// range is invalid or the step is zero, which also keeps isDirty unchanged.
        /// </summary>
        internal AxisPaint PaintAxis(
            SeriesPaintMark paint,
            Rectangle[] rects,
            ref RepaintFlags repaintFlags,
            AxisPaint whatToRepaint,
            out AxisSection axisSection) {

            axisSection = null;
            // A zero step or an invalid range skips everything, including the reset of isDirty and
            // every assignment to bounds.
            if (HasValidRange() && step != 0.0) {
                isDirty = false;

                ScaleInfoBase scaleInfo = paint.m_scaleInfo;
                IGraphicsEx gx = paint.m_gx;
                bool bShow3D = paint.IsFlag(AttributesFlags.Show3D);
                AxisPaintInfo axisPaintInfo = BuildPaintInfo(scaleInfo, gx,
                    bShow3D, rects);
                // The axis area (labels and title) is the strip of adjustedSize beside the plot
                // area (rects[4]) on the axis side (rectangle 1 is the top, 2 the right), along
                // the axis's own stretch of the plot.
                Rectangle plot = rects[4];
                int depth = axisPaintInfo.adjustedSize;
                // Example: a horizontal axis with rectangle index 1 and depth 30 gets a strip
                // whose top is 30 pixels above plot.Top. Any other index puts the strip starting
                // at plot.Bottom.
                if (axisPaintInfo.bHorz)
                    bounds = new Rectangle(plot.X + bottomPadding, axisPaintInfo.nRectangleIndex == 1 ? plot.Top - depth : plot.Bottom, plot.Width - bottomPadding - endMargin, depth);
                else
                    bounds = new Rectangle(axisPaintInfo.nRectangleIndex == 2 ? plot.Right : plot.Left - depth, plot.Y + endMargin, depth, plot.Height - bottomPadding - endMargin);

                if (axisPaintInfo.scrollBarVisible) {
                    if (paint.m_bDetecting) {
                        if (embeddedScrollBar.IsHit(paint.m_xDetect, paint.m_yDetect)) {
                            // A scroll bar hit ends detection before any sections or labels are
                            // tested, and axisSection stays null.
                            return AxisPaint.Before;
                        }
                    } else {
                        // This overload takes only the scroll bar rectangle (rects[5]).
                        PaintAxis(paint, rects[5], ref axisPaintInfo);
                    }
                } else if (!isHitTarget) {
                    // Without a visible scroll bar the embedded one is released, unless
                    // isHitTarget is set.
                    embeddedScrollBar = null;
                }

                HighlightState highlightState = HighlightState.Normal;
                bool bDetectArea = false;

                if (paint.m_bDetecting) {
                    if (sections != null) {
                        if (paint.m_rcChart.Contains(paint.m_xDetect, paint.m_yDetect)) {
                            // Sections are tested only while the probe point lies inside the chart
                            // rectangle.
                            axisSection = FindSection(paint, paint.m_xDetect, paint.m_yDetect);

                            if (axisSection != null) {
                                // A detected section has its highlight suppression cleared so it
                                // can show as highlighted.
                                axisSection.isHighlightSuppressed = false;
                                return AxisPaint.Detected;
                            }
                        }
                    }
                    // In detect mode the area check replaces the whole label and grid pass below,
                    // because bDetectArea stays true.
                    if (!paint.m_rotatedView && (styles & AxisStyles.DetectArea) != 0) {
                        axisPaintInfo.axisPaintRet = DetectPaintArea(paint, ref axisPaintInfo, ref axisSection);
                        bDetectArea = true;
                    }
                }

                if (!bDetectArea && (whatToRepaint & (AxisPaint.Grid | AxisPaint.Labels)) != 0) {
                    if (axisPaintInfo.bHorz) {
                        // An axis is first on its side when no earlier axis has set that side's
                        // flag: Top or Right for a secondary axis, Bottom or Left for a primary
                        // one.
                        axisPaintInfo.bFirstInGroup = ((repaintFlags & RepaintFlags.Top) == 0 && axisPaintInfo.bAxis2) || ((repaintFlags & RepaintFlags.Bottom) == 0 && !axisPaintInfo.bAxis2);
                    } else {
                        axisPaintInfo.bFirstInGroup = ((repaintFlags & RepaintFlags.Right) == 0 && axisPaintInfo.bAxis2) || ((repaintFlags & RepaintFlags.Left) == 0 && !axisPaintInfo.bAxis2);
                    }
                    // The first axis on a side and an axis with a scroll bar get no separate line
                    // here.
                    if (!axisPaintInfo.scrollBarVisible && !axisPaintInfo.bFirstInGroup) {
                        DrawAxisLine(paint, rects, ref axisPaintInfo);
                    }

                    DrawTextStyles lStyle;
                    int offset;

                    Color col = paint.IsStyle(ChartStyles.Monochrome) ? Color.Black : TextColor;
                    // Keeps the undimmed text color for the highlighted value label drawn after
                    // the regular labels.
                    Color rtLabelColor = col;
                    Color interlacedColor = Grids.InterlacedColor;

                    highlightState = GetHighlightState(paint, ref col, ref interlacedColor);
                    axisPaintInfo.highlightGridState = highlightState;
                    // The grid is dimmed for other highlights but never drawn as highlighted
                    // itself.
                    if (axisPaintInfo.highlightGridState == HighlightState.Highlighted) {
                        axisPaintInfo.highlightGridState = HighlightState.Normal;
                    }

                    // The returned label angle becomes the DrawText offset below.
                    offset = ResolveLabelLayout(paint, rects, ref axisPaintInfo, out lStyle);
                    Size overLabelSz = CalculateAxisSize(step, axisPaintInfo.clipped, axisPaintInfo.bHorz, axisPaintInfo.useTwoLevels, axisPaintInfo.szLabel);
                    axisPaintInfo.rcLabel = CalculateAlignedBounds(axisPaintInfo.alignment, axisPaintInfo.lineAlignment, overLabelSz);

                    // Two-level or label-less axes are always drawn on a single line; otherwise
                    // clipped labels may wrap.
                    if ((styles & AxisStyles.SingleLine) != 0 || axisPaintInfo.hasLabels == false || axisPaintInfo.useTwoLevels) {
                        lStyle |= DrawTextStyles.SingleLine;
                    } else if (axisPaintInfo.clipped) {
                        lStyle |= DrawTextStyles.WordBreak;
                    }
                    if (!axisPaintInfo.clipped) {
                        lStyle |= DrawTextStyles.NoClipping;
                    }
                    if ((styles & AxisStyles.FixRightAligned) != 0 && axisPaintInfo.hasLabels) {
                        lStyle |= DrawTextStyles.RightAlignBug;
                    }

                    // The Before bit marks the pass that runs behind the series.
                    bool back = (whatToRepaint & AxisPaint.Before) != 0;
                    axisPaintInfo.back = back;

                    // With GridFront the back pass asks the caller to paint the grid again in the
                    // After pass, so it ends up on top of the series.
                    if (back && (styles & AxisStyles.GridFront) != 0) {
                        axisPaintInfo.axisPaintRet |= AxisPaint.Grid | AxisPaint.After;
                    }
                    double xA, yA;
                    GetRange(out xA, out yA, true);

                    SectionAttributes sa = new SectionAttributes();
                    sa.udt = new DrawText(col, axisPaintInfo.alignment, axisPaintInfo.lineAlignment, lStyle, offset);
                    sa.udt.Trimming = this.labelTrimming;
                    sa.font = ambientFont.Get(Ambient);
                    sa.colorInterlaced = interlacedColor;
                    sa.interlaced = Grids.Interlaced;

                    // The overload draws grid and labels from sa and stores the hit section and
                    // the actual axis position (xAct, yAct) in axisPaintInfo.
                    PaintAxis(paint, rects, repaintFlags, whatToRepaint, ref sa,
                        ref axisPaintInfo, xA, yA);
                    axisSection = axisPaintInfo.axisSection;
                    sa.udt.Color = rtLabelColor;
                    this.PaintValueLabel(paint, ref axisPaintInfo, ref sa, axisPaintInfo.xAct, axisPaintInfo.yAct);

                    // The DrawText is disposed here; sa does not outlive this block.
                    sa.udt.Dispose();
                }

                // A hit reported by the area check or by the label pass ends detection before map
                // areas, title and custom grid.
                if (paint.m_bDetecting && (axisPaintInfo.axisPaintRet & AxisPaint.Detected) != 0) {
                    return axisPaintInfo.axisPaintRet;
                }

                PaintMapAreas(paint, rects, ref axisPaintInfo);

                // Merging this axis's side flags into the ref argument lets axes processed later
                // with the same flags find that side occupied.
                repaintFlags |= this.repaintFlags;

                if ((whatToRepaint & AxisPaint.Title) != 0) {
                    PaintTitle(paint, this.bounds, ref axisPaintInfo, highlightState);
                }

                // The current object is cleared so the custom grid is not attributed to this axis.
                gx.CurrentObject = null;
                PaintCustomGrid(paint, whatToRepaint, ref axisPaintInfo);
                return axisPaintInfo.axisPaintRet;
            }

            return AxisPaint.None;
        }

        /// <summary>
        /// Draws the line of an axis that shares its side with another axis, along the plot area
        /// (rects[4]); the first axis of a side has its line drawn by the pane frame.
        /// </summary>
        private void DrawAxisLine(SeriesPaintMark paint, Rectangle[] rects, ref AxisPaintInfo info) {
            // Detection never draws the line, and a null axisLine means no line at all.
            if (paint.m_bDetecting || axisLine == null)
                return;
            Rectangle plot = rects[4];
            Pen pen = paint.CreatePen(axisLine, ElementColor.Axis);
            // A horizontal line runs across the plot width at height xyAxis; a vertical one runs
            // down the plot height at xyAxis. Both are drawn at depth zAxis through the 3D engine.
            if (info.bHorz)
                paint.m_engine3D.DrawLine(paint.m_gx, pen, plot.Left, info.xyAxis, info.zAxis, plot.Right, info.xyAxis, info.zAxis);
            else
                paint.m_engine3D.DrawLine(paint.m_gx, pen, info.xyAxis, plot.Top, info.zAxis, info.xyAxis, plot.Bottom, info.zAxis);
            pen.Dispose();
        }

        /// <summary>
        /// Returns the highlight state of the whole axis and dims the text and interlaced colors
        /// to match. Without an active highlight the state is Normal and the colors are kept.
        /// </summary>
        private HighlightState GetHighlightState(SeriesPaintMark paint, ref Color textColor, ref Color interlacedColor) {
            if (!paint.IsHighlightActive())
                return HighlightState.Normal;
            // The state is looked up for the axis as a whole, not for a single value.
            HighlightState state = paint.m_highlightManager.GetState(HighlightType.Axis, new AxisValue(this));
            textColor = paint.GetHighlightColor(textColor, state);
            interlacedColor = paint.GetHighlightColor(interlacedColor, state);
            return state;
        }

        /// <summary>
        /// Sets the label alignment in info and returns the label angle (tenths of a degree).
        /// Horizontal labels are centred under (or over) their tick, or start there with
        /// LeftAligned; rotated ones end at the tick. Vertical labels face the axis line.
        /// </summary>
        private int ResolveLabelLayout(SeriesPaintMark paint, Rectangle[] rects, ref AxisPaintInfo info, out DrawTextStyles style) {
            style = DrawTextStyles.None;
            if (info.bHorz && labelAngle == 0) {
                info.alignment = (styles & AxisStyles.LeftAligned) != 0 ? StringAlignment.Near : StringAlignment.Center;
                // An unrotated horizontal secondary axis hangs its labels above its line (Far); a
                // primary one places them below (Near).
                info.lineAlignment = info.bAxis2 ? StringAlignment.Far : StringAlignment.Near;
            } else {
                // Vertical and rotated labels are centred across the tick. Far makes a primary
                // label end at the axis, for example a left axis whose text runs up to the line.
                info.alignment = info.bAxis2 ? StringAlignment.Near : StringAlignment.Far;
                info.lineAlignment = StringAlignment.Center;
            }
            return labelAngle;
        }

        /// <summary>
        /// Draws the label of the highlighted axis value (HighlightValues style) over the regular
        /// labels, at the axis row or column given by x and y.
        /// </summary>
        private void PaintValueLabel(SeriesPaintMark paint, ref AxisPaintInfo info, ref SectionAttributes sa, int x, int y) {
            // Only the painting pass draws this label, and only with the HighlightValues style and
            // an active highlight.
            if (paint.m_bDetecting || (styles & AxisStyles.HighlightValues) == 0 || !paint.IsHighlightActive())
                return;
            if (paint.m_highlightManager.GetState(HighlightType.AxisValue, new AxisValue(this, hitContext)) != HighlightState.Highlighted)
                return;
            // hitContext holds the highlighted value; it also sets the label's position along the
            // axis.
            int pixel = ValueToPixel(paint.m_scaleInfo, hitContext);
            // The value is scaled by labelInterval / axisOffset before formatting; for example, 4
            // with an interval of 1 and an offset of 2 formats as 2. The label event may then
            // replace the text, and an empty result draws nothing.
            string text = paint.GetAxisLabelFromEvent(this, axisScale.FormatValue(hitContext * labelInterval / axisOffset, GetActiveValueFormat()));
            if (string.IsNullOrEmpty(text))
                return;
            // rcLabel is the aligned label box relative to its anchor, so offsetting by the pixel
            // and the axis position moves it to the highlighted value.
            Rectangle rect = info.rcLabel;
            if (info.bHorz)
                rect.Offset(pixel, y + info.yGap);
            else
                rect.Offset(x - info.xGap, pixel);
            // The box is filled with the background color first, hiding the regular label beneath
            // before the highlighted text is drawn.
            Brush brush = new SolidBrush(((IAmbientDisplay)Ambient).GetElementColor(ElementColor.Background));
            paint.m_gx.FillRectangle(brush, rect);
            brush.Dispose();
            sa.udt.DrawString(paint.m_gx, sa.font, text, ref rect);
        }
    }
}
