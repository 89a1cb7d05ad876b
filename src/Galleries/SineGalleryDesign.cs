/*
 * Produces a wave-shaped sample for each series and point, scaled into the bounds last given to
 * SetRange; SetRange must come first, or both bounds stay zero and every sample is zero.
 */
using System;
using System.Resources;

namespace DravoTec.NetIEClient.Galleries {
	internal sealed class SineGalleryDesign : DravoTec.NetIEClient.Internal.IGalleryDesign
	{
		private double mRangeMin,mRangeMax;

		public SineGalleryDesign()
		{}

		void Internal.IGalleryDesign.GetRandomData(double[] zarr,Random r,int ser,int sers,int pt,int pts)
		{
			// The sin·cos product lies in [-1,1], so results span min to max; pt 0 gives sin 0,
			// which yields the midpoint.
			zarr[0] = (mRangeMin + (1.0 + Math.Sin(pt * 2 * Math.PI / (pts - 1)) * Math.Cos(((ser + 5) * 2 * Math.PI) / (pts - 1))) * (mRangeMax - mRangeMin) / 2.0);
		}

		void Internal.IGalleryDesign.SetRange(double dMin,double dMax)
		{
			mRangeMin=dMin;
			mRangeMax=dMax;
		}

		int Internal.IGalleryDesign.DesiredSeries
		{
			get{return -1;}
		}

		int Internal.IGalleryDesign.DesiredPoints
		{
			get{return -1;}
		}

		string Internal.IGalleryDesign.GetLabel(int series)
		{return null;}

	}
}
