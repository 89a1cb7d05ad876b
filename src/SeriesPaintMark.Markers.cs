/*
 * Keeps the paint mark's fill brush, border pen and marker pens in step with the current series
 * attributes, and draws point markers with them. UpdateFillBrush and UpdateBorderPen compare the
 * attributes with the cached m_last* fields and build a new GDI object only when something
 * differs. They dispose the object being replaced, store the new one and set NewBrush or NewPen in
 * m_flags. DrawMarker and DrawSeriesMarker read m_brushFill, m_penBorder, m_penMarker and
 * m_penMarkerLeft, so the update methods must run before them. The static DrawMarkerShape and
 * RenderMarker take every brush, pen and font as arguments, and ResolveMarkerShape first maps Many
 * and Marble to concrete shapes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    internal sealed partial class SeriesPaintMark : PaintMarkBase
    {
		// Select, possibly create brush, doesn't select null, updates paintmark
		void UpdateFillBrush(ref Rectangle rect, bool allowGradient)
		{
			// While detecting, no brush is built and m_brushFill and the cache fields keep their
			// previous values.
			if(m_bDetecting)
				return;

			Color clrCurrent=m_attributesThis.color;
			Color clrAlternate=m_attributesThis.alternateColor;
			Color clrDraw=clrCurrent;
			Brush brushDone=null;
			FillMode fillMode=m_attributesThis.fillMode;

			// Monochrome hatches black on white through the pattern branch, and white is also what
			// the 3D engine receives as its draw colour.
			if(fillMode==FillMode.Monochrome)
			{
				clrCurrent=Color.Black;
				clrDraw=clrAlternate=Color.White;
			}

			switch(fillMode)
			{
				case FillMode.Solid:
					// Each case rebuilds only when the mode or one of its settings differs from
					// the cache; solid red after solid red leaves brushDone null, so the method
					// returns and keeps the old brush.
					if(m_lastFillMode!=FillMode.Solid || clrCurrent!=m_clrLastFill)
						brushDone=new SolidBrush(clrCurrent);
					break;
				case FillMode.Monochrome:
				case FillMode.Pattern:
					if(m_lastFillMode!=FillMode.Pattern || clrCurrent!=m_clrLastFill ||
						clrAlternate!=m_clrLastAlternate || m_attributesThis.pattern!=m_lastPattern)
						brushDone=CreateHatchBrush(clrCurrent,clrAlternate);
					break;
				case FillMode.Gradient:
					if(m_lastFillMode!=FillMode.Gradient || clrCurrent!=m_clrLastFill || clrAlternate!=m_clrLastAlternate)
						brushDone=CreateGradientBrush(clrCurrent,clrAlternate,rect,allowGradient);
					break;
				default:
					// Any other fill mode leaves brushDone null, so the previous brush and cache
					// stay in place.
					brushDone=null;
					break;
			}

			if(brushDone==null)
				return;

			// The 3D engine is given the new brush before the old one is disposed and replaced.
			if(m_engine3D!=null)
				m_engine3D.SelectColor(m_gx,brushDone,clrDraw,m_attributesThis.borderEffect);

			if(m_brushFill!=null)
				m_brushFill.Dispose();

			// store brush
			m_brushFill=brushDone;
			m_clrLastFill=clrCurrent;
			m_clrLastAlternate=clrAlternate;
			m_lastFillMode=fillMode;
			m_lastPattern=m_attributesThis.pattern;
			// NewBrush tells later drawing code that m_brushFill changed.
			m_flags|=PaintMarkFlags.NewBrush;
		}

		void UpdatePens()
		{
			if(m_bDetecting)
				return;
			UpdateBorderPen();
			UpdateMarkerPens();
		}

		// true while m_penBorder is the transparent pen used when there are no borders
		private bool m_bBorderPenTransparent;

		// detect for changes and updates pen.
		void UpdateBorderPen()
		{
			// Gallery types that need a pen take their settings from the line info, and all others
			// take them from the border info.
			bool bNeedsPen=(m_dwTypeProp & GalleryProp.NeedPen)!=0;
			m_bBorders = !IsFlag(AttributesFlags.NoBorders);

			Pen penNew=null;
			// A transparent pen is created only when the current pen is missing or not already
			// fully transparent, so repeated calls keep one transparent pen.
			if(!bNeedsPen && !m_bBorders)
			{
				// no pen, use a transparent one
				if(m_penBorder==null || m_penBorder.Color.A!=0)
				{
					penNew=new Pen(Color.Transparent);
					m_bBorderPenTransparent=true;
				}
			}
			else
			{
				LineInfo li=bNeedsPen ? m_attributesThis.line : m_attributesThis.border;
				// For line types that are not using border settings, the pen takes the series
				// colour. Otherwise it takes the border colour, or the colour derived from the
				// border effect.
				li.color=ResolveBorderColor(bNeedsPen && !IsFlag(AttributesFlags.UseBorderForLines));
				// The transparent check forces a rebuild after borders come back on, because
				// m_lastBorderLine may still equal li from before they were switched off.
				if(!li.Equals(ref m_lastBorderLine) || m_penBorder==null || m_bBorderPenTransparent)
				{
					penNew=li.CreatePen();
					m_bBorderPenTransparent=false;
					penNew.Alignment=PenAlignment.Right;
					m_lastBorderLine=li;
				}
			}

			if(penNew==null)
				return;

			// store pen
			if(m_penBorder!=null)
				m_penBorder.Dispose();
			m_penBorder=penNew;
			// NewPen tells later drawing code that m_penBorder changed.
			m_flags |= PaintMarkFlags.NewPen;
		}

		void UpdateMarkerPens()
		{
			// Only gallery types with markers keep marker pens.
			if((m_dwTypeProp & GalleryProp.Marker)==0)
				return;

			// The existing marker pen is reused when neither colour nor border colour varies per
			// point, there is no border effect, and borders are shown.
			if(m_penMarker!=null &&
				(m_dwMultiMask&(MultiFlag.BorderColor|MultiFlag.Color))==0 &&
				m_attributesThis.borderEffect==BorderEffect.None &&
				m_bBorders)
				return;

			if(m_penMarker!=null && !m_bDetecting)
				m_penMarker.Dispose();

			// Borderless markers are outlined in the series colour.
			Color clrMarker=ResolveBorderColor(!m_bBorders);
			m_penMarker=AdornmentPainter.CreatePen( clrMarker,(float)m_attributesThis.border.width );

			// With a raised effect, the top and left edges are drawn in white. Otherwise both
			// fields hold the same pen, and DrawMarkerShape draws a plain outline.
			if(m_attributesThis.borderEffect==BorderEffect.Raised)
				m_penMarkerLeft=Pens.White;
			else
				m_penMarkerLeft=m_penMarker;
		}

		/// <summary>
		/// Checks run in order: monochrome gives black first, then the series colour when
		/// borderless, then the border colour when there is no effect. Otherwise it gives an effect
		/// colour derived from the fill colour, not the border colour.
		/// </summary>
		Color ResolveBorderColor(bool useBorderless)
		{
			if(m_attributesThis.fillMode==FillMode.Monochrome || IsStyle(ChartStyles.Monochrome))
				return System.Drawing.Color.Black;

			if(useBorderless)
				return m_attributesThis.color;

			if(m_attributesThis.borderEffect==BorderEffect.None)
				return m_attributesThis.border.color;

			return AdornmentPainter.GetBorderEffectColor( m_attributesThis.borderEffect,m_attributesThis.color );
		}

		public override System.Drawing.Pen CreatePen(Line element, ElementColor nonSelectedColor)
		{
			if(m_bDetecting)
				return AdornmentPainter.ClonePen(m_penBorder);

			Color penColor=Color.Empty;
			if(IsStyle(ChartStyles.Monochrome))
				penColor=Color.Black;

			// With no element, the pen comes from nonSelectedColor.
			if(element==null)
				return new Pen(ResolveColor(nonSelectedColor,Color.Empty));

			return element.CreatePen(penColor);
		}

		// creates the pen for drawing an element who's being blown out or highlighted
		public override System.Drawing.Pen CreatePenWithDimming(Line element, HighlightState highlighted)
		{
			if(m_bDetecting)
				return AdornmentPainter.ClonePen(m_penBorder);

			// element is read here without a null check, unlike in CreatePen.
			Color clrPen=element.Color;
			if(IsStyle(ChartStyles.Monochrome))
				clrPen=Color.Black;

			clrPen=GetHighlightColor(clrPen,highlighted);
			Pen penReturn=element.CreatePen(clrPen);
			// A highlighted element gets a pen one unit wider than normal.
			if(highlighted==HighlightState.Highlighted)
				penReturn.Width+=1;
			return penReturn;
		}

		public override Pen CreateBorderPen(Color border,BorderEffect borderEffect,out bool lastTranslucent)
		{
			Pen p;
			// Pens.Transparent is a shared system pen, so it must not be disposed. lastTranslucent
			// is false for it and true for a newly created pen.
			if(IsFlag(AttributesFlags.NoBorders))
			{
				p=System.Drawing.Pens.Transparent;
				lastTranslucent=false;
			}
			else
			{
				p=new Pen( AdornmentPainter.GetBorderEffectColor( borderEffect,border ) );
				lastTranslucent=true;
			}
			return p;
		}

		public static void DrawMarkerShape( IGraphicsEx gx,int nLeft,int nTop,int nSize,MarkerShape markerShape,
			Brush brshColor,Pen penBorder, Pen penMarkerLeft, bool bMonochrome,
			Font msgFont,Image image, Color textColor )
		{
			// The frame is w = 2*nSize+1 wide, starting one pixel outside the size. For example,
			// nSize 3 at (10,10) gives w 7, x 6 and x2 13.
			int w=2*nSize+1;
			Brush brush;
			if(bMonochrome)
				brush=System.Drawing.Brushes.Black;
			else
				brush=brshColor;

			int x=nLeft-nSize-1;
			int y=nTop-nSize-1;
			int x2=x+w;
			int y2=y+w;
			Point[] pPts;

			switch(markerShape)
			{
				case MarkerShape.None:
					return;
				case MarkerShape.Rect:
				case MarkerShape.Picture:
					// if there's a picture, that's used
					if(markerShape==MarkerShape.Picture && image!=null)
					{
						// A picture fills the square one pixel inside the frame, with no fill or
						// border.
						RectangleF rectImage=new Rectangle(nLeft-nSize,nTop-nSize,nSize*2+1,nSize*2+1);
						gx.DrawImage(image,rectImage);
						return;
					}
					gx.FillRectangle(brush,x,y,w,w);
					// For the bevel, the inner left and top edges use penMarkerLeft, and the
					// bottom and right edges use penBorder.
					if(penBorder!=penMarkerLeft)
					{
						gx.DrawLine(penMarkerLeft,x+1,y+1,x+1,y2);
						gx.DrawLine(penMarkerLeft,x+1,y+1,x2,y+1);
						gx.DrawLine(penBorder,x,y2,x2,y2);
						gx.DrawLine(penBorder,x2,y,x2,y2);
					}
					else
						gx.DrawRectangle(penBorder,x,y,w,w);
					return;
				case MarkerShape.Circle:
					gx.FillEllipse(brush,x,y,w,w);
					gx.DrawEllipse(penBorder,x,y,w,w);
					return;
				case MarkerShape.Triangle:
					pPts=new Point[3];
					pPts[0].X=nLeft;pPts[0].Y=nTop-nSize;
					pPts[1].X=nLeft-nSize;pPts[1].Y=nTop+nSize;
					pPts[2].X=nLeft+nSize;pPts[2].Y=nTop+nSize;
					gx.FillPolygon(brush,pPts);
					gx.DrawPolygon(penBorder,pPts);
					if(penBorder!=penMarkerLeft)
						gx.DrawLine(penMarkerLeft,pPts[0].X,pPts[0].Y,pPts[1].X,pPts[1].Y);
					return;
				case MarkerShape.Diamond:
					pPts=new Point[4];
					pPts[0].X=nLeft;pPts[0].Y=nTop-nSize;
					pPts[1].X=nLeft+nSize;pPts[1].Y=nTop;
					pPts[2].X=nLeft;pPts[2].Y=nTop+nSize;
					pPts[3].X=nLeft-nSize;pPts[3].Y=nTop;
					gx.FillPolygon(brush,pPts);
					gx.DrawPolygon(penBorder,pPts);
					if(penBorder!=penMarkerLeft)
						gx.DrawLine(penMarkerLeft,pPts[0].X,pPts[0].Y+1,pPts[3].X+1,pPts[3].Y);
					return;
				case MarkerShape.Marble:
					Renderer3D.DrawSphereShape( gx,x,y,w,w,brush,penBorder,true,textColor );
					return;
				case MarkerShape.HorizontalLine:
					// The line is a one-pixel fill inside a two-pixel-high outline.
					gx.FillRectangle(brush,x,nTop,w+1,1);
					gx.DrawRectangle(penBorder,x-1,nTop-1,w+2,2);
					return;
				case MarkerShape.VerticalLine:
					gx.FillRectangle(brush,nLeft,y,1,w+1);
					gx.DrawRectangle(penBorder,nLeft-1,y-1,2,w+2);
					return;
				case MarkerShape.Cross:
					// The outlines are drawn before the fills, so the fills cover where the
					// outlines cross at the centre.
					gx.DrawRectangle(penBorder,x-1,nTop-1,w+2,2);
					gx.DrawRectangle(penBorder,nLeft-1,y-1,2,w+2);
					gx.FillRectangle(brush,x,nTop,w+1,1);
					gx.FillRectangle(brush,nLeft,y,1,w+1);
					return;
				case MarkerShape.InvertedTriangle:
					pPts=new Point[3];
					pPts[0].X=nLeft;pPts[0].Y=nTop+nSize;
					// The left corner uses x and y, one pixel beyond nSize, while the right corner
					// uses nLeft+nSize.
					pPts[1].X=x;pPts[1].Y=y;
					pPts[2].X=nLeft+nSize;pPts[2].Y=y;
					gx.FillPolygon(brush,pPts);
					gx.DrawPolygon(penBorder,pPts);
					if(penBorder!=penMarkerLeft)
						gx.DrawLine(penMarkerLeft,x+1,y+1,pPts[2].X-1,y+1);
					return;
				case MarkerShape.X:
					// Each diagonal is a fill-coloured line flanked by border lines one pixel
					// either side, and short border strokes cap the four ends.
					Pen penLeft=AdornmentPainter.CreatePen( brush );
					gx.DrawLine(penBorder,x-1,y,x2-1,y2);
					gx.DrawLine(penLeft,x,y,x2,y2);
					gx.DrawLine(penBorder,x+1,y,x2+1,y2);
					gx.DrawLine(penBorder,x2-1,y,x-1,y2);
					gx.DrawLine(penLeft,x2,y,x,y2);
					gx.DrawLine(penBorder,x2+1,y,x+1,y2);
					gx.DrawLine(penBorder,x-1,y,x+1,y);
					gx.DrawLine(penBorder,x-1,y2,x+1,y2);
					gx.DrawLine(penBorder,x2-1,y,x2+1,y);
					gx.DrawLine(penBorder,x2-1,y2,x2+1,y2);
					penLeft.Dispose();
					return;
				case MarkerShape.Many:
					// Draws a gray square and a gray circle, offset by a pixel with black
					// outlines, under a series-coloured triangle, each one size smaller.
					DrawMarkerShape(gx,nLeft-1,nTop-1,nSize-1,MarkerShape.Rect,System.Drawing.Brushes.Gray,System.Drawing.Pens.Black,penMarkerLeft,bMonochrome,msgFont,image,textColor );
					DrawMarkerShape(gx,nLeft+1,nTop+1,nSize-1,MarkerShape.Circle,System.Drawing.Brushes.Gray,System.Drawing.Pens.Black,penMarkerLeft,bMonochrome,msgFont,image,textColor );
					DrawMarkerShape(gx,nLeft,nTop+2,nSize-1,MarkerShape.Triangle,brshColor,penBorder,penMarkerLeft,bMonochrome,msgFont,image,textColor );
					return;
				default:
					// char
					if((int)markerShape<0)
					{
						string str=new string((char)Math.Abs((int)markerShape),1);
						StringFormat format=new StringFormat();
						format.Alignment=StringAlignment.Center;
						format.LineAlignment=StringAlignment.Center;
						gx.DrawString(str,msgFont,brush,nLeft,nTop,format);
						format.Dispose();
					}
					return;
			}
		}

		public override void DrawMarker(int nLeft,int nTop,int z)
		{
			// Uses the series' marker size when no size is given.
			DrawMarker(nLeft,nTop,z,(int)m_attributesThis.markerSize);
		}

		public override void DrawMarker(int nLeft,int nTop,int z,int nSize)
		{
			if(m_attributesThis.markerShape==MarkerShape.None)
				return;
			if(m_bDetecting)
				return;

			bool fShow3D=IsFlag(AttributesFlags.Show3D);
			Point3D pVisible;
			// When the engine reports the probe point (0,0,100) as visible, the marker is pushed
			// back by m_zWidth. z is only used when Show3D is set.
			if(m_engine3D.IsVisible(0,0,100,out pVisible))
				z+=m_zWidth;

			if(fShow3D)
			{
				Point3D	p=new Point3D();
				p.x=nLeft;
				p.y=nTop;
				p.z=z;
				Point pProject=m_engine3D.Project(ref p);
				nLeft=pProject.X;
				nTop=pProject.Y;
			}

			// Many and Marble are resolved per series before drawing.
			MarkerShape msMarker=ResolveMarkerShape(m_currentSeries,m_attributesThis.markerShape,m_attributesThis.fillMode);
			DrawMarkerShape(m_gx,nLeft,nTop,nSize,msMarker,
				m_brushFill,m_penMarker,m_penMarkerLeft,IsStyle(ChartStyles.Monochrome),m_markerFont,m_attributesThis.image,m_attributesThis.color);
		}

		public void DrawSeriesMarker(int nLeft,int nTop,int nSize, int nHeight, bool useBorder)
		{
			MarkerShape msMarker=ResolveMarkerShape(m_currentSeries,m_attributesThis.markerShape,m_attributesThis.fillMode);
			bool fMarkers=(m_dwTypeProp & GalleryProp.Marker)!=0;
			// Types without markers use the border pen for both marker pens, and monochrome
			// applies only to marker types. A missing fill brush becomes a transparent one.
			RenderMarker(m_gx,msMarker,nLeft,nTop,nSize,nHeight,
				useBorder?m_penBorder:null,
				(m_brushFill!=null)?m_brushFill:Brushes.Transparent,
				fMarkers?m_penMarker:m_penBorder,
				fMarkers?m_penMarkerLeft:m_penBorder,
				m_markerFont,fMarkers?IsStyle(ChartStyles.Monochrome):false,m_attributesThis.image,m_attributesThis.color);
		}

		public static void RenderMarker(IGraphicsEx gx,
			MarkerShape markerShape,
			int nLeft,int nTop,int nSize,int nHeight,Pen penBorder,Brush brush,
			Pen penMarker, Pen penMarkerLeft, Font msgFont,bool bMonochrome,Image image, Color textColor )
		{
			if(nHeight!=0)
			{
				// A non-zero height draws only a filled bar 2*nSize wide, centred vertically on
				// nTop.
				gx.FillRectangle(brush,nLeft-nSize,nTop-nHeight/2,nSize*2,nHeight);
				return;
			}

			if(markerShape!=MarkerShape.Picture && penBorder!=null && (int)markerShape>=0)
			{
				gx.DrawLine(penBorder,nLeft-nSize*3/2,nTop,nLeft+nSize*3/2,nTop);
				nSize/=2;
			}

			// None still keeps the line drawn above.
			if(markerShape==MarkerShape.None)
				return;

			DrawMarkerShape(gx,nLeft,nTop,nSize,markerShape,brush,penMarker,penMarkerLeft,bMonochrome,msgFont,image,textColor );
		}

		public static MarkerShape ResolveMarkerShape(int series,MarkerShape basetype,FillMode fillmode)
		{
			// Many cycles through shape values 1 to 11 by series index: series 0 gives 1, series
			// 10 gives 11, and series 11 gives 1 again.
			if(basetype==MarkerShape.Many)
				basetype=(MarkerShape)(1+series%11);
			// Marble is kept only for solid fills, and every other fill draws a circle.
			if(basetype==MarkerShape.Marble && fillmode!=FillMode.Solid)
				basetype=MarkerShape.Circle;
			return basetype;
		}
	}
}
