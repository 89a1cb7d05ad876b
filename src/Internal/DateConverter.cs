using System;
using System.Globalization;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Dates are held as doubles in OLE Automation form (days since 30 December 1899).
	/// </summary>
	internal static class DateConverter
	{
		public static DateTime ToDateTime(double value)
		{
			return DateTime.FromOADate(value);
		}

		public static double ToOADate(DateTime date)
		{
			return date.ToOADate();
		}

		/// <summary>Parses text that matches format exactly.</summary>
		public static bool TryParse(string text, string format, CultureInfo culture, out DateTime date)
		{
			return DateTime.TryParseExact(text, format, culture, DateTimeStyles.None, out date);
		}
	}
}
