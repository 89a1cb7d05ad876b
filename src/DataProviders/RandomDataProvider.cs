/*
 * Produces synthetic chart data in place of a real data source, shaped by the chart's random-data
 * style flags, its axis ranges and an optional gallery designer. The constructor fixes series and
 * point counts and the Y and X sample ranges. TransformFieldMap then builds or rewrites the field
 * map, and GetItemProperties turns it into RandomPropertyDescriptor instances. Each row is read by
 * calling MoveNext and Current, then GetValue on each descriptor, which calls back into NextValue,
 * GetLabel or ShiftDate. Those callbacks read the shared m_position, m_fieldUsage (set by the
 * caller through CurrentFieldUsage) and the designer value buffer. AxisRange supplies bounded
 * random-walk samples, or a sorted fixed sequence for X values.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.DataProviders
{
	#region Implementation

	internal partial class RandomDataProvider : DravoTec.NetIEClient.Internal.IDataProviderEx
	{
		/// <summary>
		/// Prefix for padded Value fields in column-heading mode, joined with the current field
		/// count, e.g. "CrossTabField3".
		/// </summary>
		private const string DefaultFieldName = "CrossTabField";

		private int m_series;
		private int m_points;
		/// <summary>
		/// Current row; starts at -1 so the first MoveNext moves it to row 0.
		/// </summary>
		private int m_position;

		private AxisRange m_axisY;
		private AxisRange m_axisX;

		private IGalleryDesign m_design;

		private FieldMapCollection m_fieldMap;
		private PropertyDescriptorCollection m_properties;
		/// <summary>
		/// Usage of the field being read; MoveNext resets it to Default, and NextValue uses it to
		/// pick the X or Y axis and to decide whether the designer is consulted.
		/// </summary>
		private FieldUsage m_fieldUsage;
		/// <summary>
		/// Designer output for one point group of m_designSeries values; m_currentValuesIndex is
		/// the next slot to hand out.
		/// </summary>
		private double[] m_values;
		private int m_currentValuesIndex;
		/// <summary>
		/// Display name of a ColumnHeading field; a non-empty value switches on column-heading mode
		/// (see HasColumnHeading).
		/// </summary>
		private string m_defaultFieldName;

		// Random Data
		private RandomDataStyles m_randomDataStyles;
		/// <summary>
		/// Set by the FromValues style or by any FromValue field in a supplied map; confines first
		/// Y samples to a third of the range.
		/// </summary>
		private bool m_staggered;
		/// <summary>
		/// Set when a RowHeading field names a DateTime property, so GetItemProperties reports
		/// RowHeading fields as DateTime instead of string.
		/// </summary>
		private bool m_hasDateField;
		// Series the gallery draws per point group (2 for bubbles: value and size); the designer
		// fills one group per call.
		private int m_designSeries = 1;

		public RandomDataProvider(IAmbient a_Mind, int a_Series, int a_Points, PropertyDescriptorCollection a_Properties)
		{
			m_defaultFieldName = string.Empty;

			m_series = a_Series;
			m_points = a_Points;
			m_properties = a_Properties;

			// a_Mind must be a Chart, since the cast here throws otherwise.
			m_randomDataStyles = ((Chart)a_Mind).RandomData.Style;
			m_staggered = (m_randomDataStyles & RandomDataStyles.FromValues) != 0;

			AttributesBase gSetup = a_Mind.GlobalAttributes;
			m_axisY = new AxisRange();
			m_axisY.Configure((Axis)gSetup.axisY, a_Points, false, (m_randomDataStyles & RandomDataStyles.NegativeValues) != 0);
			m_design = (IGalleryDesign)gSetup.galleryType.GetAttr(gSetup.galleryIndex, GalleryAttribute.DesignObject, 0, null);
			if (m_design != null)
			{
				// A designer can fix the series count outright; -1 means it leaves the count to
				// the gallery's group size.
				int desiredSeries = m_design.DesiredSeries;
				if (desiredSeries != -1)
					m_series = desiredSeries;
				else
				{
					int numSeries = gSetup.galleryType.GetNumSeries(gSetup.galleryIndex);
					m_designSeries = numSeries;
					// Rounds the series count up to a whole number of groups: 5 series with groups
					// of 2 gives (5 + 1) / 2 * 2 = 6.
					m_series = (m_series + numSeries - 1) / numSeries * numSeries;
				}

				// Gives the designer the Y bounds so its values match the provider's own samples.
				m_design.SetRange(m_axisY.Minimum, m_axisY.Maximum);

				int desiredPoints = m_design.DesiredPoints;
				if (desiredPoints != -1)
					m_points = desiredPoints;
			}
			// The fixed X sequence is sized by the final point count, after the designer's wish.
			m_axisX = new AxisRange();
			m_axisX.Configure((Axis)gSetup.axisX, m_points, true, (m_randomDataStyles & RandomDataStyles.NegativeValues) != 0);
			m_position = -1;
		}

		private bool HasColumnHeading
		{
			get
			{
				return !AdornmentPainter.IsNullOrEmpty(m_defaultFieldName);
			}
		}

		#region IDataProviderEx Members

		/// <summary>
		/// With no map and no random styles it returns null. With no map but item properties,
		/// float-like properties become FromValue and Value in turn when FromValues is set (only
		/// float-like properties advance the counter). Strings become Label and DateTime becomes
		/// XValue unless XValues is set. Other property types get no field.
		/// </summary>
		FieldMapCollection IDataProviderEx.TransformFieldMap(FieldMapCollection a_RequiredFieldMap)
		{
			m_fieldMap = a_RequiredFieldMap;
			if (FieldMapCollection.IsNullOrEmpty(m_fieldMap))
			{
				if (m_randomDataStyles == 0)
					return null;

				a_RequiredFieldMap = new FieldMapCollection();
				int index = 0;
				if (m_properties != null)
				{
					foreach (PropertyDescriptor propDesc in m_properties)
					{
						if (IsFloatingType(propDesc.PropertyType))
						{
							if ((m_randomDataStyles & RandomDataStyles.FromValues) != 0 && index % 2 == 0)
								a_RequiredFieldMap.Add(new FieldMap(propDesc.Name, FieldUsage.FromValue));
							else
								a_RequiredFieldMap.Add(new FieldMap(propDesc.Name, FieldUsage.Value));
							index++;
						}
						else if (propDesc.PropertyType == typeof(string))
						{
							if ((m_randomDataStyles & RandomDataStyles.XValues) == 0)
								a_RequiredFieldMap.Add(new FieldMap(propDesc.Name, FieldUsage.Label));
						}
						else if (propDesc.PropertyType == typeof(DateTime))
						{
							if ((m_randomDataStyles & RandomDataStyles.XValues) == 0)
								a_RequiredFieldMap.Add(new FieldMap(propDesc.Name, FieldUsage.XValue));
						}
					}
					return a_RequiredFieldMap;
				}

				// Without properties the map is synthesized. For 2 series with XValues, Labels and
				// FromValues it yields Field 1 (XValue), Label, Field 3 and Field 5 (FromValue),
				// Field 4 and Field 6 (Value). These match the names GetItemProperties builds for
				// the same case.
				if ((m_randomDataStyles & RandomDataStyles.XValues) != 0)
					a_RequiredFieldMap.Add(new FieldMap(FormatItemName(index++), FieldUsage.XValue));

				if ((m_randomDataStyles & RandomDataStyles.Labels) != 0)
				{
					a_RequiredFieldMap.Add(new FieldMap("Label", FieldUsage.Label));
					index++;
				}

				for (int series = 0; series < m_series; ++series)
				{
					if ((m_randomDataStyles & RandomDataStyles.FromValues) != 0)
						a_RequiredFieldMap.Add(new FieldMap(FormatItemName(index++), FieldUsage.FromValue));

					a_RequiredFieldMap.Add(new FieldMap(FormatItemName(index++), FieldUsage.Value));
				}
				return a_RequiredFieldMap;
			}

			// A supplied map is copied. ColumnHeading turns into a Value field and records its
			// display name. RowHeading turns into XValue when the property of that name is
			// DateTime, else Label, and into Label when there are no properties.
			FieldMapCollection fieldMap = new FieldMapCollection();
			foreach (FieldMap rMap in m_fieldMap)
			{
				FieldMap newMap = rMap;
				if (rMap.Usage == FieldUsage.ColumnHeading || rMap.Usage == FieldUsage.RowHeading)
				{
					newMap = new FieldMap();
					if (rMap.Usage == FieldUsage.ColumnHeading)
					{
						m_defaultFieldName = rMap.DisplayName;
						newMap.Usage = FieldUsage.Value;
					}
					else if (m_properties != null)
					{
						foreach (PropertyDescriptor pd in m_properties)
						{
							if (pd.Name == rMap.Name)
							{
								if (pd.PropertyType == typeof(DateTime))
								{
									newMap.Usage = FieldUsage.XValue;
									m_hasDateField = true;
								}
								else
									newMap.Usage = FieldUsage.Label;
								break;
							}
						}
					}
					else
						newMap.Usage = FieldUsage.Label;

					newMap.DisplayName = rMap.DisplayName;
					newMap.Name = rMap.Name;
				}
				else if (rMap.Usage == FieldUsage.FromValue)
					m_staggered = true;

				fieldMap.Add(newMap);
			}

			// Column-heading mode drops the item properties and pads the map to one field plus one
			// per series. With 3 series and 2 fields, CrossTabField2 and CrossTabField3 are added.
			if (HasColumnHeading)
			{
				m_properties = null;
				while (fieldMap.Count < m_series + 1)
					fieldMap.Add(new FieldMap(string.Format(CultureInfo.CurrentCulture, "{0}{1}", DefaultFieldName, fieldMap.Count), FieldUsage.Value));
			}
			return fieldMap;
		}

		PropertyDescriptorCollection IDataProviderEx.PostColumnItems()
		{
			if (HasColumnHeading)
			{
				// One descriptor per series, named after the column heading plus the series index,
				// e.g. "Region 0".
				PropertyDescriptor[] propDesc = new PropertyDescriptor[m_series];
				for (int index = 0; index < m_series; ++index)
				{
					propDesc[index] = new RandomPropertyDescriptor(m_defaultFieldName + " " + index, null, index);
				}
				return new PropertyDescriptorCollection(propDesc);
			}
			return null;
		}

		bool IDataProviderEx.DynamicSeriesIndex
		{
			get
			{
				return true;
			}
		}

		IDataProvider IDataProviderEx.DataProvider
		{
			get
			{
				return null;
			}
		}

		FieldUsage IDataProviderEx.CurrentFieldUsage
		{
			get
			{
				return this.m_fieldUsage;
			}
			set
			{
				this.m_fieldUsage = value;
			}
		}

		bool IDataProviderEx.ForceRandomData
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		object IDataProviderEx.GetDataSource(Chart a_Chart)
		{
			return null;
		}

		void IDataProviderEx.SetDataSource(object a_DataSource)
		{
		}

		int IDataProviderEx.Series
		{
			get
			{
				return m_series;
			}
			set
			{
				m_series = value;
				// A buffer shorter than the new series count is dropped; NextValue then allocates
				// a fresh one.
				if (m_values != null && m_values.Length < m_series)
					m_values = null;
			}
		}

		int IDataProviderEx.Points
		{
			get
			{
				return m_points;
			}
			set
			{
				m_points = value;
			}
		}

		#endregion

		#region IDataProvider Members

		/// <summary>
		/// Field count precedence: item properties, then the synthesized layout (series, doubled
		/// for FromValues, plus one each for XValues and Labels), then series + 1 in column-heading
		/// mode, else the map size.
		/// </summary>
		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			int fields;
			PropertyDescriptor[] props;
			if (m_properties != null)
				fields = m_properties.Count;
			else if (FieldMapCollection.IsNullOrEmpty(m_fieldMap))
			{
				fields = m_series;
				if ((m_randomDataStyles & RandomDataStyles.FromValues) != 0)
					fields *= 2;
				if ((m_randomDataStyles & RandomDataStyles.XValues) != 0)
					fields++;
				if ((m_randomDataStyles & RandomDataStyles.Labels) != 0)
					fields++;
			}
			else if (HasColumnHeading)
				fields = m_series + 1;
			else
				fields = m_fieldMap.Count;

			props = new PropertyDescriptor[fields];
			for (int i = 0; i < fields; ++i)
			{
				if (m_properties != null)
				{
					PropertyDescriptor p = m_properties[i];
					// Keeps each property's name and type; GetValue later converts the double
					// sample to that type.
					props[i] = new RandomPropertyDescriptor(p.Name, p.PropertyType, i);
				}
				else if (!FieldMapCollection.IsNullOrEmpty(m_fieldMap) && i < m_fieldMap.Count)
				{
					FieldMap map = m_fieldMap[i];
					Type type = typeof(double);
					FieldUsage usage = map.Usage;

					// Map fields default to double; labels report string, and row headings report
					// DateTime or string depending on m_hasDateField.
					if (usage == FieldUsage.Label || usage == FieldUsage.KeyLabel)
						type = typeof(string);
					else if (usage == FieldUsage.RowHeading)
						type = m_hasDateField ? typeof(DateTime) : typeof(string);
					props[i] = new RandomPropertyDescriptor(map.Name, type, i);
				}
				else if (!FieldMapCollection.IsNullOrEmpty(m_fieldMap) && HasColumnHeading)
					props[i] = new RandomPropertyDescriptor(string.Format(CultureInfo.CurrentCulture, "{0}{1}", DefaultFieldName, i), typeof(double), i);
				else if (i == ((m_randomDataStyles & RandomDataStyles.XValues) != 0 ? 1 : 0) && (m_randomDataStyles & RandomDataStyles.Labels) != 0)
					props[i] = new RandomPropertyDescriptor("Label", typeof(string), i);
				else
					props[i] = new RandomPropertyDescriptor(FormatItemName(i), typeof(double), i);
			}
			return new PropertyDescriptorCollection(props);
		}

		object IDataProvider.Current
		{
			get
			{
				// Starting each row at slot 0 makes the first Value field refill the designer
				// buffer. The provider itself is returned, so descriptors receive it as their
				// component.
				this.m_currentValuesIndex = 0;
				return this;
			}
		}

		int IDataProvider.Position
		{
			get
			{
				return m_position;
			}
			set
			{
				m_position = value;
			}
		}

		int IDataProvider.Count
		{
			get
			{
				return m_points;
			}
		}

		bool IDataProvider.MoveNext()
		{
			++m_position;
			// Each row starts with Default usage until the caller sets the usage for a field.
			m_fieldUsage = FieldUsage.Default;
			if (m_position >= m_points)
				return false;
			return true;
		}

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
				// Auto-scaling is always off; events are suppressed only when properties or a
				// field map exist.
				return DataProviderFlags.NoAutoScale | (this.HasData ? DataProviderFlags.NoEvents : DataProviderFlags.None);
			}
		}

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add
			{
			}
			remove
			{
			}
		}

		#endregion

		/// <summary>
		/// One-based names: index 0 gives "Field 1".
		/// </summary>
		private static string FormatItemName(int a_Index)
		{
			return string.Format(CultureInfo.InvariantCulture, "Field {0}", a_Index + 1);
		}

		#region Interface

		/// <summary>
		/// True for every type IsNumericType accepts plus double, so integer and decimal properties
		/// are treated as floating too.
		/// </summary>
		public static bool IsFloatingType(Type a_Type)
		{
			if (IsNumericType(a_Type))
				return true;
			if (a_Type.Equals(typeof(double)) || a_Type.Equals(typeof(float)))
				return true;
			return false;
		}

		/// <summary>
		/// Integer types, float and decimal count; double does not, and IsFloatingType adds it.
		/// </summary>
		public static bool IsNumericType(Type a_Type)
		{
			if (a_Type.Equals(typeof(short)) ||
				a_Type.Equals(typeof(int)) ||
				a_Type.Equals(typeof(long)) ||
				a_Type.Equals(typeof(ushort)) ||
				a_Type.Equals(typeof(uint)) ||
				a_Type.Equals(typeof(ulong)) ||
				a_Type.Equals(typeof(byte)) ||
				a_Type.Equals(typeof(sbyte)) ||
				a_Type.Equals(typeof(float))
				)
				return true;
			if (a_Type.Equals(typeof(decimal)))
				return true;
			return false;
		}

		#endregion

		private bool HasData
		{
			get
			{
				return m_properties != null || !FieldMapCollection.IsNullOrEmpty(m_fieldMap);
			}
		}

		/// <summary>
		/// Chooses the X axis for XValue fields and the Y axis otherwise, passing the row so fixed
		/// sequences index by position. Only Value fields with a designer go on to the buffer
		/// logic; all other fields get the raw sample.
		/// </summary>
		internal double NextValue(int index, double lastValue, Random rand)
		{
			double next;

			if (m_fieldUsage != FieldUsage.XValue)
				next = m_axisY.GetSample(rand, lastValue, m_position, m_staggered, m_fieldUsage == FieldUsage.FromValue);
			else
				next = m_axisX.GetSample(rand, lastValue, m_position, false, false);

			if (m_design == null || m_fieldUsage != FieldUsage.Value)
				return next;

			if (m_values == null)
				m_values = new double[m_designSeries];

			// The designer fills one group of m_designSeries values at once. Each later Value field
			// takes the next slot, and the buffer is refilled when the group wraps.
			if (m_currentValuesIndex == 0 || m_currentValuesIndex == m_values.Length)
			{
				// Slot 0 is seeded with the axis sample before the designer fills the group, so
				// the designer can derive the other slots from it.
				m_values[0] = next;
				m_design.GetRandomData(m_values, rand, index, m_series, m_position, m_points);
				m_currentValuesIndex = 0;
			}

			return m_values[m_currentValuesIndex++];
		}

		/// <summary>
		/// Prefers the designer's label for the row; otherwise it builds prefix plus the one-based
		/// row, e.g. "Label" at position 2 gives "Label 3".
		/// </summary>
		internal string GetLabel(string prefix)
		{
			string label = string.Empty;
			if (m_design != null)
				label = m_design.GetLabel(m_position);
			if (string.IsNullOrEmpty(label))
				label = prefix + " " + (m_position + 1).ToString(CultureInfo.CurrentCulture);
			return label;
		}

		internal DateTime ShiftDate(DateTime lastDate)
		{
			// On row 0 the date is moved back by the point count. With 10 points, starting from
			// today, row 0 reads today minus 9 and row 9 reads today.
			if (m_position == 0)
				lastDate = lastDate.AddDays(-m_points);
			return lastDate.AddDays(1);
		}

		#region AxisRange Type

		/// <summary>
		/// Sample range for one axis; the X instance caches a fixed, sorted value sequence on first
		/// use.
		/// </summary>
		private struct AxisRange
		{
			private double m_Minimum;
			private double m_Maximum;
			private double m_Interval;

			private bool m_FixedSequence;
			private int m_Points;

			private double[] m_FixedValues;

			public void Configure(Axis a_Axis, int a_Points, bool a_FixedSequence, bool a_Negatives)
			{
				double min = a_Axis.Min;
				double max = a_Axis.Max;
				// Auto-scaled axes or any bound at ±Double.MaxValue fall back to 0..100, or
				// -100..100 when negatives are allowed.
				if (a_Axis.AutoScale ||
					min == System.Double.MaxValue ||
					min == -System.Double.MaxValue ||
					max == System.Double.MaxValue ||
					max == -System.Double.MaxValue)
				{
					max = 100;
					min = a_Negatives ? -100 : 0;
				}
				// Reversed bounds are swapped so m_Interval is never negative.
				if (max < min)
				{
					AdornmentPainter.Swap(ref min, ref max);
				}
				m_Interval = (max - min);

				m_Maximum = max;
				m_Minimum = min;

				m_Points = a_Points;
				m_FixedSequence = a_FixedSequence;
			}

			/// <summary>
			/// Random sequences return a fresh walk step. A fixed sequence is generated once for
			/// all points, its first value pinned 1% of the span above the minimum and, unless
			/// fromValue, its last value 1% below the maximum. It is then sorted and read by row
			/// index; for 0..100 the ends are 1 and 99.
			/// </summary>
			public double GetSample(Random random, double currentValue, int index, bool staggered, bool fromValue)
			{
				if (!m_FixedSequence)
					return NextRandom(random, currentValue, staggered, fromValue);

				if (m_FixedValues == null)
				{
					m_FixedValues = new double[m_Points];
					for (int i = 0; i < m_Points; i++)
					{
						currentValue = NextRandom(random, currentValue, staggered, fromValue);
						m_FixedValues[i] = currentValue;
					}

					m_FixedValues[0] = m_Minimum + m_Interval / 100D;
					if (!fromValue)
						m_FixedValues[m_Points - 1] = m_Maximum - m_Interval / 100D;
					Array.Sort(m_FixedValues);
				}

				return m_FixedValues[index];
			}

			public double NextRandom(Random random, double currentValue, bool staggered, bool fromValue)
			{
				double next = m_Interval;
				double currentMin = m_Minimum;

				// Staggering splits the span into thirds: value fields start in the top third and
				// from-values in the bottom third, so a bar's start lies below its end.
				if (staggered)
				{
					next /= 3;
					if (!fromValue)
						currentMin = m_Minimum + next * 2;
				}

				// NaN marks the first sample of a descriptor, which is drawn uniformly within the
				// allowed band.
				if (double.IsNaN(currentValue))
					return random.NextDouble() * next + currentMin;

				// Later samples walk: two independent draws of up to a fifth of the span, one
				// added and one subtracted. With span 100, value 50, fluctuation 12 and swing 7
				// the result is 55. A step past a bound undoes the swing.
				double fluctuation = m_Interval / 5 * random.NextDouble();
				double swing = m_Interval / 5 * random.NextDouble();
				double value = currentValue + fluctuation - swing;
				if (value < m_Minimum)
					value += swing;
				else if (value > m_Maximum)
					value -= swing;
				return value;
			}

			public double Minimum
			{
				get
				{
					return m_Minimum;
				}
			}

			public double Maximum
			{
				get
				{
					return m_Maximum;
				}
			}
		}

		#endregion

		#region RandomPropertyDescriptor type

		/// <summary>
		/// Each descriptor keeps its own walk state and a Random seeded by its item number, so a
		/// given column yields the same sequence each time it is created.
		/// </summary>
		private class RandomPropertyDescriptor : DravoTec.NetIEClient.Internal.TypedDescriptor
		{
			private int m_itemNumber;
			private double m_state;
			private Random m_state_rand;
			private TypeCode typeCode;
			private DateTime m__StateTime = DateTime.Today;

			public RandomPropertyDescriptor(string name, Type type, int itemNumber)
				: base(name, type)
			{
				this.m_itemNumber = itemNumber;
				m_state = double.NaN;
				m_state_rand = new Random(itemNumber);
				typeCode = Type.GetTypeCode(PropertyType);
			}

			public override object GetValue(object component)
			{
				RandomDataProvider provider = (RandomDataProvider) component;
				TypeCode valueType = typeCode;

				// Label usage forces a string result unless the column is a DateTime.
				if (((DravoTec.NetIEClient.Internal.IDataProviderEx)provider).CurrentFieldUsage == FieldUsage.Label && valueType != TypeCode.DateTime)
					valueType = TypeCode.String;

				// Only numeric reads advance the walk, so labels and dates leave m_state
				// unchanged.
				if (valueType != TypeCode.String && valueType != TypeCode.DateTime)
					m_state = provider.NextValue(m_itemNumber, m_state, m_state_rand);

				switch (valueType)
				{
					case TypeCode.SByte:
					case TypeCode.Byte:
						return (byte) m_state;
					case TypeCode.Int16:
						return (short) m_state;
					case TypeCode.UInt16:
						return (ushort) m_state;
					case TypeCode.Int32:
						return (int) m_state;
					case TypeCode.UInt32:
						return (uint) m_state;
					case TypeCode.Int64:
						return (long) m_state;
					case TypeCode.UInt64:
						return (ulong) m_state;
					case TypeCode.Single:
						return (float) m_state;
					case TypeCode.Double:
						return m_state;
					case TypeCode.Decimal:
						return (decimal) m_state;
					case TypeCode.DateTime:
						// Each DateTime read advances the stored date by ShiftDate, so it expects
						// one read per row.
						m__StateTime = provider.ShiftDate(m__StateTime);
						return m__StateTime;
					case TypeCode.String:
						return provider.GetLabel(this.Name);
				}
				// Type codes not listed above produce null.
				return null;
			}
		}

		#endregion
	}

	#endregion
}
