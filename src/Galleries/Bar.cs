/*
 * Implements the bar gallery. It reports one series and a set of property flags to the chart, and
 * paints each data point as a 3D shape. Paint places the point in its category slot through
 * GetSlot, chooses which faces to draw, and passes the box to DrawBar, which builds corner points
 * for the 3D engine. The persisted Overlap flag controls whether GetProperties reports SideBySide.
 * Changing Overlap recomputes the global properties through the ambient given to SetAmbient.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using DravoTec.NetIEClient.Internal;
//
namespace DravoTec.NetIEClient.Galleries {
	// IMPLEMENTATION - BAR CHART 
	/// <summary>
	/// BAR GALLERY
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3306.26549",typeof(System.ComponentModel.Design.Serialization.CodeDomSerializer))]
	public sealed class Bar : IGalleryType, IRequiresAmbient, IPersistable
	{
		private IAmbient ambient;
		/// <summary>
		/// Persisted under "Overlap" with default false; while false, GetProperties adds SideBySide
		/// to every result.
		/// </summary>
		private bool overlap=false;
		/// <summary>
		/// Set through GetAttr with DesignString and returned by ToString when it is not null.
		/// </summary>
		private string designString=null;

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient=ambient;
		}
		void IPersistable.Serialize(bool bSaving, IPersistBase pb)
		{
			pb.Serialize("Overlap",ref overlap,false);
		}
		//
		void IGalleryType.Reset()
		{
		}
		int IGalleryType.GetNumSeries(int type)
		{
			return 1;
		}
		GalleryProp IGalleryType.GetProperties(int type)
		{
			GalleryProp typeProp=0;
			// Only types 2, 12 and 20 get shape flags; any other type starts from no flags, so
			// SideBySide is the only flag it can get.
			if(type==2)
				typeProp=GalleryProp.Stacked | GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis | GalleryProp.UseIniValues;
			else if(type==12)
				typeProp=GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis;
			else if(type==20)
				typeProp=GalleryProp.Stacked | GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis| GalleryProp.UseIniValues | GalleryProp.AlwaysHorz;
			if(!overlap)
				typeProp |= GalleryProp.SideBySide;
			return typeProp;
		}
		object IGalleryType.GetAttr(int type, GalleryAttribute attr, object arg,PaintMarkBase pmb)
		{
			switch (attr)
			{				
				case GalleryAttribute.DesignString:
					// An arg that is not a string stores null, so ToString falls back to "Bar".
					designString=arg as string;
					return null;
				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Bar,arg);
				case GalleryAttribute.NumSeriesPaint:
					return null;			
				default:
					return null;
			}
		}
		void IGalleryType.Paint(int type,PaintMarkBase pmb,out int startSeries,out int endSeries)
		{		
			int			iWidth, x1, yValue;
			Face		flags=Face.All;
			bool		closed;

			yValue = pmb.m_xyValue;
			x1 = GetSlot(pmb,out iWidth);

			if (pmb.m_bPaint)
			{
				// Stacked bars in 3D always draw the four side faces. Top and bottom caps are
				// considered only when m_bDetecting is false or the current series is the last
				// one.
				if(pmb.m_attributesThis.stacked != Stacked.No && pmb.IsFlag(AttributesFlags.Show3D))
				{
					flags = Face.Front | Face.Back | Face.Right | Face.Left;
					if(!pmb.m_bDetecting || (pmb.m_currentSeries == pmb.m_lastSeries))
					{
						if(pmb.m_scaleInfo.m_multiStacked)
							closed = pmb.m_dMarkerValue == pmb.m_dValue;
						else
							closed = pmb.m_currentSeries == pmb.m_firstSeries;

						// A closed segment gets both caps. Otherwise a positive product of
						// m_dValue and PixelsPerUnit adds Top, and a zero or negative product adds
						// Bottom.
						if(closed)
							flags |= Face.Top|Face.Bottom;
						else if(pmb.m_dValue * pmb.m_axisY.PixelsPerUnit > 0.0)
							flags |= Face.Top;
						else
							flags |= Face.Bottom;
					}
				}
				// Border effect bits are merged into the face flags only when m_bDetecting is
				// false.
				if(!pmb.m_bDetecting)
					flags |= (Face)pmb.m_attributesThis.borderEffect;

				DrawBar(pmb,x1,yValue,iWidth,pmb.m_xyZero,pmb.m_p3DMarker.z,pmb.m_zWidth,flags);
			}

			// Moves m_xyIndex to the bar's centre before GetPointPos. For example, x1 103, width 8
			// and xSign 1 give 107.
			pmb.m_xyIndex = x1 + pmb.m_scaleInfo.m_xSign * iWidth / 2;
			pmb.GetPointPos();

			// Clustered or 2D bars that are neither stacked nor multi-stacked return start 0 and
			// end 1; every other case returns 1 and 0.
			if((pmb.IsFlag(AttributesFlags.Cluster) || !pmb.IsFlag(AttributesFlags.Show3D)) &&
				(pmb.m_attributesThis.stacked == Stacked.No) && !pmb.m_scaleInfo.m_multiStacked)
			{
				startSeries=0;
				endSeries=1;
			}
			else
			{
				startSeries=1;
				endSeries=0;
			}
		}
			
		//=====Utility Functions=====
		/// <summary>
		/// The left edge of the point's bar in its slot; iWidth gets the bar's width.
		/// </summary>
		internal static int GetSlot(PaintMarkBase pmb,out int iWidth)
		{
			int			x1, i1;

			// Centres the bar in its slot. With m_xyDist 20 and m_xyWidth 14, integer division
			// gives (20 - 14 + 1) / 2 = 3, so x1 is m_xyIndex + 3 when xSign is 1.
			x1 = pmb.m_xyIndex + pmb.m_scaleInfo.m_xSign * ((pmb.m_xyDist - pmb.m_xyWidth + 1)/2);

			// With several side-by-side series, the bar width is split into m_nSideBySide parts
			// and m_nSide picks one. Math.Abs keeps the width positive when xSign is negative.
			if (pmb.m_nSideBySide > 1)
			{
				i1 = x1 + pmb.m_scaleInfo.m_xSign * AdornmentPainter.MulDiv(pmb.m_nSide + 1, pmb.m_xyWidth, pmb.m_nSideBySide);
				x1 += pmb.m_scaleInfo.m_xSign * AdornmentPainter.MulDiv(pmb.m_nSide, pmb.m_xyWidth, pmb.m_nSideBySide);
				iWidth = Math.Abs(i1 - x1);
			}
			else
				iWidth	= Math.Max(pmb.m_xyWidth / pmb.m_nSideBySide,1);
			return x1;
		}

		internal static void DrawBar(PaintMarkBase pmb,int x,int y,int cx,int cy,int z,int dim,Face flags)
		{
			bool	c3d;
			int		i, limit;
			Point3D posMin=new Point3D(),posMax=new Point3D();
			Brush	brushClipped;
			Flag3D	bitFlags;
			int		topDiscard,bottomDiscard;
			double	ps;

			// Negative depth is clamped to 0, and width to at least one pixel.
			z = Math.Max(z,0);
			cx = Math.Max(cx,1);
			// A zero-height bar in 2D without borders is stretched by one pixel so that it still
			// shows.
			if (y == cy && !pmb.IsFlag(AttributesFlags.Show3D) && !pmb.m_bBorders)
				cy++;
			//
			c3d = pmb.m_attributesThis.gallery == Gallery.Cube;
			// limit is m_xyLastValue minus cx when the baseline cy is above y in pixels, and plus
			// cx otherwise.
			limit = pmb.m_xyLastValue + ((cy < y) ? -cx : cx);
			if (pmb.m_scaleInfo.m_bHorizontal)
			{
				if (c3d)
				{
					// Taking Min and then Max clamps cy between m_maxYPix and m_minYPix; if the
					// result equals y, the bar would be empty, so nothing is drawn.
					cy = Math.Min(limit,pmb.m_minYPix);
					cy = Math.Max(cy,pmb.m_maxYPix);
					if (cy == y)
						return;
				}
				// Horizontal bars swap axes. For example, x 100, y 50, cx 10, cy 200 and xSign 1
				// become x 200, y 108, cx -150 and cy 99, so the box runs from 200 to 50 across
				// rows 99 to 108.
				i = cx - 1;
				cx = y - cy;
				y = x + pmb.m_scaleInfo.m_xSign * i;
				AdornmentPainter.Swap(ref x,ref cy);
				y--;
				cy--;
			}
			else if (c3d)
			{
				cy = Math.Min(limit,pmb.m_minYPix);
				cy = Math.Max(cy,pmb.m_maxYPix);
				if (cy == y)
					return;
			}

			posMin.x = x;
			posMin.y = y;
			posMin.z = z;
			posMax.x = x + cx;
			posMax.y = cy;
			posMax.z = z+dim;

			// A clipped brush is passed only when m_clippedFlags is nonzero.
			if (pmb.m_clippedFlags != 0)
				brushClipped = pmb.m_brushClipped;
			else
				brushClipped = null;

			bitFlags = Flag3D.None;
			if (pmb.m_scaleInfo.m_bHorizontal)
				bitFlags |= Flag3D.Horizontal;
			if (pmb.IsFlag(AttributesFlags.InternalBorder))
				bitFlags |= Flag3D.InternalBorder;

			// A barShape not listed in this switch draws nothing.
			switch (pmb.m_attributesThis.barShape)
			{
				case BarShape.Rectangle:
					pmb.m_engine3D.Cuboid(pmb.m_gx,posMin,posMax,pmb.m_brushFill,pmb.m_penBorder,
						brushClipped,flags,bitFlags);
					break;
				case BarShape.Cylinder:
					pmb.m_engine3D.Cylinder(pmb.m_gx,posMin,posMax,pmb.m_brushFill,pmb.m_penBorder,
						brushClipped,flags,bitFlags);
					break;
				case BarShape.Cone:
				case BarShape.Pyramid:
				{
					topDiscard = 0;
					bottomDiscard = 0;
					if (pmb.m_attributesThis.stacked != Stacked.No)
					{
						// A 100% stack totals 100, or 1 when Y labels use a percentage format.
						// Other stacks use the negative or the positive total, chosen by the sign
						// of m_dValue.
						if (pmb.m_attributesThis.stacked == Stacked.Stacked100)
						{
							if (pmb.m_axisY.LabelsFormat.IsPercentage)
								ps = 1;
							else
								ps = 100;
						}
						else if (pmb.m_dValue < 0.0)
							ps = pmb.m_dTotalValueN;
						else
							ps = pmb.m_dTotalValueP;

						// Both discards are zero for unstacked shapes. Stacked ones get the pixel
						// distance of the total and of m_dValue minus m_dMarkerValue.
						topDiscard = pmb.m_axisY.DistanceToPixel(ps);
						bottomDiscard = pmb.m_axisY.DistanceToPixel(pmb.m_dValue - pmb.m_dMarkerValue);
					}

					if (pmb.m_attributesThis.barShape == BarShape.Cone)
						pmb.m_engine3D.Cone(pmb.m_gx,posMin,posMax,pmb.m_brushFill,pmb.m_penBorder,
							brushClipped,flags,bitFlags,topDiscard,bottomDiscard);
					else
						pmb.m_engine3D.Pyramid(pmb.m_gx,posMin,posMax,pmb.m_brushFill,pmb.m_penBorder,
							brushClipped,flags,bitFlags,topDiscard,bottomDiscard,4);
					break;
				}
			}
		}
		public override string ToString()
		{
			if(designString!=null)
				return designString;
			else
				return "Bar";
		}
		///<summary>
		/// Determines whether one series bar (column) will overlap the one next to it.<br />
		/// <span class="cs0">public bool Overlap { get; set; }<br /></span>
		/// <span class="vb0">Public Ovelap As Boolean<br /></span>
		/// <span class="cpp0">bool Overlap { get; set; }<br /></span>
		/// Default Value: false<br />
		/// </summary>		
		[DefaultValue(false)]
        [SfxDescription("Bar.Overlap")]		
		[NotifyParentProperty(true)]
		public bool Overlap
		{
			get{return overlap;}
			set
			{
				overlap=value;
				// Before SetAmbient, only the field changes. After it, the global typeProp is
				// recomputed from the current gallery and a CALC_BIG repaint is requested.
				if(ambient !=null)
				{
					AttributesBase ab=ambient.GlobalAttributes;
					ab.typeProp=ab.galleryType.GetProperties((int)ab.gallery);
					ambient.Repaint(RepaintFlags.CALC_BIG);
				}
			}
		}
	}
}
