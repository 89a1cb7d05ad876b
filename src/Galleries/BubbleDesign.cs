/*
 * Produces random design-time bubble data. SetRange stores the range midpoint as min and the full
 * span as max. For example, SetRange(0, 100) gives min 50 and max 100, so GetRandomData writes
 * values from 50 up to 100 into slot 1.
 */
using System;
using DravoTec.NetIEClient.Internal;
//
namespace DravoTec.NetIEClient.Galleries {
	// DESIGN - BUBBLE CHART
	internal sealed class BubbleDesign : IGalleryDesign
	{
		private double max, min;
		public BubbleDesign(){}
		//
		void IGalleryDesign.GetRandomData(double[] _this, Random random, int seriesIndex, int pointIndex, int seriesCount, int pointCount)
		{
			double p		=	random.NextDouble();
			double v		=	min + p * (max - min);
			_this[1]		=	v;
		}
		int IGalleryDesign.DesiredSeries
		{
			get { return -1; }
		}
		int IGalleryDesign.DesiredPoints
		{
			get { return -1; }
		}
		void IGalleryDesign.SetRange(double _min,double _max)
		{
			min		=	_min + (_max - _min) / 2;
			max		=	_max - _min;
		}
		string IGalleryDesign.GetLabel(int i)
		{
			return null;
		}
	}
}
