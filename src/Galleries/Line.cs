/*
 * Draws a series as connected segments, or as steps when the point's gallery is Step, and paints
 * each point's marker and label one point behind its segments. Paint runs once per point in order
 * and keeps the last visible point's pixel position in fields. Each call joins that stored point
 * to the new one, then stores the new point unless it is hidden. The first point of a series
 * clears the stored state, so no segment leads into it. PaintFace and PaintPointMarker are static
 * and are also used by Pareto.
 */
using System.Drawing;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Galleries {
    /// <summary>
    /// The <see cref="Line"/> gallery type.
    /// </summary>
    public sealed class Line : IGalleryType {

        /// <summary>
        /// Pixel position of the last point that was not hidden; this is where the next segment
        /// starts.
        /// </summary>
        int m_xPix, m_yPix;
        string m_strDesign;
        /// <summary>
        /// False until a visible point has been stored for the current series; cleared again at
        /// each series' first point.
        /// </summary>
        bool m_bHasPrevious;

        void IGalleryType.Reset()
        {
        }

        int IGalleryType.GetNumSeries(int nGallery) 
        {
            return 1;
        }

        GalleryProp IGalleryType.GetProperties(int nGallery)
        {
            // Gallery 8 adds ClipStraight; gallery 1 and every other value get the same set
            // without it.
            switch (nGallery)
            {
                case 8:
                    return GalleryProp.NeedPen | 
                        GalleryProp.Connected | 
                        GalleryProp.Horz |
                        GalleryProp.Marker | 
                        GalleryProp.XY | 
                        GalleryProp.Centered | 
                        GalleryProp.Axis |
                        GalleryProp.ClipStraight;
                case 1:
                    return GalleryProp.NeedPen | 
                        GalleryProp.Connected | 
                        GalleryProp.Horz | 
                        GalleryProp.Marker | 
                        GalleryProp.XY | 
                        GalleryProp.Centered | 
                        GalleryProp.Axis;
            }
            return GalleryProp.NeedPen | 
                GalleryProp.Connected | 
                GalleryProp.Horz | 
                GalleryProp.Marker | 
                GalleryProp.XY | 
                GalleryProp.Centered | 
                GalleryProp.Axis;
        }

        object IGalleryType.GetAttr(int nGallery, GalleryAttribute nAttr, object objParam, PaintMarkBase pms)
        {
            // Highlight returns the point attributes as Lines attributes, DesignString stores the
            // text that ToString returns, and every other attribute returns null.
            switch(nAttr)
            {
                case GalleryAttribute.Highlight:
                    return Chart.GetPointAttributes(Gallery.Lines, objParam);
                case GalleryAttribute.DesignString:
                    // A parameter that is not a string stores null, so ToString falls back to
                    // "Line".
                    m_strDesign = objParam as string;
                    break;
                case GalleryAttribute.NumSeriesPaint:
                    break;
            }

            return null;
        }

        void IGalleryType.Paint(int nGallery, PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint) 
        {
            int xPixNew = pms.m_p3DMarker.x;
            int yPixNew = pms.m_p3DMarker.y;

            // A new series starts here, so the position left over from the previous series must
            // not be joined to this point.
            if (pms.m_currentPoint == pms.m_firstPoint)
                m_bHasPrevious = false;

            if (pms.m_bPaint)
            {
                // A clipped point skips the segment only for the Lines gallery; for other
                // galleries such as Step, Paint checks clipping separately for each part of the
                // step.
                if (pms.m_clippedFlags == 0 || pms.m_attributesThis.gallery != Gallery.Lines)
                {
                    // draw line
                    Paint(pms, xPixNew, yPixNew, m_xPix, m_yPix);
                }
            }

            // The previous point's marker is drawn after the segment that ends at the current
            // point, so both segments touching a point are painted before its marker covers them;
            // in 3D no markers are drawn.
            PaintPointMarker(pms, m_xPix, m_yPix, xPixNew, yPixNew, !pms.IsFlag(AttributesFlags.Show3D));

            // A hidden point is not stored, so the next visible point is joined to the last
            // visible one and the segment spans the gap.
            if (!pms.m_hidden)
            {
                m_xPix = xPixNew;
                m_yPix = yPixNew;
                m_bHasPrevious = true;
            }

            // Tells the caller to advance one point within the same series.
            pnChangeSeries = 0;
            pnChangePoint = 1;
        }

        /// <summary>
        /// The current point is (x, y) and the previous point is (previousX, previousY). With no previous
        /// point there is no segment to draw.
        /// </summary>
        void Paint(PaintMarkBase paintMark, int x, int y, int previousX, int previousY)
        {
            // Nothing is drawn for the first visible point of a series; it only becomes the start
            // of the next segment.
            if (!m_bHasPrevious)
                return;

            if (paintMark.m_attributesThis.gallery != Gallery.Step)
            {
                // draw the shaded line
                PaintFace(paintMark, x, y, previousX, previousY);
                return;
            }

            // Moving right, the step runs horizontally at previousY and then vertically at x. From
            // (10, 50) to (30, 20) this draws (10,50)-(30,50) and then (30,50)-(30,20). Moving
            // left, the vertical part at previousX comes first. Each part is skipped when it has
            // zero length or when the point it touches is clipped on the matching side.
            if (x < previousX)
            {
                // vertical part of the step
                if (previousY != y && (paintMark.m_clippedFlagsLast & Outside.Right) == 0)
                    PaintFace(paintMark, previousX, y, previousX, previousY);

                // horizontal part of the step
                if (previousX != x && (paintMark.m_clippedFlags & Outside.Vertical) == 0)
                    PaintFace(paintMark, x, y, previousX, y);
            }
            else
            {
                // horizontal part of the step
                if (previousX != x && (paintMark.m_clippedFlagsLast & Outside.Vertical) == 0)
                    PaintFace(paintMark, x, previousY, previousX, previousY);

                // vertical part of the step
                if (previousY != y && (paintMark.m_clippedFlags & Outside.Left) == 0)
                    PaintFace(paintMark, x, y, x, previousY);
            }
        }

        /// <summary>
        /// Draw a line.
        /// </summary>
        /// <param name="paintMark">The current paint mark context.</param>
        /// <param name="x0">The start x coordinate.</param>
        /// <param name="y0">The start y coordinate.</param>
        /// <param name="x1">The end x coordinate.</param>
        /// <param name="y1">The end y coordinate.</param>
        internal static void PaintFace(PaintMarkBase paintMark, int x0, int y0, int x1, int y1)
        {
            // In 2D a segment whose two ends are the same pixel draws nothing.
            if (!paintMark.IsFlag(AttributesFlags.Show3D))
            {
                // paint the border of the line
                if (x0 != x1 || y0 != y1)
                    paintMark.m_gx.DrawLine(paintMark.m_penBorder, x1, y1, x0, y0);
            }
            else
            {
                // After the swap x0 is never smaller than x1, so the corners of the quad run in
                // the same left-to-right order whichever way the segment points.
                if (x1 > x0)
                {
                    int xTmp;
                    int yTmp;

                    xTmp = x1;
                    x1 = x0;
                    x0 = xTmp;

                    yTmp = y1;
                    y1 = y0;
                    y0 = yTmp;
                }

                // paint a plane shade on the side of the line for 3D drawing
                Point3D[] p3DPoly = new Point3D[4];
                // Corners 0 and 3 sit at the marker depth and corners 1 and 2 at that depth plus
                // m_zWidth. Corners 2 and 3 take (x0, y0) and corners 0 and 1 take (x1, y1),
                // giving a strip that runs from the line back through the series depth.
                p3DPoly[3].z = p3DPoly[0].z = paintMark.m_p3DMarker.z;
                p3DPoly[2].z = p3DPoly[1].z = paintMark.m_p3DMarker.z + paintMark.m_zWidth;
                p3DPoly[3].x = p3DPoly[2].x = x0;
                p3DPoly[3].y = p3DPoly[2].y = y0;
                p3DPoly[1].x = p3DPoly[0].x = x1;
                p3DPoly[1].y = p3DPoly[0].y = y1;

                // The quad gets an outline only when borders are on; otherwise a null pen is
                // passed.
                Pen penToUse = paintMark.m_bBorders ? paintMark.m_penMarker : null;
                paintMark.m_engine3D.Plane(paintMark.m_gx, p3DPoly, 4, paintMark.m_brushFill, penToUse);
            }
        }

        /// <summary>
        /// Draws the point markers and labels.
        /// </summary>
        internal static void PaintPointMarker(PaintMarkBase paintMark, int previousX, int previousY, int x, int y, bool drawMarker)
        {
            // During a detection pass no markers or labels are drawn.
            if (paintMark.m_bDetecting)
                return;

            if (paintMark.m_currentPoint != paintMark.m_firstPoint)
            {
                // When a highlight flag is set and SelectPoint returns true for the previous
                // point, the GDI objects are recreated before that point's marker is drawn.
                if (((paintMark.m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0) &&
                    paintMark.SelectPoint(paintMark.m_currentSeries, paintMark.m_previousPoint, false))
                {
                    paintMark.CreateGDIObjects(false);
                }

                // The Last flags describe the previous point, whose marker and label are drawn
                // here.
                if (!paintMark.m_hiddenLast && paintMark.m_clippedFlagsLast == 0)
                {
                    if (drawMarker && paintMark.m_nOriginalMarkerShape != MarkerShape.None)
                        paintMark.DrawMarker(previousX, previousY, paintMark.m_p3DMarker.z);

                    // The label position is the previous point's pixel coordinates projected at
                    // the current marker depth.
                    Point3D prevPos = new Point3D();
                    prevPos.x = previousX;
                    prevPos.y = previousY;
                    prevPos.z = paintMark.m_p3DMarker.z;
                    Point m_point = paintMark.m_engine3D.Project(ref prevPos);
                    paintMark.PaintCurrentPointLabel(m_point, true);
                }
            }

            // The last point has no later call to draw it, so its own marker and label are drawn
            // here. Its marker shape is reset to the original before its attributes are selected.
            if (paintMark.m_currentPoint == paintMark.m_lastPoint)
            {
                paintMark.m_attributesThis.markerShape = paintMark.m_nOriginalMarkerShape;
                if (paintMark.SelectPoint(paintMark.m_currentSeries, paintMark.m_currentPoint, false))
                    paintMark.CreateGDIObjects(true);

                if (!paintMark.m_hidden && paintMark.m_clippedFlags == 0)
                {
                    if (drawMarker && paintMark.m_attributesThis.markerShape != MarkerShape.None)
                        paintMark.DrawMarker(x, y, paintMark.m_p3DMarker.z);

                    Point m_point = paintMark.m_engine3D.Project(ref paintMark.m_p3DMarker);
                    paintMark.PaintCurrentPointLabel(m_point, false);
                }
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            if (m_strDesign != null)
                return m_strDesign;
            return "Line";
        }
    }
}
