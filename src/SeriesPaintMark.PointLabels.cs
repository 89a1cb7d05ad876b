/*
 * Paints the value label of the current point in a chart series, and provides the marker-position
 * and segment-clipping geometry used elsewhere in this class. PaintCurrentPointLabel filters out
 * invisible, clipped or hidden points and picks a cached text style. It moves the anchor off the
 * marker, formats the text, lets the chart's GetPointLabel event change or suppress it, and hands
 * the result to PaintPointLabel. PaintPointLabel either delegates to m_labelOrganizer or draws the
 * background and text itself. ClipSegmentToRect works with the two edge-point helpers to clip a
 * line into at most three points. m_currentPoint is shared state that is shifted while a label is
 * painted and put back before returning.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    internal sealed partial class SeriesPaintMark : PaintMarkBase
    {
        public override void PaintCurrentPointLabel(Point ptTo, bool fUseIniValues)
        {
            if (!m_attributesThis.pointLabels.visible) return;
            // With fUseIniValues the clip flags of the previous point are checked; otherwise those
            // of the current point are. Any clipping suppresses the label.
            if (fUseIniValues && m_clippedFlagsLast != 0) return;
            if (!fUseIniValues && m_clippedFlags != 0) return;
            if (m_bDetecting) return;
            // m_currentPoint is changed temporarily, so it is restored at the end and before the
            // early return for a hidden value.
            int iIndexSaved = m_currentPoint;
            // With fUseIniValues the label belongs to the point one step back. For example,
            // m_currentPoint 5 with m_pointSign 1 reads the Y value at index 4.
            if (fUseIniValues)
                m_currentPoint -= m_pointSign;
            double dValue = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
            if (DataValues.IsHiddenValue(dValue))
            {
                m_currentPoint = iIndexSaved;
                return;
            }
            Point p = m_labelOffset;
            // DrawText gets the angle in tenths of a degree: 45 becomes 450. The marker offset
            // below divides by 10.0 to get degrees back.
            int iAngle = m_attributesThis.pointLabels.angle * 10;
            DrawTextStyles dts = DrawTextStyles.NoClipping;
            if (m_attributesThis.pointLabels.richText) dts |= DrawTextStyles.RichText;
            DrawText udtLabels;
            // Values below m_iniValue use a mirrored style. Each of the two DrawText objects is
            // built once, on first need, from the settings at that moment, and reused for later
            // points.
            if (m_dValue < m_iniValue)
            {
                if (m_udtLabelsInvert == null)
                {
                    StringAlignment alignment = m_labelsAlignment;
                    StringAlignment lineAlignment = m_labelsLineAlignment;
                    // If the chart is horizontal with unrotated text, or vertical with rotated
                    // text, the horizontal alignment is flipped. Otherwise the line alignment is
                    // flipped, so the label moves to the other side of the point.
                    if (m_scaleInfo.m_bHorizontal == (iAngle == 0))
                        alignment = InvertAlignment(alignment);
                    else
                        lineAlignment = InvertAlignment(lineAlignment);
                    m_udtLabelsInvert = new DrawText(m_attributesThis.pointLabels.textColor, alignment, lineAlignment, dts, iAngle);
                }
                udtLabels = m_udtLabelsInvert;
                // The X part of the base offset is mirrored too. The user offset added later is
                // not.
                p.X = -p.X;
            }
            else
            {
                if (m_udtLabels == null)
                    m_udtLabels = new DrawText(m_attributesThis.pointLabels.textColor, m_labelsAlignment, m_labelsLineAlignment, dts, iAngle);
                udtLabels = m_udtLabels;
            }

            // The label is moved off the marker only when this class draws the label itself (m_labelOrganizer is
            // null). m_labelOrganizer.Paint gets the marker size as a z offset instead.
            if (m_labelOrganizer == null && (m_dwTypeProp & GalleryProp.Marker)!=0 && (m_attributesThis.markerShape != MarkerShape.None))
            {
                int iOffsetX;
                int iOffsetY;
                // The label is moved by markerSize+1 pixels. At angle 0 and markerSize 4 this
                // gives iOffsetY -5. At 90 degrees the cosine term truncates to 0 and iOffsetX is
                // -5.
                if (iAngle == 0)
                {
                    iOffsetX = 0;
                    iOffsetY = -(m_attributesThis.markerSize+1);
                }
                else
                {
                    double dAngle = GeometryMath.ToRadians(iAngle/10.0);
                    iOffsetY = (int)(-Math.Cos(dAngle)*(m_attributesThis.markerSize+1));
                    iOffsetX = (int)(-Math.Sin(dAngle)*(m_attributesThis.markerSize+1));
                }
                // Near and Far move the label in opposite directions along the offset. Center
                // leaves it where it is.
                if (m_labelsLineAlignment == StringAlignment.Near)
                {
                    p.Y -= iOffsetY;
                    p.X -= iOffsetX;
                }
                else if (m_labelsLineAlignment == StringAlignment.Far)
                {
                    p.Y += iOffsetY;
                    p.X += iOffsetX;
                }
            }

            string s;
            if (m_attributesThis.pointLabels.format == null)
            {
                // Without a format string, the value is divided by the axis ScaleUnit before
                // formatting. For example, 2500 with ScaleUnit 1000 is formatted as 2.5.
                s = m_axisY.GetActiveValueFormat().FormatNumber(dValue/m_axisY.ScaleUnit);
            }
            else
            {
                s = m_chart.GetInfoString(m_attributesThis.pointLabels.format, HitType.PointLabel,
                                   m_currentSeries, m_currentPoint, GetInfoStringFlag.None);
            }
            // The event can replace the text or return null. Null skips the painting below, but
            // m_currentPoint is still restored.
            s = GetPointLabelFromEvent(m_axisY,s,m_currentSeries, m_currentPoint);
            p.Offset(this.m_labelOffsetUser.X,this.m_labelOffsetUser.Y);
            // Non-connected galleries that use initial values and fully centered labels anchor the
            // label halfway between the point and the zero line on the value axis. The marker's z
            // and its other coordinate are kept.
            if (!m_bConnected && (m_dwTypeProp & GalleryProp.UseIniValues)!=0
                && m_attributesThis.pointLabels.alignment == StringAlignment.Center
                && m_attributesThis.pointLabels.lineAlignment == StringAlignment.Center)
            {
                Point3D pt = new Point3D();
                pt.z = m_p3DMarker.z;
                Point ptZero;
                if (m_scaleInfo.m_bHorizontal)
                {
                    pt.y = m_p3DMarker.y;
                    pt.x = m_xyZero;
                    ptZero = m_engine3D.Project(ref pt);
                    ptZero.X = (ptTo.X+ptZero.X)/2;
                }
                else
                {
                    pt.x = m_p3DMarker.x;
                    pt.y = m_xyZero;
                    ptZero = m_engine3D.Project(ref pt);
                    // For example, a point at Y 100 and a projected zero at Y 300 give an anchor
                    // at Y 200.
                    ptZero.Y = (ptTo.Y+ptZero.Y)/2;
                }
                ptTo = ptZero;
            }
            // The combined marker and user offset is applied after the anchor has been chosen.
            ptTo.Y += p.Y;
            ptTo.X += p.X;
            if (s != null)
                PaintPointLabel(udtLabels,s,ptTo);

            m_currentPoint = iIndexSaved;
        }
        /// <summary>
        /// When m_labelOrganizer is set, it does all the drawing and the fill and border brushes m_labelBackBrush and m_labelBorderPen are
        /// passed on to it. Otherwise a background polygon or rectangle is drawn first and the text
        /// on top.
        /// </summary>
        public override void PaintPointLabel(DrawText dtl,string s,Point pt)
        {
            if (m_labelOrganizer != null)
            {
                int iZOffset;
                // This z offset is the same markerSize+1 that PaintCurrentPointLabel uses when it
                // moves labels itself.
                if ((m_dwTypeProp & GalleryProp.Marker)!=0 && m_attributesThis.markerShape != MarkerShape.None)
                {
                    iZOffset = m_attributesThis.markerSize + 1;
                }
                else iZOffset = 0;
                m_labelOrganizer.Paint(dtl, s, pt, iZOffset, m_labelFont, m_labelBackBrush, m_labelBorderPen);
                return;
            }

            // The graphics object's current object is cleared while the label is drawn, then
            // restored after the text.
            object arOldFont = m_gx.CurrentObject;
            m_gx.CurrentObject = null;
            if (m_labelBackBrush!=null || m_labelBorderPen!=null)
            {
                Rectangle rcBounds;
                // A non-null polygon is used as the background outline. Otherwise the rectangle in
                // rcBounds is used.
                Point[] ptBounds = dtl.GetTextBounds(m_gx, m_labelFont, s, pt, out rcBounds);
                if (ptBounds != null)
                {
                    // The fill is drawn before the border, so the border stays visible on top of
                    // it.
                    if (m_labelBackBrush!=null) m_gx.FillPolygon(m_labelBackBrush, ptBounds);
                    if (m_labelBorderPen!=null) m_gx.DrawPolygon(m_labelBorderPen, ptBounds);
                }
                else
                {
                    if (m_labelBackBrush!=null) m_gx.FillRectangle(m_labelBackBrush, rcBounds);
                    if (m_labelBorderPen!=null) m_gx.DrawRectangle(m_labelBorderPen, rcBounds);
                }
            }
            // The text is drawn last so it sits over the background.
            dtl.DrawString(m_gx,m_labelFont,s,pt);
            m_gx.CurrentObject = arOldFont;
        }
        public override string GetPointLabelFromEvent(Axis axis, string strNew, int iSeries, int iPoint)
        {
            // Only axes with the Notify style raise the event. For other axes the text is returned
            // unchanged.
            if((axis.Style & AxisStyles.Notify)!=0)
            {
                PointLabelEventArgs pointLabelEventArgs = new PointLabelEventArgs(
                    strNew, iSeries, iPoint, axis);
                m_chart.OnGetPointLabel(pointLabelEventArgs);
                // A handled event returns null, which tells PaintCurrentPointLabel not to draw a
                // label.
                if (pointLabelEventArgs.Handled) return null;
                if (pointLabelEventArgs.TextChanged)
                {
                    strNew = pointLabelEventArgs.Text;
                }
            }
            return strNew;
        }
        public override string GetAxisLabelFromEvent(Axis axis, string strNew)
        {
            // Unlike point labels, axis labels have no Handled path. Only a changed text replaces
            // the original.
            if((axis.Style & AxisStyles.Notify)!=0)
            {
                AxisLabelEventArgs axisLabelEventArgs = new AxisLabelEventArgs(axis, strNew);
                m_chart.OnGetAxisLabel(axisLabelEventArgs);
                if (axisLabelEventArgs.TextChanged)
                {
                    return axisLabelEventArgs.Text;
                }
            }
            return strNew;
        }
        public override int GetMarkerPos(int iSeries, int iPoint, out double dResults)
        {
            Axis axis = m_axisX;
            // With UseXData, the stored X value is the position. Otherwise the position comes from
            // the point index.
            if ((m_flags&PaintMarkFlags.UseXData)!=0)
            {
                dResults = m_scaleInfo.m_data.X[iSeries,iPoint];
            }
            else if ((axis.Style&AxisStyles.Inverted)==0)
            {
                // For example, ValidatedMin 1 and iPoint 2 give 3, or 3.5 for centered galleries.
                dResults = iPoint + axis.ValidatedMin;
                if((m_dwTypeProp&GalleryProp.Centered)!=0)
                    dResults += 0.5D;
            }
            else
            {
                // On an inverted axis the index is counted from ValidatedMax plus one, and
                // centering subtracts the half step instead of adding it.
                dResults = axis.ValidatedMax + iPoint + 1;
                if((m_dwTypeProp&GalleryProp.Centered)!=0)
                    dResults -= 0.5D;
            }
            return axis.ValueToPixel(dResults);
        }
        private static void AddHorizontalEdgePoint(ref RECT rcLine, ref RECT rcBounds, ref Point[] points, ref int count, int x)
        {
            // At most two edge crossings are collected. The check for a vertical line also avoids
            // dividing by zero.
            if (count >= 2) return;
            if (rcLine.right == rcLine.left) return;
            // y is interpolated linearly along the line at column x, and the point is kept only if
            // it lies inside rcBounds.
            int y = rcLine.top + AdornmentPainter.MulDiv(rcLine.bottom - rcLine.top, x - rcLine.left, rcLine.right - rcLine.left);
            if (y < rcBounds.top || y > rcBounds.bottom) return;
            points[count++] = new Point(x, y);
        }
        private static void AddVerticalEdgePoint(ref RECT rcLine, ref RECT rcBounds, ref Point[] points, ref int count, int y)
        {
            if (count >= 2) return;
            // A horizontal line has no single crossing with a horizontal edge, and the check also
            // avoids dividing by zero.
            if (rcLine.top == rcLine.bottom) return;
            int x = rcLine.left + AdornmentPainter.MulDiv(rcLine.right - rcLine.left, y - rcLine.top, rcLine.bottom - rcLine.top);
            if (x < rcBounds.left || x > rcBounds.right) return;
            points[count++] = new Point(x, y);
        }
        private static void ClipSegmentToRect(ref RECT rcClip, ref RECT rcLine, int signX, int signY, bool bClipVertical, bool bClipHorizontal, Outside outsideStart, Outside outsideEnd, ref Point[] points, ref int count)
        {
            // Multiplying by signX and signY mirrors both rectangles, so one set of comparisons
            // serves every line direction. Both ref rectangles are left in mirrored form for the
            // caller.
            rcClip.left *= signX;
            rcClip.top *= signY;
            rcClip.right *= signX;
            rcClip.bottom *= signY;
            rcLine.left *= signX;
            rcLine.top *= signY;
            rcLine.right *= signX;
            rcLine.bottom *= signY;
            if (bClipVertical)
            {
                Outside outside = outsideStart | outsideEnd;
                // If both ends lie outside on the same horizontal side, the method returns without
                // adding any points, not even the end point.
                if ((outside & Outside.Horizontal) != 0 && (outsideStart & Outside.Horizontal) == (outsideEnd & Outside.Horizontal))
                    return;
                if (outsideStart == outsideEnd && (outside & Outside.Vertical) == 0)
                    return;
                int top = Math.Min(rcLine.top, rcLine.bottom);
                int bottom = Math.Max(rcLine.top, rcLine.bottom);
                RECT rcBounds = new RECT();
                // rcBounds is the overlap of the clip rectangle and the line's bounding box.
                // Adding 1 to right and bottom keeps crossings that fall exactly on an edge.
                rcBounds.left = Math.Max(rcClip.left, Math.Min(rcLine.left, rcLine.right));
                rcBounds.top = Math.Max(rcClip.top, top);
                rcBounds.right = Math.Min(rcClip.right, Math.Max(rcLine.left, rcLine.right)) + 1;
                rcBounds.bottom = Math.Min(rcClip.bottom, bottom) + 1;
                if (!rcBounds.IsEmpty())
                {
                    if ((outside & Outside.Up) != 0)
                        AddVerticalEdgePoint(ref rcLine, ref rcBounds, ref points, ref count, rcClip.top);
                    if ((outside & Outside.Down) != 0)
                        AddVerticalEdgePoint(ref rcLine, ref rcBounds, ref points, ref count, rcClip.bottom);
                }
                if (bClipHorizontal)
                {
                    // When an end was outside vertically, the vertical range is widened to the
                    // line's full span for the left and right edge tests.
                    if ((outside & Outside.Vertical) != 0)
                    {
                        rcBounds.top = top;
                        rcBounds.bottom = bottom + 1;
                    }
                    if ((outside & Outside.Left) != 0)
                        AddHorizontalEdgePoint(ref rcLine, ref rcBounds, ref points, ref count, rcClip.left);
                    if ((outside & Outside.Right) != 0)
                        AddHorizontalEdgePoint(ref rcLine, ref rcBounds, ref points, ref count, rcClip.right);
                }
            }
            // The crossing nearer the line's start is placed first.
            if (count == 2 && Math.Abs(points[0].X - rcLine.left) > Math.Abs(points[1].X - rcLine.left))
                AdornmentPainter.Swap(ref points[0], ref points[1]);
            // The line's end point is always appended here, so points needs room for up to three
            // entries.
            points[count].X = rcLine.right;
            points[count].Y = rcLine.bottom;
            count++;
            // Each point is clamped into the mirrored clip rectangle and then mirrored back to
            // real coordinates.
            for (int i = 0; i < count; i++)
            {
                if (points[i].X < rcClip.left)
                    points[i].X = rcClip.left;
                else if (points[i].X > rcClip.right)
                    points[i].X = rcClip.right;
                if (points[i].Y < rcClip.top)
                    points[i].Y = rcClip.top;
                else if (points[i].Y > rcClip.bottom)
                    points[i].Y = rcClip.bottom;
                points[i].X *= signX;
                points[i].Y *= signY;
            }
        }
        public override void GetPointPos()
        {
            // Horizontal charts swap the axes, putting the value on x and the index on y.
            if(m_scaleInfo.m_bHorizontal)
            {
                m_p3DMarker.x=m_xyValue;
                m_p3DMarker.y=m_xyIndex;
                return;
            }
            m_p3DMarker.x=m_xyIndex;
            m_p3DMarker.y=m_xyValue;
        }
    }
}
