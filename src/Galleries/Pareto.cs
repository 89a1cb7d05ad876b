/*
 * Draws each point as a bar and overlays a cumulative line whose height is the running sum of
 * values as a share of the series total. Paint runs once per point in order and keeps the running
 * sum and the previous line x in fields; the sum is reset at the first point. Line.PaintFace and
 * Line.PaintPointMarker draw each segment and its markers. After each point the shared x index on
 * pms is advanced by half the point distance and GetPointPos is called.
 */
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Galleries {
    /// <summary>
    /// The <see cref="Pareto"/> gallery type.
    /// </summary>
    public sealed class Pareto : IGalleryType {

        int m_xyPrev;
        /// <summary>
        /// Running sum of m_dMarkerValue over the points already handled in this series; it is a
        /// raw sum and is divided by m_dTotalSeries only when drawn.
        /// </summary>
        double m_accPercentage;

        void IGalleryType.Reset()
        {
        }

        int IGalleryType.GetNumSeries(int nGallery) 
        {
            return 1;
        }

        GalleryProp IGalleryType.GetProperties(int nGallery)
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

        object IGalleryType.GetAttr(int nGallery, GalleryAttribute nAttr, object objParam, PaintMarkBase pms)
        {
            return null;
        }

        void IGalleryType.Paint(int nGallery, PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint) 
        {
            int yBar = pms.m_xyValue;
            // Centers the bar in its slot: with a distance of 40 and a width of 20, the offset is
            // (40 - 20) / 2 = 10.
            int xPix = pms.m_xyIndex + (pms.m_xyDist - pms.m_xyWidth) / 2;

            if (pms.m_currentPoint == pms.m_firstPoint)
                m_accPercentage = 0;

            if (pms.m_bPaint)
            {
                // draw the bar
                Bar.DrawBar(pms, xPix, yBar, pms.m_xyWidth, pms.m_minYPix, pms.m_p3DMarker.z, pms.m_zWidth, Face.All);

                // In 2D the line point sits at the bar's right edge.
                if (!pms.IsFlag(AttributesFlags.Show3D))
                    xPix += pms.m_xyWidth;

                // The first point has no earlier line point, so no segment is drawn; the total
                // check avoids dividing by a zero total.
                if (!pms.m_bDetecting && pms.m_currentPoint != pms.m_firstPoint && pms.m_dTotalSeries > 0)
                {
                    // draw the accumulated percentage line
                    int yPix = pms.m_minYPix - (int)(m_accPercentage * (pms.m_minYPix - pms.m_maxYPix) / pms.m_dTotalSeries);
                    int yPixNew = pms.m_minYPix - (int)((m_accPercentage + pms.m_dMarkerValue) * (pms.m_minYPix - pms.m_maxYPix) / pms.m_dTotalSeries);
                    Line.PaintFace(pms, xPix, yPixNew, m_xyPrev, yPix);
                    Line.PaintPointMarker(pms, m_xyPrev, yPix, xPix, yPixNew, !pms.IsFlag(AttributesFlags.Show3D));
                }
            }
            else if (!pms.IsFlag(AttributesFlags.Show3D))
                xPix += pms.m_xyWidth;

            // The sum and the previous x are updated even when nothing is painted, so later points
            // still start from the right position.
            m_accPercentage += pms.m_dMarkerValue;
            m_xyPrev = xPix;
            pms.m_xyIndex += pms.m_scaleInfo.m_xSign * pms.m_xyDist / 2;

            pms.GetPointPos();

            pnChangeSeries = 0;
            pnChangePoint = 1;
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
