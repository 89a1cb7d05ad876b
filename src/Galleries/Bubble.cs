using System;
using System.Drawing;
using System.ComponentModel;
using DravoTec.NetIEClient.Internal;
//
namespace DravoTec.NetIEClient.Galleries {
	// IMPLEMENTATION - BUBBLE CHART (internal series: bubble size is given as Y values of another fake serie ;))
	/// <summary>
	/// BUBBLE GALLERY
	/// </summary>	
	public sealed class Bubble : IGalleryType, IRequiresAmbient, IPersistable
	{
		private const int MAX_BUBBLE_SIZE = 20;
		//
		private IAmbient ambient;
		private int maximumBubbleSize = MAX_BUBBLE_SIZE;
		private bool secondOfPair = false;
		//
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient=ambient;
		}
		void IPersistable.Serialize(bool bSaving, IPersistBase pb)
		{
			pb.Serialize("MaximumBubbleSize",ref maximumBubbleSize,MAX_BUBBLE_SIZE);
		}
		//
		void IGalleryType.Reset()
		{
			secondOfPair = false;
		}
		int IGalleryType.GetNumSeries(int type)
		{
			return 2;
		}
		GalleryProp IGalleryType.GetProperties(int type)
		{
			return GalleryProp.Horz | GalleryProp.Marker | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis;
		}
		object IGalleryType.GetAttr(int type, GalleryAttribute attr, object arg,PaintMarkBase pmb)
		{			
			if(attr == GalleryAttribute.DesignObject)
			{
				BubbleDesign design=new BubbleDesign();
				return design;
			}
			return null;
		}		
		void IGalleryType.Paint(int type,PaintMarkBase pmb,out int startSeries,out int endSeries)
		{
			int px, py, pz;
			double value;
			double dMin,dMax;
			bool skip;
			Rectangle p=pmb.m_rcThisPane;

			// A bubble uses two series, value and size, and Paint is called for both. secondOfPair toggles
			// on every call so that only every other call draws. The parity flips when the series
			// order is reversed.
			if (pmb.m_firstSeries < pmb.m_lastSeries)
				skip = secondOfPair;
			else if (pmb.m_firstSeries > pmb.m_lastSeries)
				skip = !secondOfPair;
			else
				skip = false;

			if (skip)
			{
				pmb.m_bPaint = false;
				startSeries=1;
				endSeries=0;
				secondOfPair = !secondOfPair;
				return;
			}

			secondOfPair = !secondOfPair;
			px = pmb.m_p3DMarker.x;
			py = pmb.m_p3DMarker.y;
			AxisX axisX;
			AxisY axisY;
			ambient.GetSeriesAxes(pmb.m_currentSeries + 1, out axisX, out axisY);
			// The size comes from the next series. If that series does not exist, the size is 0.
			if (pmb.m_currentSeries + 1 < pmb.m_scaleInfo.m_seriesCount)
				value = DataValues.ZeroIfHidden(pmb.m_scaleInfo.m_data.Y[pmb.m_currentSeries + 1, pmb.m_currentPoint]);
			else
				value = 0.0;

			int min=Math.Min(p.Width,p.Height);
			axisY.GetRange(out dMin, out dMax, true);
			// Scales the value within the Y range to a share of maximumBubbleSize percent of the
			// smaller pane side, used as a radius (hence /200). For example, a 400 px pane, the
			// default 20 and a value at the top of the range give 40. If dMin equals dMax the
			// division is by zero.
			int size=(int)(((value - dMin) / (dMax - dMin))*(maximumBubbleSize*min/200.0));

			if (pmb.m_bPaint && pmb.m_clippedFlags == 0)
			{
				pz = pmb.m_p3DMarker.z+pmb.m_zDist/2;
				// A clip region set for the marker is put back to the full region afterwards.
				if (pmb.m_regionClip != null)
					pmb.m_gx.Clip = pmb.m_regionClip;
				pmb.DrawMarker(px, py, pz, size);
				if (pmb.m_regionClip != null)
					pmb.m_gx.Clip = pmb.m_regionFull;
			}
			// The size series has already been consumed here, so the caller is told not to advance
			// to another series.
			startSeries=1;
			endSeries=0;
		}
		private void Refresh()
		{
			if(ambient != null)
				ambient.Repaint(RepaintFlags.CALC_MEDIUM);
		}
		public override string ToString()
		{
			return "Bubble";
		}
		///<summary>
		///Gets/sets the maximum bubble size as a percentage of the minimum of the width/height of the chart viewing area.<br />
		/// Default Value:20<br />
		/// <span class="cs">public int MaximumBubbleSize {get;set;}<br />
		/// <span class="vb">Public MaximumBubbleSize As Integer<br />
		/// <span >int MaximumBubbleSize {get;set;}<br />
		/// </span></span></span>
        /// </summary>
		[DefaultValue(MAX_BUBBLE_SIZE)]
        [SfxDescription("Bubble.MaximumBubbleSize")]		
		public int MaximumBubbleSize
		{
			get{return maximumBubbleSize;}
			set{maximumBubbleSize=value;Refresh();}
		}	
	}
}
