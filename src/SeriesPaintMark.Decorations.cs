/*
 * Draws the chart's decorative and auxiliary layers: back walls and floor, the frame around the
 * plot area, z-axis series labels, the real-time loop marker, captions and the watermark. It also
 * builds hatch and gradient brushes and runs mouse hit testing. Most members read the shared
 * layout in m_scaleInfo and draw through m_gx, projecting 3D points with m_engine3D. Hit testing
 * repaints into a detection bitmap with black pens and brushes. ResetDetect whitens its corner
 * pixel, and DetectCheck reports whether anything was drawn there.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
	{
	internal sealed partial class SeriesPaintMark : PaintMarkBase
	{
		/// <summary>
		/// Builds two quads that share the left and right x edges. arr1 is a back wall at depth
		/// m_zWall and gets its y range from each pane rectangle, inset by one pixel at top and
		/// bottom. arr2 is a floor at the chart bottom that runs from depth 0 to m_zMax. When the
		/// scale is horizontal, the enumerator receives null instead of the chart's panes.
		/// </summary>
		private void PaintWalls (Brush brush, int left, int right)
		{
			Point3D [] arr1 = new Point3D [4];
			arr1 [0].z = arr1 [1].z = arr1 [2].z = arr1 [3].z = m_scaleInfo.m_zWall;

			Point3D [] arr2 = new Point3D [4];
			arr2 [0].y = arr2 [1].y = arr2 [2].y = arr2 [3].y = m_rcChart.Bottom;

			arr2 [0].z = arr2 [1].z = 0;
			arr2 [2].z = arr2 [3].z = m_scaleInfo.m_zMax;

			arr2 [0].x = arr2 [3].x = arr1 [0].x = arr1 [3].x = left;
			arr2 [1].x = arr2 [2].x = arr1 [1].x = arr1 [2].x = right;

			using (Pen pen = new Pen (brush))
			{
				foreach (Rectangle rectangle in new PaneEnumerator (m_scaleInfo.m_bHorizontal ? null : m_chart.Panes, m_scaleInfo))
				{
					arr1 [0].y = arr1 [1].y = (rectangle.Top + 1);
					arr1 [2].y = arr1 [3].y = (rectangle.Bottom - 1);
					m_engine3D.Polygon3D (m_gx, arr1, 4, brush, pen);
				}
			}

			// The floor is drawn only in 3D mode and only when the scale reports a floor; walls
			// are drawn either way.
			if (IsFlag (AttributesFlags.Show3D) && m_scaleInfo.HasFloor)
			{
				m_engine3D.Plane (m_gx, arr2, 4, brush, null);
			}
		}

		public override int GetReqSeries(int series)
		{
			return(m_chart.GetSeriesAttributes(series).RequiredSeries);
		}

		public void DrawCaption (Font font, string text)
		{
			// Inflate(-10, +10) narrows the control rectangle by 20 pixels and makes it 20 pixels
			// taller. For example, 400x300 becomes 380x320 before the centred, word-wrapped
			// caption is drawn.
			Rectangle rectangle = (Rectangle)m_scaleInfo.m_rcControl;
			rectangle.Inflate (-10, +10);

			DrawText drawText = new DrawText
			(
				ResolveColor(ElementColor.PointLabels, m_attributesThis.pointLabels.textColor),
				StringAlignment.Center,
				StringAlignment.Center,
				DrawTextStyles.WordBreak
			);

			drawText.DrawString (m_gx, font, text, ref rectangle);
			drawText.Dispose ();
		}

		public override Color BackColor
		{
			get
			{
				// Monochrome charts always get a white background, whatever the ambient element
				// color is.
				return IsStyle (ChartStyles.Monochrome) ? Color.White : ((IAmbientDisplay)m_ambient).GetElementColor (ElementColor.Chart);
			}
		}

		public override Color InsideColor
		{
			get
			{
				return IsStyle (ChartStyles.Monochrome) ? Color.White : ((IAmbientDisplay)m_ambient).GetElementColor (ElementColor.ControlBackground);
			}
		}

		public void PaintBarAdornment (PaintBar paintBar, IAdornment adornment, bool paintBorder, Point offset)
		{
			bool simpleBorder;

			// A simple border is possible only when a border is requested and the chart is not
			// OnlyChart. The gallery must also have axes, the plot rectangle must be non-empty,
			// and no adornment may be given.
			if (paintBorder && !IsStyle (ChartStyles.OnlyChart) && (m_dwTypeProp & GalleryProp.Axis) != 0 && !m_scaleInfo.m_rcChart.IsEmpty ())
			{
				simpleBorder = adornment == null;
			}
			else
			{
				simpleBorder = false;
			}

			Color backColor = BackColor;

			// A transparent back color skips the frame entirely, but EraseBkgnd below still runs.
			if (backColor != Color.Transparent)
			{
				Rectangle rect = (Rectangle)m_scaleInfo.m_rcControl;
				Color inside = InsideColor;

				// The four-band fill paints only the area around the plot, leaving it untouched.
				// It needs a flat 2D chart, an opaque inside color and an inside color that
				// differs from the back color.
				if (simpleBorder && !IsFlag (AttributesFlags.Show3D) && inside.A == 255 && backColor != inside)
				{
					Brush brush = new SolidBrush (backColor);

					// Top band runs from the control top to the chart top; the +1 overlaps the
					// plot edge by one pixel. The bottom band is next, then the right and left
					// bands at full control height; the left band gets the same +1.
					rect.Height = (m_scaleInfo.m_rcChart.top - m_scaleInfo.m_rcControl.top) + 1;
					m_gx.FillRectangle (brush, rect);

					rect.Y = m_scaleInfo.m_rcChart.bottom;
					rect.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcChart.bottom;
					m_gx.FillRectangle (brush, rect);

					rect.Y = m_scaleInfo.m_rcControl.top;
					rect.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcControl.top;

					rect.X = m_scaleInfo.m_rcChart.right;
					rect.Width = m_scaleInfo.m_rcControl.right - m_scaleInfo.m_rcChart.right;
					m_gx.FillRectangle (brush, rect);

					rect.X = m_scaleInfo.m_rcControl.left;
					rect.Width = (m_scaleInfo.m_rcChart.left - m_scaleInfo.m_rcControl.left) + 1;
					m_gx.FillRectangle (brush, rect);

					brush.Dispose ();
				}
				else
				{
					// Any other case hands the whole control rectangle to AdornmentPainter, with
					// the drawing offset and the chart as host.
					PaintInfo paintInfo = new PaintInfo ();
					paintInfo.gx = m_gx;
					paintInfo.adornmentInfo.ptOffset = offset;
					paintInfo.adornmentInfo.host = m_chart;
					paintInfo.paintBar = paintBar;

					AdornmentPainter.PaintAdornment (ref paintInfo, ref rect, adornment, backColor);
				}
			}

			m_engine3D.EraseBkgnd (m_gx, BackColor);
		}

		private bool LegendVisible
		{
			get
			{
				return m_chart.ShouldSerializeLegendBox() && m_chart.LegendBox.Visible;
			}
		}

		internal ILabelCollection GetSeriesLabels ()
		{
			if (IsFlag (AttributesFlags.Cluster))
			{
				// Labels are offered only for clustered charts with more than one depth slot, no
				// visible legend and HasMultiFlag. Because of the depth check, DrawZLabels never
				// divides m_zMax by a depth of zero or one.
				if (IsStyle (ChartStyles.HideZLabels) || m_scaleInfo.m_nDepth <= 1 || this.LegendVisible || !m_chart.HasMultiFlag())
				{
					return null;
				}

				ILabelCollection labels = m_chart.Series;

				if (labels == null || labels.Count == 0)
				{
					return null;
				}

				return labels;
			}

			return null;
		}

		private void DrawZLabels ()
		{
			ILabelCollection labels = this.GetSeriesLabels ();

			if (labels == null)
			{
				return;
			}

			int nWallWidth = m_scaleInfo.LogicalToPhysical (m_scaleInfo.m_wallWidth);

			Point3D point = new Point3D ();
			// Labels sit just outside the wall, on the right when m_x3DSig is negative and on the
			// left otherwise.
			point.x = m_scaleInfo.m_x3DSig < 0 ? m_scaleInfo.m_rcChart.right + nWallWidth : m_scaleInfo.m_rcChart.left - nWallWidth;
			point.y = m_scaleInfo.m_rcChart.bottom;
			point.z = 0;

			bool connectedAxis = (m_dwTypeProp & GalleryProp.ConnectedZAxis) != 0;
			// Each series owns one depth slot. For example, m_zMax 300 with 3 slots gives zDepth
			// 100.
			int zDepth = m_scaleInfo.m_zMax / m_scaleInfo.m_nDepth;

			StringFormat format = new StringFormat ();
			format.Alignment = (m_rotatedView && m_scaleInfo.m_zSig == m_scaleInfo.m_x3DSig) ? StringAlignment.Far : StringAlignment.Near;
			format.LineAlignment = connectedAxis && (m_engine3D.AngleX == 90) ? StringAlignment.Center : StringAlignment.Near;

			Font font = m_axisX.Font;
			Brush brush = new SolidBrush (ResolveColor(ElementColor.AxisZ, Color.Empty));

			int nLabels = m_scaleInfo.m_data.Series;

			for (int i = 0; i < nLabels; ++i)
			{
				// Hidden series are skipped, but their slots keep their place, so visible labels
				// stay aligned with their series.
				if (!m_chart.GetSeriesAttributes(i).Visible)
				{
					continue;
				}

				string szLabel = labels [i];

				if (connectedAxis)
				{
					point.z = zDepth * i + AdornmentPainter.MulDiv (zDepth, i, nLabels);
				}
				else
				{
					// Unconnected axes centre the label in its slot: series 1 with zDepth 100 sits
					// at z = 150.
					point.z = zDepth * i + (zDepth / 2);
				}

				Point pt = m_engine3D.Project (ref point);
				m_gx.DrawString (szLabel, font, brush, pt.X, pt.Y, format);
			}

			brush.Dispose ();
			format.Dispose ();
		}

		private void DrawMarkers ()
		{
			// The marker is drawn only on screen and only in loop real-time mode.
			if (m_scaleInfo.IsPrinting || m_chart.RealTime.Mode != RealTimeMode.Loop)
			{
				return;
			}

			int nPoint;

			// A head position of 0 means the marker goes on the last point; otherwise it goes on
			// the point just before the head. For example, head 5 gives point 4.
			if (m_scaleInfo.m_data.RealTimeHeadPosition != 0)
			{
				nPoint = m_scaleInfo.m_data.RealTimeHeadPosition - 1;
			}
			else
			{
				nPoint = m_scaleInfo.m_pointCount - 1;
			}

			// The marker is skipped unless its point is among the visible marks. With scroll
			// position 2 and 10 marks, point 4 is drawn (offset 2) and point 12 is not (offset
			// 10).
			if (nPoint < m_scaleInfo.m_nScrollPos || nPoint - m_scaleInfo.m_nScrollPos >= m_scaleInfo.m_nNumMark)
			{
				return;
			}

			m_currentPoint = nPoint;
			m_currentSeries = 0;
			m_xyIndex = GetMarkerPos (m_currentSeries, m_currentPoint, out m_dXValue);

			// Non-centered galleries move the marker half a point spacing along the x direction,
			// so it falls between points.
			if ((m_scaleInfo.m_dwTypeProp & GalleryProp.Centered) == 0)
			{
				m_xyIndex += m_scaleInfo.m_xSign * m_scaleInfo.m_xyDist / 2;
			}

			Pen pen = CreatePen (m_chart.RealTime.LoopMarker, ElementColor.AxisX);

			if (m_scaleInfo.m_bHorizontal)
			{
				DrawDepthLine (pen, m_xyIndex, false);
			}
			else
			{
				DrawVerticalDepthLine (pen, m_xyIndex, false);
			}

			pen.Dispose ();
		}

		public static void DrawWatermark (IGraphicsEx gx, Chart chartControl, float alpha)
		{
			// The watermark image is loaded once and cached in the static field; a null result is
			// requested again on the next call.
			if (watermarkImage == null)
			{
				watermarkImage = (Image)Chart.GetResourceObject ("Watermark.png", true);
			}

			Image image = watermarkImage;

			if (image != null)
			{
				IAmbient	chart = chartControl;
				ScaleInfoBase scaleInfo = chart.ScaleInfo;

				Rectangle	rcChart = (Rectangle)scaleInfo.m_rcChart;
				// The image is centred in the plot rectangle and blended with the plot-area color
				// at the given alpha.
				AdornmentPainter.DrawImage (gx, ref rcChart, image, AdornmentPainter.DrawMode2.Center, chartControl.PlotAreaColor, alpha);

				Version version13 = AdornmentPainter.GetVersion ();
				string szText = string.Format
				(
					chart.Culture,
					"DravoTec {0}.{1}.{2}.{3}",
					version13.Major,
					version13.Minor,
					version13.Build,
					version13.Revision
				);

				Version version23 = System.Environment.Version;
				string szText2 = string.Format
				(
					chart.Culture,
					"Framework {0}.{1}.{2}.{3}",
					version23.Major,
					version23.Minor,
					version23.Build,
					version23.Revision
				);

				Rectangle rcControl = (Rectangle)scaleInfo.m_rcControl;

				// Text color is black with alpha scaled to 0..255; alpha 0.5 gives (int)127.5 =
				// 127. The framework and library versions go at the bottom-right of the control.
				DrawText drawText = new DrawText
				(
					GalleryUtils.ColorFromArgb((int)(alpha * 0xff), 0, 0, 0),
					StringAlignment.Far,
					StringAlignment.Far
				);

				drawText.DrawString (gx, ((IAmbientDisplay)chart).AmbientFont, szText2 + " - " + szText, ref rcControl);
				drawText.Dispose ();

				// Present the serial number...

				string serial = chart.GetStringFromTable ("Serial");
				// The table string is used as a format pattern with the built serial as argument
				// 0, and the result is drawn at the top-right.
				serial = string.Format (chart.Culture, serial, chartControl.License.BuildSerial());

				drawText = new DrawText
				(
					GalleryUtils.ColorFromArgb((int)(alpha * 0xff), 0, 0, 0),
					StringAlignment.Far,
					StringAlignment.Near
				);

				drawText.DrawString (gx, ((IAmbientDisplay)chart).AmbientFont, serial, ref rcControl);
				drawText.Dispose ();
			}
		}

		public override bool DetectCheck ()
		{
			Color	color = m_bitmapDetect.GetPixel (0, 0);

			// Any pixel that is not pure white counts as a hit; alpha is ignored.
			return ! (color.R == 0xff && color.G == 0xff && color.B == 0xff);
		}

		public override void ResetDetect ()
		{
			// Must run before each detection pass, or a hit left from an earlier pass would still
			// be reported.
			m_bitmapDetect.SetPixel (0, 0, Color.White);
		}

		private Brush CreateHatchBrush (Color foreColor, Color backColor)
		{
			// An image attribute takes precedence over any hatch pattern.
			Image image = m_attributesThis.image;
			if (image != null)
			{
				return new TextureBrush (image);
			}
			else
			{
				// A negative pattern picks the style from the current series index, so series
				// differ automatically. Both paths wrap modulo 53, so series 55 gets style 2.
				if ((int)m_attributesThis.pattern < 0)
				{
					return new HatchBrush (((HatchStyle)((int)(m_currentSeries % 53))), foreColor, backColor);
				}
				else
				{
					return new HatchBrush (((HatchStyle)((int)m_attributesThis.pattern % 53)), foreColor, backColor);
				}
			}
		}

		private Brush CreateGradientBrush (Color fromColor, Color toColor, Rectangle rect, bool adjust)
		{
			if (adjust)
			{
				// With adjust, the gradient rectangle grows by one pixel on each side.
				rect.Inflate (1, 1);

				// In unrotated 3D, the rectangle is shifted by the projection of the cluster's
				// depth point. It is then widened and raised by a fraction of m_zWidth; m_zWidth
				// 40 gives val 14.
				if (IsFlag (AttributesFlags.Show3D) && !m_rotatedView)
				{
					Point3D point = new Point3D ();
					point.x = point.y = 0;
					point.z = m_nCluster * m_zDist;
					Point pt = m_engine3D.Project (ref point);

					rect.Offset (pt.X, pt.Y);

					int val = (int)(m_zWidth * 0.35355);
					rect.Width += val;
					rect.Y -= val;
					rect.Height += val;
				}
			}

			// The end color is taken from the alternate color attribute. The gradient runs
			// horizontally for horizontal scales and vertically otherwise.
			toColor = m_attributesThis.alternateColor;
			return new LinearGradientBrush (rect, fromColor, toColor, m_scaleInfo.m_bHorizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical);
		}

		public IUIObject HitTest (int x, int y, out HitType hitType)
		{
			hitType = HitType.Chart;

			// HasGalleryError is true when the chart can be drawn. Otherwise (a licence error, no
			// data or an inconsistent gallery) no hit object is returned and the hit type stays
			// Chart.
			if (!this.HasGalleryError())
			{
				return null;
			}

			//
			// Get a mouse hit detection region...
			//

			Rectangle recChartRegion = new Rectangle (m_scaleInfo.m_rcChart.left, m_scaleInfo.m_rcChart.top, m_scaleInfo.m_rcChart.Width, m_scaleInfo.m_rcChart.Height);

			// The hit region is extended by the 3D depth to the right and upward, while its bottom
			// stays fixed. For example, (10,20,100,50) with zDesp 8 becomes (10,12,108,58).
			recChartRegion.Width += m_scaleInfo.m_zDesp;
			recChartRegion.Height += m_scaleInfo.m_zDesp;
			recChartRegion.Y -= m_scaleInfo.m_zDesp;

			bool bInside = recChartRegion.Contains (x, y);

			CreateDetectGraphics (x, y);

			// A point inside the plot of an axis gallery counts as Between unless a specific
			// object is found.
			if (bInside && (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0)
			{
				hitType = HitType.Between;
			}

			IUIObject hitObject = null;

			if (this.PrepareDrawing(true))
			{
				// Detection draws in black, with borders at least 3 pixels wide so thin borders
				// can still be hit. Only the created border pen is disposed; the stock brush and
				// pens are shared.
				m_penBorder = AdornmentPainter.CreatePen (Color.Black, System.Math.Max (3, (int)m_attributesOrg.border.width));
				m_brushFill = Brushes.Black;

				m_penMarker = m_penMarkerLeft = Pens.Black;

				// Axis galleries test markers, and all other galleries test whole series.
				if ((m_dwTypeProp & GalleryProp.Axis) != 0)
				{
					hitObject = this.HitTestMarker (bInside, x, y);
				}
				else
				{
					hitObject = this.HitTestSeries (bInside, x, y);
				}

				m_penBorder.Dispose ();
			}

			// Resources are released whether or not PrepareDrawing succeeded.
			ReleaseResources ();

			return hitObject;
		}
	}
}
