/*
 * Sets up and paints grid lines and shaded axis bands for a series mark, in 2D or 3D.
 * ApplyGalleryProps turns gallery flags and stacking attributes into accumulation and
 * connected-marker state. DrawGridFront and DrawAxisTick convert an axis value to a pixel, then
 * draw a vertical or horizontal line through DrawVerticalDepthLine or DrawDepthLine. FillAxisRange
 * clamps a value band and sends it to PaintWalls or DrawWallBox. Every line and wall repeats for
 * each rectangle from a PaneEnumerator, which gets the chart's panes for one orientation only.
 */
using System.Drawing;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	#region SeriesPaintMark
	internal sealed partial class SeriesPaintMark : PaintMarkBase
	{
		
		private void ApplyGalleryProps(GalleryProp type)
		{
			m_dwTypeProp=type;
			m_bConnected=((m_dwTypeProp &GalleryProp.Connected)!=0);
			m_connectedMarkers=m_bConnected && ((m_dwTypeProp & GalleryProp.Marker)!=0);
			// Stacked or percentage galleries start accumulating here; the later steps only OR in
			// more flags.
			if((m_dwTypeProp & (GalleryProp.Stacked|GalleryProp.Percentage))!=0)
				m_nAccumulate=ACCUMFLAG.Accumulate;
			else
				m_nAccumulate=0;
			// A 100% stack on either this series' attributes or the original ones adds per-value
			// accumulation and percentage replacement.
			if((m_attributesThis!=null && m_attributesThis.stacked==Stacked.Stacked100) || m_attributesOrg.stacked==Stacked.Stacked100)
			{
				m_nAccumulate|=ACCUMFLAG.PerValue|ACCUMFLAG.ReplacePercentage;
			}
			if((m_dwTypeProp & GalleryProp.AcumSeries)!=0)
			{
				m_nAccumulate|=ACCUMFLAG.Accumulate|ACCUMFLAG.PerSeries;
			}
			if(m_attributesThis!=null && m_attributesThis.stacked==Stacked.Normal)
			{
				// Cones and pyramids on a normal stack accumulate per value.
				if(m_attributesThis.barShape==BarShape.Cone || m_attributesThis.barShape==BarShape.Pyramid)
				{
					m_nAccumulate|=ACCUMFLAG.PerValue;
				}
			}
			// The highlight point gets the connected-marker setting only while a highlight mode is
			// set.
			if(m_modeHighlight!=0)
				m_highlightPoint.ConnectedMarkers=m_connectedMarkers;
		}

		private void DrawGridFront(bool bValue,bool bSeries)
		{
			// The zero line is drawn when bValue is set, or when bSeries differs from the axis's
			// GridFront style. For example, bSeries false with GridFront clear draws nothing
			// unless bValue is set. The pen comes from the other axis's Line.
			if(bValue || bSeries!=((m_axisY.Style&AxisStyles.GridFront)!=0))
			{
				if(m_axisY.ShouldBreakAtZero())
					DrawAxisTick(bSeries,0,m_axisY,m_scaleInfo.m_bHorizontal,m_axisX.Line,true,HighlightState.Always);
			}
			if(m_scaleInfo.m_bUseXData)
			{
				if(bValue || bSeries!=((m_axisX.Style&AxisStyles.GridFront)!=0))
				{
					if(m_axisX.ShouldBreakAtZero())
						DrawAxisTick(bSeries,0,m_axisX,!m_scaleInfo.m_bHorizontal,m_axisY.Line,true,HighlightState.Always);
				}
			}
		}

		//Returns -1 if it's outside of allowable range
		public int DrawAxisTick(bool bMainGrid,double dblValue,Axis axis,bool bHorizontal,Line aLine,bool bPaintAxis,HighlightState Highlight)
		{
			Pen pen=CreatePenWithDimming(aLine,Highlight);

			int pos=axis.ValueToPixel(dblValue);

			// bHorizontal means values run along x, so the line is vertical and is checked against
			// left/right. The pen is disposed in every case, and -1 marks a pixel outside the
			// chart rectangle.
			if(bHorizontal)
			{
				if(pos<m_scaleInfo.m_rcChart.left || pos>m_scaleInfo.m_rcChart.right)
					pos=-1;
				else
				if(bPaintAxis)
					DrawVerticalDepthLine(pen,pos,bMainGrid);
			}
			else
			{
				if(pos<m_scaleInfo.m_rcChart.top || pos>m_scaleInfo.m_rcChart.bottom)
					pos=-1;
				else
				if(bPaintAxis)
					DrawDepthLine(pen,pos,bMainGrid);
			}

			pen.Dispose();

			return pos;
		}

		public void DrawDepthLine(Pen pen,int pos,bool bMainGrid)
		{
			// A negative 3D x-sign swaps which grid's depth line runs along the right edge.
			bool bRight=m_scaleInfo.m_x3DSig>=0 ? bMainGrid : !bMainGrid;
			PaneCollection childPanes=m_scaleInfo.m_bHorizontal ? m_chart.Panes : null;
			foreach(Rectangle rcGrid2 in new PaneEnumerator(childPanes,m_scaleInfo))
			{
				if(IsFlag(AttributesFlags.Show3D))
				{
					// The main grid lies at the wall depth. The other grid lies on the opposite
					// face: depth 0 when the wall depth is nonzero, otherwise zMax.
					int zPos=bMainGrid ? m_scaleInfo.m_zWall : (m_scaleInfo.m_zWall!=0 ? 0 : m_scaleInfo.m_zMax);
					m_engine3D.DrawLine(m_gx,pen,rcGrid2.Left,pos,zPos,rcGrid2.Right-1,pos,zPos);
					int xPos=bRight ? rcGrid2.Right-1 : rcGrid2.Left;
					m_engine3D.DrawLine(m_gx,pen,xPos,pos,0,xPos,pos,m_scaleInfo.m_zMax);
				}
				else
					m_gx.DrawLine(pen,rcGrid2.Left, pos, rcGrid2.Right, pos);
			}
		}

		public void DrawVerticalDepthLine(Pen pen,int pos,bool bMainGrid)
		{
			PaneCollection childPanes=m_scaleInfo.m_bHorizontal ? null : m_chart.Panes;
			foreach(Rectangle rcGrid2 in new PaneEnumerator(childPanes,m_scaleInfo))
				if(IsFlag(AttributesFlags.Show3D))
				{
					int zPos=bMainGrid ? m_scaleInfo.m_zWall : (m_scaleInfo.m_zWall!=0 ? 0 : m_scaleInfo.m_zMax);
					m_engine3D.DrawLine(m_gx,pen,pos,rcGrid2.Bottom,zPos,pos,rcGrid2.Top,zPos);
					// Whether there is a floor decides if the main grid's depth line runs along
					// the bottom or the top.
					bool bBottom=m_scaleInfo.HasFloor ? bMainGrid : !bMainGrid;
					int yPos=bBottom ? rcGrid2.Bottom : rcGrid2.Top;
					m_engine3D.DrawLine(m_gx,pen,pos,yPos,0,pos,yPos,m_scaleInfo.m_zMax);
				}
				else
					m_gx.DrawLine(pen,pos,rcGrid2.Top,pos,rcGrid2.Bottom);
		}

		public void FillAxisRange(Brush brush,Color color,double dblStart,double dblEnd,Axis axis) // Facade for DrawWallBox() and PaintWalls()
		{
			int start=0;int x2=0;
			double originValue;double endValue;
			axis.GetRange(out originValue,out endValue,true);
			// A band wholly outside the axis collapses onto one bound, so the equality test skips
			// it; with range 0..100, a band of 120..150 becomes 100..100.
			dblStart=AdornmentPainter.Clamp(dblStart,originValue,endValue);
			dblEnd=AdornmentPainter.Clamp(dblEnd,originValue,endValue);
			if(dblStart!=dblEnd)
			{
				m_engine3D.SelectColor(m_gx,brush,color,BorderEffect.None);
				start=axis.ValueToPixel(dblEnd);
				x2=axis.ValueToPixel(dblStart)-1;
				if(axis.IsHorizontal(m_scaleInfo))
					PaintWalls(brush,start,x2);
				else
					DrawWallBox(brush,start,x2);
			}
		}

		private void DrawWallBox(Brush brush,int y1, int y2)
		{
			Point3D[] plane=new Point3D[4];
			Point3D[] planeSign=new Point3D[4];
			int zWall=m_scaleInfo.m_zWall;
			// plane is the back wall at depth zWall, spanning y1..y2. planeSign is the side wall
			// at xWall, running in depth from zMax to 0.
			plane[0].z=plane[1].z=plane[2].z=plane[3].z=zWall;
			int xWall=m_scaleInfo.m_xWall;
			planeSign[0].x=planeSign[1].x=planeSign[2].x=planeSign[3].x=xWall;
			planeSign[1].z=planeSign[2].z=0;
			int zMax=m_scaleInfo.m_zMax;
			planeSign[0].z=planeSign[3].z=zMax;
			planeSign[0].y=planeSign[1].y=plane[0].y=plane[1].y=y1;
			planeSign[2].y=planeSign[3].y=plane[2].y=plane[3].y=y2;
			using(Pen pen=new Pen(brush))
			{
				PaneCollection childPanes=m_scaleInfo.m_bHorizontal ? m_chart.Panes : null;
				foreach(Rectangle rcGrid in new PaneEnumerator(childPanes,m_scaleInfo))
				{
					// Each pane's wall quad is inset one pixel from the pane's left and right
					// edges.
					plane[0].x=plane[3].x=rcGrid.Left+1;
					plane[1].x=plane[2].x=rcGrid.Right-1;
					m_engine3D.Polygon3D(m_gx,plane,4,brush,pen);
				}
			}
			// The side wall is drawn once, after the pane loop, only in 3D, and without an outline
			// pen.
			if(IsFlag(AttributesFlags.Show3D))
			{
				m_engine3D.Plane(m_gx,planeSign,4,brush,null);
			}
		}
	}
	#endregion
}
