using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	///
	/// <summary>
	/// Identifies a point of a series.
	/// </summary>
	///
	public sealed class SeriesPointIndex
	{
		/// <summary>
		/// Point index.
		/// </summary>
		public int point;

		/// <summary>
		/// Series index.
		/// </summary>
		public int series;

		/// <summary>
		/// In-between flag.
		/// </summary>
		public bool inBetween;

		/// <summary>
		///	Constructor.
		/// </summary>
		///
		public SeriesPointIndex(int series, int point)
		{
			this.series = series;
			this.point = point;
		}

		///
		/// <summary>
		/// Checks for object equality.
		/// </summary>
		///
		public override bool Equals(object obj)
		{
			// Only series and point are compared; inBetween is ignored, and any other type or null
			// gives false.
			SeriesPointIndex spi = obj as SeriesPointIndex;		
			if (null == spi)
				return false;
			if (spi.series != series)
				return false;
			return spi.point == point;
		}
		///
		/// <summary>
		/// Calculates the hash value of this object.
		/// Use it with caution.
		/// </summary>
		///
		public override int GetHashCode()
		{
			// Distinct pairs can collide, e.g. (0,65535) and (1,0) both hash to 65535, and large
			// values overflow.
			return series * 65535 + point;
		}

		///
		/// <summary>
		/// Utility property.
		/// </summary>
		///
		public object SeriesInternal
		{
			get
			{
				// Any negative series index maps to InternalEnum.All; the result is boxed as
				// either an int or the enum.
				if (series >= 0)
					return series;
				return InternalEnum.All;
			}
		}
		///
		/// <summary>
		/// Serie enums.
		/// </summary>
		///
		public enum InternalEnum
		{
			/// <summary>
			/// All series
			/// </summary>
			All = 0,
		};
	}
}
