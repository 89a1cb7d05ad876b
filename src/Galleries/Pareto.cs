using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Galleries {
    /// <summary>
    /// The <see cref="Pareto"/> gallery type.
    /// </summary>
    public sealed class Pareto : IGalleryType {

        int m_xyPrev;
        double m_accPercentage;

        void IGalleryType.Reset()
        {
        }

        int IGalleryType.GetNumSeries(int A_0) 
        {
            return 1;
        }

        GalleryProp IGalleryType.GetProperties(int A_0)
        {
            return GalleryProp.NeedPen | 
                GalleryProp.MustCluster | 
                GalleryProp.Marker | 
                GalleryProp.Axis | 
                GalleryProp.No3DView | 
                GalleryProp.Percentage | 
                GalleryProp.AcumScale | 
                GalleryProp.AcumSeries |
                GalleryProp.NoCrossTab;
        }

        object IGalleryType.GetAttr(int A_0, GalleryAttribute A_1, object A_2, PaintMarkBase A_3)
        {
            return null;
        }

        /// <summary>
        /// Each bar is drawn first. From the second point on, the line segment for the running
        /// percentage joins the previous bar's right edge to this one's.
        /// </summary>
        void IGalleryType.Paint(int A_0, PaintMarkBase A_1, out int A_2, out int A_3) 
        {
            int yBar = A_1.m_xyValue;
            // The bar is centred in its slot. For example, with m_xyDist 40 and m_xyWidth 30, it
            // starts 5 pixels in.
            int xPix = A_1.m_xyIndex + (A_1.m_xyDist - A_1.m_xyWidth) / 2;

            // The running sum restarts with each series.
            if (A_1.m_currentPoint == A_1.m_firstPoint)
                m_accPercentage = 0;

            if (A_1.m_bPaint)
            {
                // draw the bar
                Bar.DrawBar(A_1, xPix, yBar, A_1.m_xyWidth, A_1.m_minYPix, A_1.m_p3DMarker.z, A_1.m_zWidth, Face.All);

                // In 2D the line vertex sits on the bar's right edge. In 3D it stays at the bar's
                // left edge.
                if (!A_1.IsFlag(AttributesFlags.Show3D))
                    xPix += A_1.m_xyWidth;

                // A zero total would divide by zero, so in that case no percentage line is drawn.
                if (!A_1.m_bDetecting && A_1.m_currentPoint != A_1.m_firstPoint && A_1.m_dTotalSeries > 0)
                {
                    // draw the accumulated percentage line
                    int yPix = A_1.m_minYPix - (int)(m_accPercentage * (A_1.m_minYPix - A_1.m_maxYPix) / A_1.m_dTotalSeries);
                    // Running sums map linearly from m_minYPix to m_maxYPix at the series total.
                    // For example, with a total of 200, a sum of 100, and pixels 400 to 0, y is
                    // 200.
                    int yPixNew = A_1.m_minYPix - (int)((m_accPercentage + A_1.m_dMarkerValue) * (A_1.m_minYPix - A_1.m_maxYPix) / A_1.m_dTotalSeries);
                    Line.PaintFace(A_1, xPix, yPixNew, m_xyPrev, yPix);
                    Line.PaintPointMarker(A_1, m_xyPrev, yPix, xPix, yPixNew, !A_1.IsFlag(AttributesFlags.Show3D));
                }
            }
            else if (!A_1.IsFlag(AttributesFlags.Show3D))
                xPix += A_1.m_xyWidth;

            // The sum and previous x are updated even when not painting, so later points stay
            // correct.
            m_accPercentage += A_1.m_dMarkerValue;
            m_xyPrev = xPix;
            // The index moves by half a slot in the direction of the scale before GetPointPos
            // recomputes the point position.
            A_1.m_xyIndex += A_1.m_scaleInfo.m_xSign * A_1.m_xyDist / 2;

            A_1.GetPointPos();

            A_2 = 0;
            A_3 = 1;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "Pareto";
        }
    }
}
