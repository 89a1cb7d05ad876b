using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Offers the items of one of the chart's collections as the values of a series property,
	/// each shown by its ToString text; the derived class picks the collection.
	/// </summary>
	public abstract class SelectionConverter : TypeConverter
	{
		protected abstract ICollection GetItems(Chart chart);

		/// <summary>
		/// The chart of the series (or other point attributes) being edited, or null.
		/// </summary>
		internal static Chart GetChart(ITypeDescriptorContext context)
		{
			PointAttributes attributes = context == null ? null : context.Instance as PointAttributes;
			return attributes == null ? null : attributes.Ambient as Chart;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return GetChart(context) != null;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Chart chart = GetChart(context);
			return new StandardValuesCollection(chart == null ? new object[0] : (ICollection)new ArrayList(GetItems(chart)));
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			Chart chart = GetChart(context);
			if (value is string && chart != null)
			{
				foreach (object item in GetItems(chart))
				{
					if (item.ToString() == (string)value)
						return item;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
