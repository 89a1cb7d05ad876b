using System.Drawing;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Galleries {
    /// <summary>
    /// The <see cref="Line"/> gallery type.
    /// </summary>
    public sealed class Line : IGalleryType {

        int m_xPix, m_yPix;
        string m_strDesign;
        bool m_bHasPrevious;

        void IGalleryType.Reset()
        {
        }

        int IGalleryType.GetNumSeries(int A_0) 
        {
            return 1;
        }

        GalleryProp IGalleryType.GetProperties(int A_0)
        {
            switch (A_0)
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

        object IGalleryType.GetAttr(int A_0, GalleryAttribute A_1, object A_2, PaintMarkBase A_3)
        {
            switch(A_1)
            {
                case GalleryAttribute.Highlight:
                    return Chart.GetPointAttributes(Gallery.Lines, A_2);
                case GalleryAttribute.DesignString:
                    m_strDesign = A_2 as string;
                    break;
                case GalleryAttribute.NumSeriesPaint:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Segments are drawn one call late: each call joins the previous stored pixel to this
        /// point, then stores this point for the next call. Hidden points are never stored, so the
        /// line bridges straight over them to the next visible point.
        /// </summary>
        void IGalleryType.Paint(int A_0, PaintMarkBase A_1, out int A_2, out int A_3) 
        {
            int xPixNew = A_1.m_p3DMarker.x;
            int yPixNew = A_1.m_p3DMarker.y;

            // The first point of a series starts fresh, so no segment is drawn back to the last
            // point of an earlier series.
            if (A_1.m_currentPoint == A_1.m_firstPoint)
                m_bHasPrevious = false;

            if (A_1.m_bPaint)
            {
                // Clipped points still draw their segment when the gallery is not plain Lines, for
                // example Step.
                if (A_1.m_clippedFlags == 0 || A_1.m_attributesThis.gallery != Gallery.Lines)
                {
                    // draw line
                    Paint(A_1, xPixNew, yPixNew, m_xPix, m_yPix);
                }
            }

            // Markers lag one point behind the line, so each marker is painted after the segment
            // that ends on it and stays on top.
            PaintPointMarker(A_1, m_xPix, m_yPix, xPixNew, yPixNew, !A_1.IsFlag(AttributesFlags.Show3D));

            if (!A_1.m_hidden)
            {
                m_xPix = xPixNew;
                m_yPix = yPixNew;
                m_bHasPrevious = true;
            }

            // Each call consumes exactly one point and paints one series.
            A_2 = 0;
            A_3 = 1;
        }

        /// <summary>
        /// The current point is (A_3, A_4) and the previous point is (A_5, A_6). With no previous
        /// point there is no segment to draw.
        /// </summary>
        void Paint(PaintMarkBase A_1, int A_3, int A_4, int A_5, int A_6)
        {
            if (!m_bHasPrevious)
                return;

            if (A_1.m_attributesThis.gallery != Gallery.Step)
            {
                // draw the shaded line
                PaintFace(A_1, A_3, A_4, A_5, A_6);
                return;
            }

            // A step is drawn as one horizontal and one vertical face. The corner sits at the
            // previous x when moving right and at the current x otherwise. Each face is skipped
            // when it has zero length or when the point it touches is clipped on that side.
            if (A_3 < A_5)
            {
                // vertical part of the step
                if (A_6 != A_4 && (A_1.m_clippedFlagsLast & Outside.Right) == 0)
                    PaintFace(A_1, A_5, A_4, A_5, A_6);

                // horizontal part of the step
                if (A_5 != A_3 && (A_1.m_clippedFlags & Outside.Vertical) == 0)
                    PaintFace(A_1, A_3, A_4, A_5, A_4);
            }
            else
            {
                // horizontal part of the step
                if (A_5 != A_3 && (A_1.m_clippedFlagsLast & Outside.Vertical) == 0)
                    PaintFace(A_1, A_3, A_6, A_5, A_6);

                // vertical part of the step
                if (A_6 != A_4 && (A_1.m_clippedFlags & Outside.Left) == 0)
                    PaintFace(A_1, A_3, A_4, A_3, A_6);
            }
        }

        /// <summary>
        /// Draw a line.
        /// </summary>
        /// <param name="A_1">The current paint mark context.</param>
        /// <param name="x0">The start x coordinate.</param>
        /// <param name="y0">The start y coordinate.</param>
        /// <param name="x1">The end x coordinate.</param>
        /// <param name="y1">The end y coordinate.</param>
        internal static void PaintFace(PaintMarkBase A_1, int x0, int y0, int x1, int y1)
        {
            // A segment of zero length is not drawn in 2D.
            if (!A_1.IsFlag(AttributesFlags.Show3D))
            {
                // paint the border of the line
                if (x0 != x1 || y0 != y1)
                    A_1.m_gx.DrawLine(A_1.m_penBorder, x1, y1, x0, y0);
            }
            else
            {
                // The endpoints are swapped so x0 is always the larger x. The 3D plane then gets
                // the same vertex winding whatever the direction of the line.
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
                // The front edge lies at the marker depth and the back edge at depth plus
                // m_zWidth, which makes a strip m_zWidth deep.
                p3DPoly[3].z = p3DPoly[0].z = A_1.m_p3DMarker.z;
                p3DPoly[2].z = p3DPoly[1].z = A_1.m_p3DMarker.z + A_1.m_zWidth;
                p3DPoly[3].x = p3DPoly[2].x = x0;
                p3DPoly[3].y = p3DPoly[2].y = y0;
                p3DPoly[1].x = p3DPoly[0].x = x1;
                p3DPoly[1].y = p3DPoly[0].y = y1;

                // A null pen means the plane gets no outline.
                Pen penToUse = A_1.m_bBorders ? A_1.m_penMarker : null;
                A_1.m_engine3D.Plane(A_1.m_gx, p3DPoly, 4, A_1.m_brushFill, penToUse);
            }
        }

        /// <summary>
        /// Draws the point markers and labels.
        /// </summary>
        internal static void PaintPointMarker(PaintMarkBase A_1, int A_3, int A_4, int A_5, int A_6, bool A_7)
        {
            // During hit detection nothing is drawn.
            if (A_1.m_bDetecting)
                return;

            // The marker and label for the previous point are drawn now that its outgoing segment
            // has been painted. The first point has no previous point to handle here.
            if (A_1.m_currentPoint != A_1.m_firstPoint)
            {
                if (((A_1.m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0) &&
                    A_1.SelectPoint(A_1.m_currentSeries, A_1.m_previousPoint, false))
                {
                    // GDI objects are rebuilt when the previous point needs highlight attributes.
                    A_1.CreateGDIObjects(false);
                }

                if (!A_1.m_hiddenLast && A_1.m_clippedFlagsLast == 0)
                {
                    if (A_7 && A_1.m_nOriginalMarkerShape != MarkerShape.None)
                        A_1.DrawMarker(A_3, A_4, A_1.m_p3DMarker.z);

                    Point3D prevPos = new Point3D();
                    prevPos.x = A_3;
                    prevPos.y = A_4;
                    prevPos.z = A_1.m_p3DMarker.z;
                    Point m_point = A_1.m_engine3D.Project(ref prevPos);
                    A_1.PaintCurrentPointLabel(m_point, true);
                }
            }

            // The last point has no following call, so its own marker and label are drawn here.
            // Its marker shape is restored first.
            if (A_1.m_currentPoint == A_1.m_lastPoint)
            {
                A_1.m_attributesThis.markerShape = A_1.m_nOriginalMarkerShape;
                if (A_1.SelectPoint(A_1.m_currentSeries, A_1.m_currentPoint, false))
                    A_1.CreateGDIObjects(true);

                if (!A_1.m_hidden && A_1.m_clippedFlags == 0)
                {
                    if (A_7 && A_1.m_attributesThis.markerShape != MarkerShape.None)
                        A_1.DrawMarker(A_5, A_6, A_1.m_p3DMarker.z);

                    Point m_point = A_1.m_engine3D.Project(ref A_1.m_p3DMarker);
                    A_1.PaintCurrentPointLabel(m_point, false);
                }
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // A design string set through GetAttr replaces the default name.
            if (m_strDesign != null)
                return m_strDesign;
            return "Line";
        }
    }
}
