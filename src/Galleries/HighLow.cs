using System;
using System.Drawing;
using DravoTec.NetIEClient.Internal;
//
namespace DravoTec.NetIEClient.Galleries {
	/// <summary>
	/// HIGH-LOW GALLERY (HighLowClose, OpenHighLowClose and Candlestick)
	/// </summary>
	/// <remarks>
	/// Each point is drawn from a group of series in the order of the HighLowClose enum (Low,
	/// Close, High) or of the OpenHighLowClose enum (Low, Open, Close, High). The painter walks
	/// the series of the group at each point: the whole bar is drawn at the first series of the
	/// group, and every call places the marker of its own value for the point label.
	/// </remarks>
	public sealed class HighLow : IGalleryType
	{
		private string designString=null;

		void IGalleryType.Reset()
		{
		}
		int IGalleryType.GetNumSeries(int type)
		{
			return type==(int)Gallery.HighLowClose ? 3 : 4;
		}
		GalleryProp IGalleryType.GetProperties(int type)
		{
			return GalleryProp.NeedPen | GalleryProp.Horz | GalleryProp.Axis | GalleryProp.SideBySide;
		}
		object IGalleryType.GetAttr(int type, GalleryAttribute attr, object arg,PaintMarkBase pmb)
		{
			switch (attr)
			{
				case GalleryAttribute.DesignString:
					designString=arg as string;
					return null;
				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(type==(int)Gallery.Candlestick ? Gallery.Bar : Gallery.Lines,arg);
				default:
					return null;
			}
		}
		void IGalleryType.Paint(int type,PaintMarkBase pmb,out int nextSeries,out int nextPoint)
		{
			int count=((IGalleryType)this).GetNumSeries(type);
			int width;

			// The bar takes its place in the point's slot the way a Bar does.
			int x = Bar.GetSlot(pmb, out width);
			int center = x + pmb.m_scaleInfo.m_xSign * width / 2;

			// m_nThisCluster counts the series of the group still to come, this one included.
			if (pmb.m_bPaint && pmb.m_nThisCluster == count)
			{
				int first = pmb.m_seriesSign > 0 ? pmb.m_currentSeries : pmb.m_currentSeries - (count - 1);
				PaintBar(type,pmb,first,count,x,width,center);
			}

			pmb.m_xyIndex = center;
			pmb.GetPointPos();

			// The next call is the next series of the group at the same point.
			nextSeries=1;
			nextPoint=0;
		}

		/// <summary>
		/// Draws the bar of one point: the high-low line with the open mark on the left and the
		/// close mark on the right, or for Candlestick the body from open to close with its wick.
		/// A rising candle (close above open) has a hollow body. A point with a hidden value in
		/// its group is not drawn.
		/// </summary>
		private static void PaintBar(int type,PaintMarkBase pmb,int first,int count,int x,int width,int center)
		{
			IData data = pmb.m_scaleInfo.m_data;
			int point = pmb.m_currentPoint;
			for (int i = 0; i < count; i++)
			{
				if (data.IsHidden(first + i, point))
					return;
			}

			int low = ToPixel(pmb, data.Y[first, point]);
			int high = ToPixel(pmb, data.Y[first + count - 1, point]);
			int z = pmb.m_p3DMarker.z + pmb.m_zWidth / 2;
			int tick = pmb.m_scaleInfo.m_xSign * width / 2;

			if (type != (int)Gallery.Candlestick)
			{
				int close = ToPixel(pmb, data.Y[first + count - 2, point]);
				DrawSegment(pmb, center, low, center, high, z);
				DrawSegment(pmb, center, close, center + tick, close, z);
				if (count == 4)
				{
					int open = ToPixel(pmb, data.Y[first + 1, point]);
					DrawSegment(pmb, center - tick, open, center, open, z);
				}
				return;
			}

			double openValue = data.Y[first + 1, point];
			double closeValue = data.Y[first + 2, point];
			DrawSegment(pmb, center, low, center, ToPixel(pmb, Math.Min(openValue, closeValue)), z);
			DrawSegment(pmb, center, ToPixel(pmb, Math.Max(openValue, closeValue)), center, high, z);

			Face flags = Face.All;
			if (!pmb.m_bDetecting)
				flags |= (Face)pmb.m_attributesThis.borderEffect;
			Brush fill = pmb.m_brushFill;
			if (closeValue > openValue && !pmb.m_bDetecting)
				pmb.m_brushFill = null;
			Bar.DrawBar(pmb, x, ToPixel(pmb, closeValue), width, ToPixel(pmb, openValue), pmb.m_p3DMarker.z, pmb.m_zWidth, flags);
			pmb.m_brushFill = fill;
		}

		private static int ToPixel(PaintMarkBase pmb, double value)
		{
			return pmb.m_axisY.ValueToPixel(pmb.m_scaleInfo, value);
		}

		/// <summary>
		/// Draws a line given by (index, value) pixel pairs at depth z; horizontal charts put the
		/// value on x.
		/// </summary>
		private static void DrawSegment(PaintMarkBase pmb, int index1, int value1, int index2, int value2, int z)
		{
			if (pmb.m_scaleInfo.m_bHorizontal)
				pmb.m_engine3D.DrawLine(pmb.m_gx, pmb.m_penBorder, value1, index1, z, value2, index2, z);
			else
				pmb.m_engine3D.DrawLine(pmb.m_gx, pmb.m_penBorder, index1, value1, z, index2, value2, z);
		}

		public override string ToString()
		{
			if(designString!=null)
				return designString;
			else
				return "HighLow";
		}
	}
}
