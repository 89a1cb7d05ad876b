/*
 * Maps each property of a chart data source to a field usage and keeps the maps in an ordered,
 * ArrayList-backed collection. FillFromSchema takes the property descriptors from the associated
 * DataSourceSettings' provider and passes them to BuildFields. BuildFields rebuilds the list,
 * classifying each descriptor by its type code and the settings' Style flags. FieldMap holds a
 * name, an optional display name and a usage, and persists them through IPersistable.
 */
using System;
using System.Collections;
using System.ComponentModel;

using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	#region FieldMapCollection

	public sealed class FieldMapCollection : ICollection
	{
		private ArrayList	list;
		private DataSourceSettings	dataSourceSettings; // the associated DataSourceSettings object
		
		internal DataSourceSettings DataSourceSettings
		{get{return dataSourceSettings;}}

		public FieldMapCollection() {list = new ArrayList();}
		public FieldMapCollection(DataSourceSettings dataSourceSettings): this() {this.dataSourceSettings = dataSourceSettings;}

		#region IList Members

		public void RemoveAt(int index) {list.RemoveAt(index);}
		public int IndexOf(FieldMap obj) {return list.IndexOf(obj);}
		public bool Contains(FieldMap item) {return list.Contains(item);}
		public void Remove(FieldMap item) {list.Remove(item);}
		public void AddRange(FieldMap[] items) {list.AddRange(items);}
		public FieldMap this[int n]{get{return (FieldMap)list[n];} set{list[n]=value;}}
		public void Add(FieldMap item) {list.Add(item);}
		public void Insert(int index, FieldMap item) {list.Insert(index, item);}
		public void CopyTo(FieldMap[] items, int index) {list.CopyTo(items, index);}
		public void FillFromSchema()	{
			// Schema filling needs both the settings and their provider; without either it throws
			// InvalidOperationException.
			if (dataSourceSettings == null || dataSourceSettings.DataProvider == null)
				throw new System.InvalidOperationException(Chart.GetResourceString("ErrNoDataSource"));
			BuildFields(dataSourceSettings.DataProvider.GetItemProperties());
		}

		/// <summary>
		/// Replaces the whole list, one map per descriptor in descriptor order, then corrects the
		/// usages in a second pass over the finished list.
		/// </summary>
		internal void BuildFields(PropertyDescriptorCollection props)	{
			int num = props.Count;
			list.Clear();
			list.Capacity = num;
			DataSourceStyles style = dataSourceSettings.Style;
			int valueCount = 0, xValueCount = 0, labelCount = 0;
			for (int index = 0; index < num; ++index) {
				PropertyDescriptor descriptor = props[index];
				FieldUsage usage = GetFieldUsage(System.Type.GetTypeCode(descriptor.PropertyType));
				// Only the first date field and the first text field keep their usage; any later
				// ones become NotUsed.
				if (usage == FieldUsage.XValue) {
					xValueCount++;
					if (xValueCount > 1)
						usage = FieldUsage.NotUsed;
				} else if (usage == FieldUsage.Label) {
					labelCount++;
					if (labelCount > 1)
						usage = FieldUsage.NotUsed;
				} else if (usage == FieldUsage.Value) {
					// ReadXValues wins over ReadYFromValues. Numeric fields are converted
					// alternately: with ReadXValues and four numeric columns, valueCount is 0, 1,
					// 2 and 3, so the first and third become XValue and the second and fourth stay
					// Value. These converted fields do not count toward the single-XValue limit.
					if ((style & DataSourceStyles.ReadXValues) != 0) {
						if ((valueCount & 1) == 0)
							usage = FieldUsage.XValue;
					} else if ((style & DataSourceStyles.ReadYFromValues) != 0) {
						if ((valueCount & 1) == 0)
							usage = FieldUsage.FromValue;
					}
					valueCount++;
				}

				FieldMap map = new FieldMap();
				map.Usage = usage;
				map.Name = descriptor.Name;
				map.DisplayName = descriptor.DisplayName;
				list.Add(map);
			}

			// With no numeric field there is nothing to plot, so every field becomes NotUsed. When
			// both a label and an x-value field survive, the label is dropped.
			if (valueCount == 0) {
				if (labelCount > 0 || xValueCount > 0) {
					foreach (FieldMap map in list)
						map.Usage = FieldUsage.NotUsed;
				}
			} else if (labelCount > 0 && xValueCount > 0) {
				foreach (FieldMap map in list) {
					if (map.Usage == FieldUsage.Label)
						map.Usage = FieldUsage.NotUsed;
				}
			}
		}

		/// <summary>
		/// Boolean and every numeric type count as values, and Char and String count as labels.
		/// DateTime depends on the DatesAsLabels flag; any other type code is unused.
		/// </summary>
		private FieldUsage GetFieldUsage(System.TypeCode typeCode) {
			switch(typeCode) {
					#region number
				case TypeCode.Boolean:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return FieldUsage.Value;
					#endregion
					#region text
				case TypeCode.Char:
				case TypeCode.String:
					return FieldUsage.Label;
					#endregion
					#region DateTime
				case TypeCode.DateTime:
					return (this.dataSourceSettings.Style & DataSourceStyles.DatesAsLabels) != 0 ? FieldUsage.Label : FieldUsage.XValue;
					#endregion
					#region default
				default:
					return FieldUsage.NotUsed;
					#endregion
			}
		}

		#endregion
		#region ICollection Members
		public int Count {get{return list.Count;}}
		public void Clear() {list.Clear();}
		/// <summary>
		/// A null collection counts as empty.
		/// </summary>
		public static bool IsNullOrEmpty(FieldMapCollection fields) {return (fields == null || fields.Count == 0);}

		void ICollection.CopyTo(System.Array array, int index) {
			list.CopyTo(array, index);
		}

		object ICollection.SyncRoot {
			get {
				return list.SyncRoot;
			}
		}

		bool ICollection.IsSynchronized {
			get {
				return list.IsSynchronized;
			}
		}
		#endregion

		IEnumerator IEnumerable.GetEnumerator()	{return list.GetEnumerator();}
	}

	#endregion

	[TypeConverter(typeof(Internal.InstanceDescriptorConverter))]
	public class FieldMap : IPersistable
	{
		string m_Name = null;
		string m_DisplayName;
		FieldUsage m_Usage = FieldUsage.NotUsed;
		
		public FieldMap()
		{
		}

		/// <summary>
		/// Leaves the display name unset, so DisplayName returns fieldName.
		/// </summary>
		public FieldMap(string fieldName, FieldUsage usage)
		{
			m_Name = fieldName;
			m_Usage = usage;
		}

        void IPersistable.Serialize(bool saving, IPersistBase persistBase)
        {
            persistBase.Serialize("Name", ref m_Name);
            persistBase.Serialize("DisplayName", ref m_DisplayName);
            // Usage is passed with FieldUsage.Default as its default, and the returned value is
            // stored back in either direction.
            m_Usage = (FieldUsage)persistBase.Serialize("Usage", (Enum)m_Usage, (Enum)FieldUsage.Default);
        }

		public String Name
		{
			get{return m_Name;}
			set{m_Name = value;}
		}

		public String DisplayName
		{
			// Falls back to Name until a display name is set; assigning null restores the
			// fallback.
			get{return m_DisplayName == null ? m_Name : m_DisplayName;}
			set{m_DisplayName = value;}
		}

		public FieldUsage Usage
		{
			get{return m_Usage;}
			set{m_Usage = value;}
		}
	}
}
