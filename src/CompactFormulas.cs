namespace DravoTec.NetIEClient
{
	using System;

	/// <summary>
	/// The CompactFormulas class holds several commonly used 
	/// compact-by formulas.
	/// </summary>
	public sealed class CompactFormulas
	{
		/// <summary>
		/// Creates a new instance of CompactFormulas
		/// </summary>
		private CompactFormulas()
		{
		}
		#region Formulas
		/// <summary>
		/// Scans the inclusive range start..end; if start is greater than end no value is read and
		/// positive infinity is returned.
		/// </summary>
		private static double GetMin(IDataArray data, 
			int series, int start, int end)
		{
			double min = Double.PositiveInfinity;
			for (int i = start; i <= end; i++)
			{
				double val = data[series, i];
				if (val < min)
					min = val;
			}
			return min;
		}

		private static double GetMax(IDataArray data,
			int series, int start, int end)
		{
			// Starts at negative infinity so any real value replaces it; an empty range returns
			// negative infinity.
			double max = Double.NegativeInfinity;
			for (int i = start; i <= end; i++)
			{
				double val = data[series, i];
				if (val > max)
					max = val;
			}
			return max;
		}

		private static double GetAverage(IDataArray data,
			int series, int start, int end)
		{
			double sum = 0;
			for (int i = start; i <= end; i++)
			{
				sum += data[series, i];
			}
			// Divides by the inclusive count, so start 4 and end 7 average four values; the casts
			// keep end - start + 1 from overflowing int.
			return sum/((double)end - (double)start + 1);
		}

		private static double GetFirst(IDataArray data,
			int series, int start, int end)
		{
			return data[series, start];
		}

		private static double GetLast(IDataArray data,
			int series, int start, int end)
		{
			return data[series, end];
		}

		/// <summary>
		/// Series 0 holds the lows and takes the minimum, series 2 holds the highs and takes the
		/// maximum, and any other series, the close, takes the last value.
		/// </summary>
		private static double GetHiLowClose(IDataArray data, 
			int series, int start, int end)
		{
			switch (series)
			{
			case 0:
				return GetMin(data, series, start, end);
			case 2:
				return GetMax(data, series, start, end);
			default:
				return GetLast(data, series, start, end);
			}
		}

		/// <summary>
		/// Series 0 takes the minimum (low), series 1 the first value (open), series 3 the maximum
		/// (high), and the rest, the close, the last value.
		/// </summary>
		private static double GetOpenHiLowClose(IDataArray data, 
			int series, int start, int end)
		{
			switch (series)
			{
				case 0:
					return GetMin(data, series, start, end);
				case 1:
					return GetFirst(data, series, start, end);
				case 3:
					return GetMax(data, series, start, end);
				default:
					return GetLast(data, series, start, end);
			}
		}
		#endregion Formulas
		/// <summary>
		/// Gets a <see cref="CompactFormulaHandler"/> object that
		/// calculates the minimum value of the chart values.
		/// </summary>
		public static CompactFormulaHandler Min
		{
			get
			{
				// Each call returns a new delegate instance over the same static method.
				return new CompactFormulaHandler(GetMin);
			}
		}

		/// <summary>
		/// Gets a <see cref="CompactFormulaHandler"/> object that 
		/// calculates the maximum value of the chart values.
		/// </summary>
		public static CompactFormulaHandler Max
		{
			get
			{
				return new CompactFormulaHandler(GetMax);
			}
		}

		/// <summary>
		/// Gets a <see cref="CompactFormulaHandler"/> object that
		/// calculates the average of the chart values.
		/// </summary>
		public static CompactFormulaHandler Average
		{
			get
			{
				return new CompactFormulaHandler(GetAverage);
			}
		}

		/// <summary>
		/// Gets a <see cref="CompactFormulaHandler"/> object that 
		/// returns the first chart value.
		/// </summary>
		public static CompactFormulaHandler First
		{
			get
			{
				return new CompactFormulaHandler(GetFirst);
			}
		}

		/// <summary>
		/// Gets a <see cref="CompactFormulaHandler"/> object that
		/// returns the last chart value.
		/// </summary>
		public static CompactFormulaHandler Last
		{
			get
			{
				return new CompactFormulaHandler(GetLast);
			}
		}

		/// <summary>
		/// Gets a <see cref="CompactFormulaHandler"/> for the 
		/// High-Low-Close Stock chart type. The Hi-Low-Close Stock
		/// chart type requires 3 series of values, the first series
		/// contains the low values, the second contains the closing values,
		/// and third series contains the high values.
		/// </summary>
		public static CompactFormulaHandler HiLowClose
		{
			get
			{
				return new CompactFormulaHandler(GetHiLowClose);
			}
		}


		/// <summary>
		/// Gets a <see cref="CompactFormulaHandler"/> for the 
		/// Open-High-Low-Close Stock chart type. The Open-High-Low-Close
		/// Stock
		/// chart type requires 4 series of values, the first series
		/// contains the low values, the second contains the opening
		/// values, the third contains the closing values, and fourth series
		/// contains the high values.
		/// </summary>
		public static CompactFormulaHandler OpenHiLowClose
		{
			get
			{
				return new CompactFormulaHandler(GetOpenHiLowClose);
			}
		}
	}
}
