/*
 * Computes the layout and scroll state of one axis: rotated label extents, the AxisPaintInfo
 * record that positions the axis line, ticks, labels and title against the surrounding rectangles,
 * and hit detection over the axis bounds. The scroll logic shares fields: ApplyScaleRange sets
 * dataMin and baseValue, and UpdateScroll then derives scrollBarPosition, scrollLength and
 * pixelsPerUnit2 before turning them back into the visible minPixel..maxPixel window. Callers
 * therefore need the range applied before scrolling is updated.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using DravoTec.NetIEClient.Adornments;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	/// <summary>
	///	Defines the base abstract class for a single axis on either the X- or Y-axis.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		#region Methods

			/// <summary>
			/// Places a string-sized rectangle relative to an anchor at the origin. Near alignment
			/// leaves the offset at 0. For example, width 40 centred gives X=-20, and height 15
			/// centred gives Y=-15/2+1=-6 with integer division.
			/// </summary>
			private static Rectangle CalculateAlignedBounds(StringAlignment alignH,StringAlignment alignV,Size sizeString)
			{
				Rectangle rect=new Rectangle(0,0,sizeString.Width,sizeString.Height);
				switch(alignH)
				{
					case StringAlignment.Far:
						rect.X=-sizeString.Width;
						break;
					case StringAlignment.Center:
						rect.X=-sizeString.Width/2;
						break;
				}
				switch(alignV)
				{
					case StringAlignment.Far:
						rect.Y=-sizeString.Height;
						break;
					case StringAlignment.Center:
						rect.Y=-sizeString.Height/2+1;
						break;
				}
				return rect;
			}

			/// <summary>
			///	Determines the size needed by the axis labels in pixels
			///	when the labels are rotated.
			/// </summary>
			Size CalculateAxisSize(double valueBase,bool bRotated,bool bVertical,bool bDoubled,Size defaultSize)
			{
				// Unrotated labels keep the caller's size.
				if(!bRotated)
					return defaultSize;

				// The pixel span of |valueBase| becomes the label length along the axis, and
				// bDoubled doubles it.
				int absValue=(int)Math.Abs(DistanceToPixel(Math.Abs(valueBase)));
				if(bDoubled)
					absValue*=2;

				Size szReturn=new Size();
				if(bVertical)
				{
					szReturn.Width=absValue;
					szReturn.Height=defaultSize.Height;
				}
				else
				{
					szReturn.Height=absValue;
					szReturn.Width=defaultSize.Width;
				}
				// labelAngle is truncated to whole degrees.
				RotateSizeByAngle(bVertical,ref szReturn,(int)labelAngle);
				return szReturn;
			}

			/// <summary>
			/// Replaces size with the bounding box of the rectangle turned by angle, but caps the
			/// cross-axis extent. Vertical axes cap width at h/|sin| and horizontal axes cap height
			/// at h/|cos|. The 1e-13 guard skips the cap where the divisor is about zero.
			/// </summary>
			private static void RotateSizeByAngle(bool vertical,ref Size size,int angle)
			{
				if(angle==0)
					return;

				double rotation=GeometryMath.ToRadians(angle);
				double sin=Math.Abs(Math.Sin(rotation));
				double cos=Math.Abs(Math.Cos(rotation));

				if(vertical)
				{
					// For example, w=100, h=10 at 30 degrees: newWidth = 86 + 5 = 91, capped to
					// 10/0.5 = 20, and Height becomes 50 + 8 = 58.
					int newWidth=(int)(size.Width*cos+size.Height*sin);
					if(sin>1e-13)
					{
						int maxWidth=(int)(size.Height/sin);
						if(maxWidth<newWidth)
							newWidth=maxWidth;
					}
					// Projected height of the rotated box: w*|sin| + h*|cos|.
					size.Height=(int)(size.Width*sin+size.Height*cos);
					// Width is assigned last because the Height formula above still needs the
					// original width.
					size.Width=newWidth;
				}
				else
				{
					int newHeight=(int)(size.Width*sin+size.Height*cos);
					if(cos>1e-13)
					{
						int maxHeight=(int)(size.Height/cos);
						if(maxHeight<newHeight)
							newHeight=maxHeight;
					}
					// This reads the original Height, since newHeight is only stored afterwards.
					size.Width=(int)(size.Width*cos+size.Height*sin);
					size.Height=newHeight;
				}
			}

			/// <summary>
			/// Builds the per-paint geometry for the axis. arect[0..3] supply the edge the axis
			/// sits on: index 0 uses Right, 1 Bottom, 2 Left and 3 Top. arect[4] is read by
			/// ClampLabelSize.
			/// </summary>
			private AxisPaintInfo BuildPaintInfo(ScaleInfoBase sc,IGraphicsEx g,bool bSigGraf,Rectangle[] arect)
			{
				AxisPaintInfo bai=new AxisPaintInfo();
				bai.gx=g;
				bai.is3D=bSigGraf;
				bai.axisPaintRet = AxisPaint.None;
				bai.bAxis2 = axisPosition == AxisPosition.Far;

				bai.bHorz = this.IsHorizontal(sc);
				bai.scrollBarVisible = ShowsScrollBar(sc);
				// The scroll bar is embedded only for the near, first axis in 3D with the
				// ScrollBars style.
				bai.bEmbeddedScroll=bai.scrollBarVisible && bSigGraf && sc.IsStyle(ChartStyles.ScrollBars) && !bai.bAxis2 && IsFirstAxis();
				bai.nGap=sc.LogicalToPhysical(1);
				bai.nSeparation=sc.LogicalToPhysical(separation);

				// A visible scroll bar takes 8. It shifts the axis line only when it is not
				// embedded in the wall.
				int nScroll=bai.scrollBarVisible?8:0;
				int nScrollOffset=bai.bEmbeddedScroll?0:nScroll;
				int nWall=sc.LogicalToPhysical(sc.m_wallWidth);
				// 3D axes draw ticks only when there is no wall. 2D axes always use a 6-unit tick.
				if(bSigGraf)
				{
					if(bai.bEmbeddedScroll)
					{
						bai.nTick=0;
						bai.nWall=sc.LogicalToPhysical(Math.Max(sc.m_wallWidth,8));
					}
					else
					{
						bai.nWall=nWall;
						if(bai.nWall==0)
							bai.nTick=sc.LogicalToPhysical(6);
						else
							bai.nTick=0;
					}
				}
				else
				{
					bai.nWall=0;
					bai.nTick=sc.LogicalToPhysical(6);
				}

				bai.rightAligned=false;
				if(bai.bHorz)
				{
					if(bai.bAxis2)
					{
						bai.zAxis=sc.m_zWall;
						bai.nTick=-bai.nTick;
						bai.nRectangleIndex=1;
						bai.xyAxis=arect[bai.nRectangleIndex].Bottom-nScrollOffset;
					}
					else
					{
						if(sc.HasFloor)
						{
							bai.zAxis=sc.m_zSig>0?0:sc.m_zMax;
						}
						else
						{
							bai.zAxis=sc.m_zWall;
						}
						bai.nRectangleIndex=3;
						bai.xyAxis=arect[bai.nRectangleIndex].Top+nScrollOffset;
					}
				}
				else
				{
					if(bai.bAxis2)
					{
						bai.xyAxis=arect[2].Left+nScrollOffset;
						bai.nTick=-bai.nTick;
						bai.nRectangleIndex=2;
					}
					else
					{
						bai.xyAxis=arect[0].Right-nScrollOffset;
						bai.nRectangleIndex=0;
					}
					// This uses the original far flag before bAxis2 is replaced by IsFarSide. The
					// replaced value drives zAxis and iDir.
					bai.rightAligned=(bai.bAxis2!=(sc.m_zSig<0));
					bai.bAxis2=IsFarSide(sc);
					bai.zAxis=(sc.m_x3DSig>0)!=bai.bAxis2?sc.m_zMax:0;
				}
				bai.nGap=bai.nTick<0?-bai.nGap:bai.nGap;

				if(title!=null)
					bai.sizeTitle=title.GetHeight(g);
				else
					bai.sizeTitle=0;
				bai.useTwoLevels=(styles & AxisStyles.Show2Levels)!=0;

				// Clipping applies unless NotClipped is set, and only with a fixed step or custom
				// steps.
				bai.clipped=(styles & AxisStyles.NotClipped)==0
					&& (!IsAutoStep || customSteps!=null);

				bai.iDir=bai.bAxis2?-1:+1;// used for title and label alignment

				bai.pLabel=GetLabelsWithSize(g,false,out bai.szLabel);
				// The clamp runs on the unrotated size, so the percentage limits the label width
				// before rotation.
				ClampLabelSize(arect,ref bai);
				if(labelAngle!=0)
					Axis.RotateSizeByAngle(bai.bHorz,ref bai.szLabel,(int)labelAngle);

				bai.hasLabels=!bai.pLabel.IsEmpty;

				// Horizontal axes stack labels by height, vertical ones by width.
				bai.labelPixels=bai.bHorz?bai.szLabel.Height:bai.szLabel.Width;
				bai.lastLabelIndex=-1;
				bai.labelOffset=0;

				bai.paintMin=dataMin<baseValue?dataMin:baseValue;

				bai.yGap=bai.xGap=0;
				bai.gridOffset=0;
				bai.dataOffset=0;
				
				// Total space the axis needs. For example, 14-pixel labels on two levels give 28,
				// plus 8 for an embedded scroll bar gives 36, and separation, gap, tick and title
				// are then added.
				bai.adjustedSize=bai.labelPixels;
				if((styles&AxisStyles.HideText)!=0)
					bai.adjustedSize=0;
				else if((styles&AxisStyles.Show2Levels)!=0)
					bai.adjustedSize*=2;
				if(bai.bEmbeddedScroll && bai.scrollBarVisible)
					bai.adjustedSize+=8;

				bai.adjustedSize+=bai.nSeparation+Math.Abs(bai.nGap)+Math.Abs(bai.nTick)+bai.sizeTitle;

				return bai;
			}

			/// <summary>
			/// Limits the label size to the allowed percentage of the plot area.
			/// </summary>
			private void ClampLabelSize(Rectangle[] arect,ref AxisPaintInfo bai)
			{
				// 100 percent means no limit.
				if(maxSizePercentage==100)
					return;

				Rectangle rectPlot=arect[4];
				// For example, a plot 200 high at 30 percent allows 60. Only the label width is
				// narrowed.
				int nLabelSpaceMax=(bai.bHorz?rectPlot.Height:rectPlot.Width)*maxSizePercentage/100;
				if(bai.szLabel.Width>nLabelSpaceMax)
				{
					bai.szLabel.Width=nLabelSpaceMax;
					bai.clipped=(styles & AxisStyles.NotClipped)==0;
				}
				if(rectPlot.IsEmpty && Ambient!=null)
					Ambient.Repaint(repaintFlags);
			}

			internal void ApplyScaleRange(ScaleInfoBase sc)
			{
				// A scrolling first horizontal axis not driven by X data spans the point count.
				// With AutoScale and 10 points the range runs from 0.5 to 10.5, centring each
				// point in a unit slot.
				if(IsScrollEnabled() && !sc.m_bUseXData)
				{
					if(AutoScale)
						dataMin=1d;
					else
						dataMin=minValue;

					dataMin-=0.5;
					baseValue=dataMin+sc.m_pointCount;

					if((styles & AxisStyles.Inverted)!=0)
						AdornmentPainter.Swap(ref dataMin,ref baseValue);
				}
				else
				{
					dataMin=minValue;
					baseValue=maxValue;
				}
			}

			private bool HasValidRange()
			{
				// A hidden axis, or a range still holding either extreme sentinel, has nothing to
				// lay out.
				return (styles & AxisStyles.Hide)==0
					&& dataMin!=double.MaxValue && baseValue!=-1.79769313486231e+308;
			}

			private bool IsRangeReversed()
			{
				// The sentinel checks come before the plain comparison so an unset range gives a
				// fixed answer.
				if(dataMin==double.MaxValue)
					return false;
				if(dataMin==-1.79769313486231e+308)
					return true;
				return dataMin>baseValue;
			}

			/// <summary>
			/// Determines if the axis is horizontal in the graph
			/// </summary>
			protected internal bool IsHorizontal(ScaleInfoBase scaleInfo)
			{
				// The scale's horizontal flag swaps which axis counts as horizontal.
				return scaleInfo.m_bHorizontal?isVertical:!isVertical;
			}

			private bool IsScrollEnabledFor(bool useXData)
			{
				return !useXData && IsScrollEnabled();
			}

			private bool IsScrollEnabled()
			{
				// Only the first non-vertical axis can scroll.
				return !isVertical && this.IsFirstAxis();
			}

			private bool IsFarSide(ScaleInfoBase sc)
			{
				bool farSide=axisPosition == AxisPosition.Far;
				if(!IsHorizontal(sc))
				{
					// A negative z sign mirrors vertical axes, so near and far swap.
					if(sc.m_zSig<0)
						return !farSide;
				}
				return farSide;
			}
			
			/// <summary>
			/// Determines if the axis is a Y - axis.
			/// </summary>
			protected internal bool IsY()
			{return isVertical;}

			private bool IsFirstAxis()
			{
				return axisIndex==0;
			}

			internal virtual Pane GetPane()
			{return null;}

			internal bool ShouldBreakAtZero()
			{
				if((styles & AxisStyles.BreakZero)!=0)
				{
					double min,max;
					GetRange(out min,out max,true);
					// The axis breaks only when the range strictly straddles zero.
					if(min<0)
						return max>0;
				}
				return false;
			}

			private bool IsScrollRangeActive(ScaleInfoBase sc)
			{
				if((sc.m_dwTypeProp & GalleryProp.Axis)==0)
					return false;
				if(!sc.IsStyle(ChartStyles.AllowScroll) && !isScrolling)
					return false;
				// A zero pixelsPerUnit2 means the metrics pass has not computed a scroll scale.
				return pixelsPerUnit2!=0;
			}

			internal void RoundStep()
			{
				if(pixelsPerUnit>0){
					pixelsPerUnit=GeometryMath.RoundDown(pixelsPerUnit);
				}else{
					pixelsPerUnit=GeometryMath.RoundUp(pixelsPerUnit);
				}
			}

			/// <summary>
			/// nPos is the available pixel length. Non-positive space clears the scroll state, and
			/// a zero step leaves it unchanged.
			/// </summary>
			private void UpdateScrollMetrics(ScaleInfoBase sc,int nPos,bool bHoldValues)
			{
				if(bHoldValues)
					nPos-=bottomPadding+endMargin;

				if(nPos<=0)
				{
					scrollBarPosition=scrollLength=0;
					return;
				}

				double stepValue=GetEffectiveStep();
				if(stepValue==0)
					return;

				int oldLength=scrollLength;
				if(isDirty)
				{
					// When isDirty is set, the position comes from the visible window. For
					// example, with dataMin 0, step 1, minPixel 5, maxPixel 15 and baseValue 20 on
					// a linear scale, position is 5 and length is 5+5=10. nPos-8 reserves the
					// scroll bar.
					scrollBarPosition=(int)GeometryMath.RoundDown(Math.Abs((minPixel-ToLogScale(dataMin))/ToLogScale(stepValue)));
					scrollLength=scrollBarPosition+(int)GeometryMath.RoundUp(Math.Abs(ToLogScale(baseValue)-maxPixel)/ToLogScale(stepValue));
					pixelsPerUnit2=(nPos-8)/Math.Abs(maxPixel-minPixel);
				}
				else
				{
					scrollLength=CalculateLabelCount(sc,nPos,stepValue);
					scrollBarPosition=Math.Min(scrollBarPosition,scrollLength);
				}

				// Repaint only when a scroll bar appears or disappears.
				if((scrollLength==0)!=(oldLength==0))
					Repaint(repaintFlags);
			}

			private void UpdateScrollOffsets(ScaleInfoBase sc)
			{
				double stepValue=GetEffectiveStep();
				if(dataMin>baseValue) // for inverted scale
					stepValue=-stepValue;

				if(stepValue==0)
				{
					minPixel=ToLogScale(dataMin);
					maxPixel=ToLogScale(baseValue);
					return;
				}

				// This inverts the metrics. The example above returns minPixel 5 and maxPixel
				// 20-(10-5)=15.
				minPixel=ToLogScale(dataMin)+scrollBarPosition*ToLogScale(stepValue);
				maxPixel=ToLogScale(baseValue)-(scrollLength-scrollBarPosition)*ToLogScale(stepValue);

				if(IsScrollEnabledFor(sc.m_bUseXData))
					sc.ScrollDataTo((int)(minPixel-dataMin));
			}

			private double GetEffectiveStep()
			{
				// The minor step is preferred, and the major step is the fallback.
				double stepValue=Math.Abs(minorStep);
				if(stepValue==0)
					stepValue=Math.Abs(step);
				return stepValue;
			}

			internal void UpdateScroll(ScaleInfoBase sc,int nPos,bool bHoldValues)
			{
				// Metrics must run first because the offsets read scrollBarPosition and
				// scrollLength.
				UpdateScrollMetrics(sc,nPos,bHoldValues);
				UpdateScrollOffsets(sc);
			}

			private void ResetPixelRange()
			{
				maxPixel=baseValue;
				minPixel=dataMin;
			}

			private AxisPaint DetectPaintArea(SeriesPaintMark paint,ref AxisPaintInfo bai,ref AxisSection pas)
			{
				if(!bounds.Contains(paint.m_xDetect,paint.m_yDetect))
					return AxisPaint.None;

				if(title!=null)
				{
					// A hit on the title takes priority over the sections.
					Rectangle rectTitle=GetTitleRect(paint,bounds,ref bai);
					if(rectTitle.Contains(paint.m_xDetect,paint.m_yDetect))
						return AxisPaint.After;
				}

				pas=FindSection(paint,paint.m_xDetect,paint.m_yDetect);
				if(pas!=null)
					pas.isHighlightSuppressed=true;
				return AxisPaint.Detected;
			}

		#endregion
		#region Properties

			internal int Index {get{return axisIndex;}}

			/// <summary>
			/// A zero or negative step means automatic stepping.
			/// </summary>
			internal bool IsAutoStep{get{return step<=0d;}}

			/// <summary>
			/// Gets the currently used step.
			/// </summary>
			internal double CurrentStep {get {return Math.Abs(step);}}

			internal bool Zoomed
			{
				get{return isScrolling;}
			}

			internal bool CalculateScrollFromMinMax
			{
				// When true, UpdateScrollMetrics derives position from minPixel/maxPixel instead
				// of counting labels.
				get{return isDirty;}
			}

		#endregion
	}
}
