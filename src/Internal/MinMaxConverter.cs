using System;
using System.ComponentModel;
using System.Globalization;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Converter of Axis.Min and Axis.Max: the unset markers double.MaxValue and double.MinValue
	/// show as an empty string, and an empty string sets the limit back to unset.
	/// </summary>
	public class MinMaxConverter : DoubleConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null && text.Trim().Length == 0)
				return double.MaxValue;
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is double && ((double)value == double.MaxValue || (double)value == double.MinValue))
				return string.Empty;
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
