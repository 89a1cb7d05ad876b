/*
 * Finds the screen rectangle that the current point's marker band covers and tests whether a
 * coordinate lies inside it. The band is either a flat rectangle across the chart or control
 * bounds, or the 2D bounding box of a projected 3D box. A call with bCalcRect true stores the
 * marker position, x value, depth start and depth width in fields, and later calls with it false
 * reuse them, so the calculating call must come first. A 1x1 detection surface supports
 * pixel-based hit testing, and PaneEnumerator yields each pane's inner bounds.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using NetIEClientInternal = DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    //=============================================================
    internal sealed partial class SeriesPaintMark : NetIEClientInternal.PaintMarkBase
    {
        //		---------------------------------------------------------
        //		---------------------------------------------------------
        public bool HitTestMarker(int x, int y, bool bCalcRect, out Rectangle rcMarker, bool bControlRect)
        {
            NetIEClientInternal.RECT l_rect = new NetIEClientInternal.RECT();
            NetIEClientInternal.RECT l_bounds;
            NetIEClientInternal.Point3D[] l_points = null;
            Point l_point;
            int l_side, l_zIndex;
            int l_range;

            // Band width along the category axis starts as the shared spacing; without fixed
            // spacing the X axis supplies a width for the current point.
            l_range = m_scaleInfo.m_xyDist;
            if (!m_fixedSpacing)
                l_range = m_axisX.GetDistance(l_range, m_currentPoint);

            // In a connected gallery, the last visible point (scroll position plus marker count
            // minus one) has nothing after it, so its band is 1 pixel wide. Other bands are
            // range+1 wide, e.g. range 10 gives 11.
            if ((m_currentPoint == m_scaleInfo.m_nScrollPos + m_scaleInfo.m_nNumMark - 1) && ((m_dwTypeProp & NetIEClientInternal.GalleryProp.Connected) != 0))
                l_side = 1;
            else
                l_side = l_range + 1;

            if ((m_dwTypeProp & NetIEClientInternal.GalleryProp.Connected) != 0)
            {
                // A negative point sign outside detection, or a positive one during detection,
                // flips the band to extend the opposite way along the axis.
                if ((m_pointSign < 0 && !m_bDetecting) || (m_pointSign > 0 && m_bDetecting))
                    l_side = -l_side;
            }

            // The band spans the other axis across either the whole control area or only the chart
            // area.
            l_bounds = bControlRect ? m_scaleInfo.m_rcControl : m_scaleInfo.m_rcChart;

            // get actual marker pos.
            if (bCalcRect)
            {
                // Recalculation refreshes the marker position and x value, and resets depth to
                // start at 0 and span the full z range.
                m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);
                m_p3DMarker.z = 0;
                m_zWidth = m_scaleInfo.m_zMax;
            }

            l_zIndex = m_xyIndex;

            // center.
            if (((m_dwTypeProp & NetIEClientInternal.GalleryProp.Centered) != 0) && ((m_dwTypeProp & NetIEClientInternal.GalleryProp.Connected) == 0))
                l_zIndex -= (m_scaleInfo.m_xSign * l_range) / 2;

            // 3D marker.
            if (IsFlag(NetIEClientInternal.AttributesFlags.Show3D))
            {
                // Eight corners of a box. Points 0–3 are the two band edges at the front and back
                // depth on one bound, and points 4–7 repeat them on the opposite bound.
                l_points = new NetIEClientInternal.Point3D[8];

                // device limits.
                l_rect.left = 20000;
                l_rect.top = 20000;
                l_rect.right = 0;
                l_rect.bottom = 0;

                // In horizontal charts the category axis runs vertically, so y carries the index
                // and band width and x spans the bounds.
                if (m_scaleInfo.m_bHorizontal)
                {
                    l_points[0].x = l_bounds.left;
                    l_points[0].y = l_zIndex;
                    l_points[0].z = m_p3DMarker.z;

                    l_points[1].x = l_points[0].x;
                    l_points[1].y = l_points[0].y - l_side;
                    l_points[1].z = l_points[0].z;

                    l_points[2].x = l_points[0].x;
                    l_points[2].y = l_points[0].y;
                    l_points[2].z = l_points[0].z + m_zWidth;

                    l_points[3].x = l_points[1].x;
                    l_points[3].y = l_points[1].y;
                    l_points[3].z = l_points[2].z;

                    l_points[4].x = l_bounds.right;
                    l_points[4].y = l_points[0].y;
                    l_points[4].z = l_points[0].z;

                    l_points[5].x = l_bounds.right;
                    l_points[5].y = l_points[1].y;
                    l_points[5].z = l_points[1].z;

                    l_points[6].x = l_bounds.right;
                    l_points[6].y = l_points[2].y;
                    l_points[6].z = l_points[2].z;

                    l_points[7].x = l_bounds.right;
                    l_points[7].y = l_points[3].y;
                    l_points[7].z = l_points[3].z;
                }
                else
                {
                    l_points[0].x = l_zIndex;
                    l_points[0].y = l_bounds.top;
                    l_points[0].z = m_p3DMarker.z;

                    l_points[1].x = l_points[0].x + l_side;
                    l_points[1].y = l_points[0].y;
                    l_points[1].z = l_points[0].z;

                    l_points[2].x = l_points[0].x;
                    l_points[2].y = l_points[0].y;
                    l_points[2].z = l_points[0].z + m_zWidth;

                    l_points[3].x = l_points[1].x;
                    l_points[3].y = l_points[1].y;
                    l_points[3].z = l_points[2].z;

                    l_points[4].x = l_points[0].x;
                    l_points[4].y = l_bounds.bottom;
                    l_points[4].z = l_points[0].z;

                    l_points[5].x = l_points[1].x;
                    l_points[5].y = l_points[4].y;
                    l_points[5].z = l_points[1].z;

                    l_points[6].x = l_points[2].x;
                    l_points[6].y = l_points[4].y;
                    l_points[6].z = l_points[2].z;

                    l_points[7].x = l_points[3].x;
                    l_points[7].y = l_points[4].y;
                    l_points[7].z = l_points[3].z;
                }
                // The screen rectangle is the min/max of the eight projected corners, enclosing
                // the whole box as seen after projection.
                for (int i = 0; i < 8; i++)
                {
                    // project on plane.
                    l_point = m_engine3D.Project(ref l_points[i]);

                    if (l_point.X > l_rect.right)
                        l_rect.right = l_point.X;
                    if (l_point.X < l_rect.left)
                        l_rect.left = l_point.X;
                    if (l_point.Y > l_rect.bottom)
                        l_rect.bottom = l_point.Y;
                    if (l_point.Y < l_rect.top)
                        l_rect.top = l_point.Y;
                }
            }
            else
            {
                // main rectangle.
                if (m_scaleInfo.m_bHorizontal)
                {
                    // The band's bottom edge is at the index and its top is l_side pixels above
                    // it.
                    l_rect.left = l_bounds.left;
                    l_rect.right = l_bounds.right;
                    l_rect.bottom = l_zIndex;
                    l_rect.top = l_rect.bottom - l_side;
                }
                else
                {
                    // The band starts at the index, extends l_side pixels to the right and spans
                    // the full height of the bounds.
                    l_rect.left = l_zIndex;
                    l_rect.right = l_zIndex + l_side;
                    l_rect.top = l_bounds.top;
                    l_rect.bottom = l_bounds.bottom;
                }
            }

            // In calculation mode the rectangle is returned and no hit test is made, so the result
            // is always false.
            if (bCalcRect)
            {
                rcMarker = (Rectangle)l_rect;
                return false;
            }
            rcMarker = Rectangle.Empty;
            return l_rect.Contains(x, y);
        }

        //		---------------------------------------------------------
        //		---------------------------------------------------------
        private NetIEClientInternal.IGraphicsEx CreateDetectGraphics(int x, int y)
        {
            // A 1x1 white bitmap is the detection target. Translating by (-x, -y) maps the point
            // (x, y) onto pixel (0, 0), so any drawing that covers that point changes the pixel
            // from white.
            m_bitmapDetect = new Bitmap(1, 1);
            m_bitmapDetect.SetPixel(0, 0, Color.White);
            System.Drawing.Graphics l_gs = System.Drawing.Graphics.FromImage(m_bitmapDetect);
            l_gs.TranslateTransform(-x, -y);
            m_gx = m_gxUtil = new NetIEClientInternal.GraphicsEx(l_gs);
            // Smoothing is off so edge drawing is not blended into the probe pixel.
            m_gx.Smooth = NetIEClientInternal.SmoothFlags.None;
            m_xDetect = x;
            m_yDetect = y;
            return m_gx;
        }

        //====================================================================================================
        private class PaneEnumerator : System.Collections.IEnumerator, System.Collections.IEnumerable
        {
            /// <summary>
            /// The enumerator is its own enumerable. Current returns the boxed rectangle, which
            /// holds the chart rectangle until the first pane is read.
            /// </summary>
            private PaneCollection m_panes;
            private int m_count;
            private Rectangle m_rect;
            private NetIEClientInternal.ScaleInfoBase m_scaleInfo;
            private int m_index;
            private Pane m_pane;

            #region Constructor

            // this is also where we get the first chart area.
            public PaneEnumerator(PaneCollection panes, NetIEClientInternal.ScaleInfoBase scaleInfo)
            {
                m_panes = panes;
                m_count = (panes != null) ? panes.Count : 0;
                m_rect = (Rectangle)scaleInfo.m_rcChart;
                m_scaleInfo = scaleInfo;
                this.Reset();
            }

            #endregion Constructor

            #region IEnumerable interface

            public IEnumerator GetEnumerator()
            {
                return this;
            }

            #endregion IEnumerable interface

            #region IEnumerator Interface

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return m_rect;
                }
            }

            /// <summary>
            /// Panes with zero Proportion are skipped, but m_pane and m_rect still take that pane's
            /// values. With no panes (count 0, index -2), the first call increments to -1, which is
            /// not past the count, and returns true once. The next call reaches 0 and returns
            /// false. So an empty or null collection yields the chart rectangle exactly once.
            /// </summary>
            public bool MoveNext()
            {
                while (true)
                {
                    ++m_index;
                    if (m_index >= m_count)
                        return false;
                    if (m_count <= 0)
                        return true;
                    m_pane = m_panes[m_index];
                    m_rect = m_pane.GetInnerBounds(m_scaleInfo);
                    if (m_pane.Proportion != 0.0)
                        break;
                }
                return true;
            }

            public void Reset()
            {
                // Starting at -2 instead of -1 for an empty collection gives the one extra step
                // needed to yield the chart rectangle.
                m_index = (m_count != 0) ? -1 : -2;
            }

            #endregion IEnumerator Interface

            #region Accessors

            /// <summary>
            /// Stays null when the collection has no panes, because MoveNext never reads one.
            /// </summary>
            public Pane CurrentPane()
            {
                return m_pane;
            }

            /// <summary>
            /// Returns -1 during the single step taken for an empty collection.
            /// </summary>
            public int CurrentIndex()
            {
                return m_index;
            }

            #endregion Accessors
        }
    }
}
