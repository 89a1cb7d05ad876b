/*
 * Draws one series as a stack of pyramid or cone slices, one slice per data point, where each
 * slice boundary sits at the depth whose triangle area above it matches that point's share of the
 * series total. Paint shrinks the chart rectangle by the 3D depth and picks a walking order from
 * inversion and the camera angle. For each nonzero point it sets the slice's y-bounds and hands
 * them to the 3D engine, then either runs hit detection or calls PaintLabel. The property setters
 * store options that Serialize persists, and they repaint through the ambient given to SetAmbient
 * when one has been set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Galleries
{
	/// <summary>
	/// Allows you to chart in Pyramid form  
	///</summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3306.26549", typeof(CodeDomSerializer))]
	public sealed class Pyramid : IGalleryType, IRequiresAmbient, IPersistable 
	{
		#region private fields
		int faces=4;
		bool shadow2D=false;
		IAmbient propObjAmbient=null;
		bool inverted=false;
		bool conic=false;
		private int _separation=5;
		#endregion

		public Pyramid()
			:base()			
		{}
		
		#region IRequiresAmbient interface implementation
		void IRequiresAmbient.SetAmbient(IAmbient ambient) 
		{			
			propObjAmbient=ambient;			
		}
		#endregion
		#region IPersistable interface implementation
		void IPersistable.Serialize(bool isSaving, IPersistBase persist) 
		{					
			// The same calls load and save through the ref fields, with defaults equal to the
			// field initializers.
			persist.Serialize("Faces", ref faces, 4);
			persist.Serialize("Shadow2D",ref shadow2D,false);
			persist.Serialize("Conic",ref conic,false);
			persist.Serialize("Inverted",ref inverted,false);
			persist.Serialize("Separation",ref _separation,5);
		}		
		#endregion

		#region IGalleryType interface implementation
		void IGalleryType.Reset() 
		{
		}
		/// <summary>
		/// The requested series count is ignored; the gallery always draws a single series.
		/// </summary>
		int IGalleryType.GetNumSeries(int nSeries) 
		{
			return 1;
		}
		GalleryProp IGalleryType.GetProperties(int nSeries) 
		{
			return GalleryProp.OneSeries | 
					GalleryProp.NoDetect | 
					GalleryProp.Percentage | 
					GalleryProp.NoCluster | 
					GalleryProp.AcumSeries;
		}
        object IGalleryType.GetAttr(int nSeries, GalleryAttribute attribute, object value, PaintMarkBase paint)
        {
            switch (attribute)
            {
                case GalleryAttribute.Highlight:
                    // Highlighting reuses the Pie gallery's point attributes; every other
                    // attribute yields null.
                    return Chart.GetPointAttributes(Gallery.Pie, value);
            }
            return null;
        }

        void IGalleryType.Paint(int nSeries, PaintMarkBase paint, out int result1, out int result2)
		{
			int zCenter, sign, y3Ante, yFace;
			int i, nSum, faceCount, yDistance;
			double dMarkValue=0;

			Point3D p1=default(Point3D),p2=default(Point3D);
			Flag3D flgDrawing;
			Face pLines=(Face) ( Face.Sides | 
				(Face)(int)paint.m_attributesThis.borderEffect );

			// These stay 1 and 0 unless hit detection succeeds, which sets both to 0.
			result1=1; 
			result2=0;
			
			PercLabelInfo pcl;			
			paint.InitPercentageLabel(out pcl);

			IData pSavData=paint.m_scaleInfo.m_data;
			int nPoints=pSavData.Points;
			Rectangle rcTemp=paint.m_rcChart;
			// Removing the depth offset from width and height keeps the slices inside the chart
			// once they are drawn with depth.
			rcTemp.Width-=paint.m_scaleInfo.m_zDesp;
			rcTemp.Y+=paint.m_scaleInfo.m_zDesp;
			rcTemp.Height-=paint.m_scaleInfo.m_zDesp;
			int chartWidth=rcTemp.Width;			
			int chartHeight=rcTemp.Height;
			// Gaps between slices take their height off the space shared by the slices; with one
			// point no gap is removed.
			int adjustedHeight=chartHeight-((nPoints-1)*_separation);
			// This is the area of the whole triangle, base times height over two, which the slice
			// areas divide up.
			double widthPerUnit=((double)adjustedHeight*(double)rcTemp.Width)/2;
			double relation=(double)chartHeight/(double)chartWidth;

			if(!paint.IsFlag(AttributesFlags.Show3D)) 
				pLines|=Face.NoShadows;
			// With gaps the caps of every slice are exposed, so top and bottom faces are drawn for
			// all of them.
			if(_separation!=0)
				pLines|=Face.Top|Face.Bottom;

			if(inverted) 
			{
				sign=-chartHeight;
				zCenter=-1;
				y3Ante=rcTemp.Bottom;
				yFace=rcTemp.Y;
			}
			else 
			{
				sign=chartHeight;
				zCenter=1;
				y3Ante=rcTemp.Y;
				yFace=rcTemp.Bottom;
			}

			p1.x=rcTemp.Left;
			// Both points start one separation beyond the edges, so the first slice lands exactly
			// on y3Ante or yFace once the separation is added back.
			p1.y=yFace+(zCenter*_separation);
			p1.z=0;

			p2.x=rcTemp.Right;
			p2.y=y3Ante-(zCenter*_separation);
			p2.z=paint.m_scaleInfo.m_zMax;

			nSum=(rcTemp.Right+rcTemp.Left)/2;

			bool angleReversed=paint.m_engine3D.AngleX>90;
			// Points are walked from last to first when inversion and a camera X angle past 90
			// agree, and from first to last otherwise, so the slice farther from the viewer is
			// drawn first.
			if(inverted==angleReversed) 
			{
				paint.m_pointSign=-1;
				paint.m_firstPoint=paint.m_currentPoint=nPoints-1;
				paint.m_lastPoint=0;
			}
			else 
			{
				paint.m_pointSign=1;
				paint.m_firstPoint=paint.m_currentPoint=0;
				paint.m_lastPoint=nPoints-1;
			}

			// The Faces setting only applies in 3D; flat drawing always uses four faces.
			if(paint.IsFlag(AttributesFlags.Show3D))
				faceCount=faces;
			else
				faceCount=4;

			// The value count is saved so it can be corrected after the loop.
			int values=paint.m_nValues;
			for(i=0;i<nPoints;i++)
			{			
				paint.BeginLoop();	
				
				// Zero and hidden values get no slice and no label.
				if(paint.m_dMarkerValue==0 || DataValues.IsHiddenValue(paint.m_dMarkerValue))
					continue; 

				if(paint.m_pointSign<0)
				{
					// When walking backward, the complement of the accumulated area places the
					// boundary measured from the opposite end.
					double amplitude=(widthPerUnit-((paint.m_dAcumMax*widthPerUnit)/paint.m_dTotalSeries));
					int yMid=(int) Math.Sqrt(Math.Abs(2*amplitude*relation));
					p2.y=p1.y-zCenter*_separation;
					p1.y=y3Ante+zCenter*yMid;
				}
				else
				{
					double amplitude=(paint.m_dAcumMax*widthPerUnit)/paint.m_dTotalSeries;
					// Depth from the apex is sqrt(2·area·height/width). For example, width 200 and
					// height 100 give widthPerUnit 10000; half the total gives amplitude 5000 and
					// yMid sqrt(5000)=70, and the triangle above depth 70 is 140 wide with area
					// 4900, about half.
					int yMid=(int) Math.Sqrt(Math.Abs(2*amplitude*relation));
					p1.y=p2.y+zCenter*_separation;
					p2.y=y3Ante+zCenter*yMid;
				}

				// yDistance is measured from the slice's p2 edge to the base side of the rectangle
				// and is passed to the engine with sign.
				if(inverted)
					yDistance=rcTemp.Y-p2.y;
				else
					yDistance=rcTemp.Bottom-p2.y;

				flgDrawing=Flag3D.None;
				if(!paint.IsFlag(AttributesFlags.Show3D) && !shadow2D) 
					flgDrawing |= Flag3D.NoShadow;
				if(paint.IsFlag(AttributesFlags.InternalBorder))
					flgDrawing |= Flag3D.InternalBorder;

				paint.SelectPoint(paint.m_currentSeries, paint.m_currentPoint, false);
				paint.CreateGDIObjects(true);

				Face faceLines=pLines;
				// The final slice always closes its top and bottom, even when the separation is
				// zero.
				if(i==nPoints-1)
					faceLines|=Face.Top|Face.Bottom;

				if(conic)
				{
					paint.m_engine3D.Cone(paint.m_gx,p1,p2,
						paint.m_brushFill,paint.m_penBorder,
						null,faceLines,flgDrawing,sign,yDistance);
				}
				else
				{
					paint.m_engine3D.Pyramid(paint.m_gx,p1,p2,
						paint.m_brushFill,paint.m_penBorder,
						null,faceLines,flgDrawing,sign,yDistance,faceCount);
				}

				// The point's fraction of the series total feeds the percentage label.
				dMarkValue=paint.m_dMarkerValue/paint.m_dTotalSeries;

				if(paint.m_bDetecting)
				{
					// A detection hit stops painting at once, leaving the current point selected.
					if(paint.DetectCheck())
					{
						result1=0;
						result2=0;
						return;
					}
				}
				else if(paint.m_attributesThis.pointLabels.visible)
				{
					// labels
					this.PaintLabel(paint,ref pcl,chartWidth,chartHeight,
						ref p1,ref p2,nSum,y3Ante,dMarkValue);
				}

				paint.EndLoop(0, 1);
			}

			// Each slice's EndLoop has used up a value already; the pyramid takes one value a point.
			paint.m_nValues=values-(nPoints-1);
			paint.m_currentPoint=paint.m_lastPoint;
		}		
		#endregion
		#region methods for painting pyramylds/cones

		/// <summary>
		/// Places one label per slice using the slice bounds from Paint and the triangle's slope.
		/// </summary>
		void PaintLabel(PaintMarkBase paint, ref PercLabelInfo pcl, 
			int chartWidth, int chartHeight,
			ref Point3D p1, ref Point3D p2, 
			int xCenter, int yTop, double dMarkValue)
		{
			// calculation for labels;
			Point3D p3 = new Point3D();
			int amplitud;
			bool secondLabelsColumn;
			System.Drawing.Point pointLabelPos;
			string pointLabelText;
			DrawTextStyles pointLabelFlags;
		
			StringAlignment sa=paint.m_attributesThis.pointLabels.alignment;
			StringAlignment sa2=paint.m_attributesThis.pointLabels.lineAlignment;

			// In 3D the horizontal alignment is forced to Near, so labels sit beside the slice.
			if(paint.IsFlag(AttributesFlags.Show3D))
				sa=StringAlignment.Near;

			// Whichever way the slices are walked or inverted, Near picks the slice's upper screen
			// edge, Far the lower one, and any other value the middle.
			switch (sa2) 
			{
				case StringAlignment.Near:
					if(inverted)
						p3.y=p2.y;
					else
						p3.y=p1.y;
					break;
				case StringAlignment.Far:
					if(inverted)
						p3.y=p1.y;
					else
						p3.y=p2.y;
					break;
				default:
					p3.y=(p1.y+p2.y)/2; break;
			}

			if(sa==StringAlignment.Center)
			{
				p3.x=xCenter;
			}
			else
			{
				// This is the triangle's half-width at the label's depth, for example 50 px down
				// in a 200×100 chart gives 50. In an inverted chart yTop is the bottom, so the
				// value is negative, and the column swap below makes up for that.
				amplitud=AdornmentPainter.MulDiv(p3.y-yTop, chartWidth/2, chartHeight);
				if(inverted) 
					secondLabelsColumn=(sa==StringAlignment.Near);
				else
					secondLabelsColumn=(sa==StringAlignment.Far);
				if(secondLabelsColumn)
					p3.x=xCenter-amplitud;
				else
					p3.x=xCenter+amplitud;

				// Near ends up right of the slope and Far left of it, each pushed out by half the
				// label size.
				if(sa==StringAlignment.Far) 
					p3.x-=paint.m_cyLabel/2;
				else 
					p3.x+=paint.m_cyLabel/2;
			}
			
			// Labels sit at half the depth and are then projected to screen coordinates.
			p3.z=paint.m_scaleInfo.m_zMax/2;
			pointLabelPos=paint.m_engine3D.Project(ref p3);
			pointLabelText=paint.GetPercentageLabel(pcl, dMarkValue);		
			pointLabelText=paint.GetAxisLabelFromEvent(paint.m_axisY, pointLabelText);
			pointLabelFlags=DrawTextStyles.None;
			if(paint.m_attributesThis.pointLabels.richText) 
			{
				pointLabelFlags=DrawTextStyles.RichText;
			}
			DrawText text=new DrawText(paint.m_attributesThis.pointLabels.textColor,			
				sa,sa2,pointLabelFlags);
			paint.PaintPointLabel(text, pointLabelText, pointLabelPos);
			text.Dispose();
		}
		#endregion
		#region public properties
		/// <summary>
		/// Without an ambient, property changes are only stored.
		/// </summary>
		void RequestRepaint() 
		{
			if(propObjAmbient!=null) 
				propObjAmbient.Repaint(RepaintFlags.UpdateGallery|RepaintFlags.GalleryProps);
		}
		public override string ToString() 
		{
			return "Pyramid";
		}

		/// <summary>
		/// Specifies the number of faces in the pyramid or cone   
		///</summary>
		[DefaultValue(4)]
		[NotifyParentProperty(true)]
		[EldevexDescription("Pyramid.Faces")]
		public int Faces 
		{
			get { return faces; }
			set 
			{ 
				// Values below 3 are raised to 3, the fewest faces a pyramid can have.
				faces=Math.Max(value,3); 
				this.RequestRepaint(); 
			}
		}
		
		/// <summary>
		/// Specifies whether the series will contain shadows only in the 2D plane
		///</summary>
		[EldevexDescription("Pyramid.Shadow2D")]
		[NotifyParentProperty(true)]		
		[DefaultValue(false)]
		public bool Shadow2D 
		{
			get { return shadow2D; }
			set 
			{ 
				shadow2D=value; 				
				this.RequestRepaint(); 
			}
		}

		/// <summary>
		/// Specifies if the serie must be inverted
		///</summary>
		[EldevexDescription("Pyramid.Inverted")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]		
		public bool Inverted 
		{
			get { return inverted; }
			set 
			{ 
				inverted=value;
				this.RequestRepaint(); 
			}
		}
		
		/// <summary>
		/// Specifies whether to chart in cone form 
		///</summary>
		[DefaultValue(false)]
		[EldevexDescription("Pyramid.Conic")]
		[NotifyParentProperty(true)]		
		public bool Conic 
		{
			get { return conic; }
			set 
			{ 
				conic=value;
				this.RequestRepaint(); 
			}
		}
		
		/// <summary>
		/// Specifies the separation between sections
		///</summary>
		[DefaultValue(5)]
		[NotifyParentProperty(true)]
		[EldevexDescription("Pyramid.Separation")]		
		public int Separation
		{
			get { return _separation; }
			set 
			{
				_separation=value;
				this.RequestRepaint();
			}
		}		
		#endregion
	}
}
