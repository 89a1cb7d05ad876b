/*
 * Exposes a DataView's rows through IDataProvider, walking them with the view's own enumerator and
 * describing the underlying table's columns with DataViewColumnDescriptor objects. Assigning
 * DataView creates a fresh enumerator and sets Position to 0; setting Position to 0 again resets
 * that enumerator so MoveNext starts at the first row. No change notification is offered, so
 * DataChanged subscriptions are accepted and ignored.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.DataProviders
{
	/// <summary>
	/// Provides the rows of a DataView as chart data.
	/// </summary>
	public sealed class DataViewProvider : IDataProvider
	{
		DataView dataView;
		int dataPosition;
		IEnumerator dataEnumerator;

		#region public interface

		public DataViewProvider()
		{
		}

		public DataViewProvider(DataView dv)
		{
			DataView = dv;
		}
		#region accessing data

		/// <summary>
		/// Gets or sets an interface to the data.
		/// </summary>

		public DataView DataView
		{
			get
			{
				return dataView;
			}

			set
			{
				dataView = value;
				// Position starts at 0 here, and MoveNext never changes it.
				dataPosition = 0;
				dataEnumerator = dataView.GetEnumerator();
			}
		}

		object IDataProvider.Current
		{
			get
			{
				return dataEnumerator.Current;
			}
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			DataColumnCollection cols = dataView.Table.Columns;
			int i;
			int ncols = cols.Count;

			PropertyDescriptor[] list = new PropertyDescriptor[ncols];

			for (i=0; i < ncols; ++i) {
				list[i] = new DataViewColumnDescriptor(cols[i], i);
			}

			return new PropertyDescriptorCollection(list);
		}	


		int IDataProvider.Position
		{
			get
			{
				return dataPosition;
			}
			set
			{
				dataPosition = value;
				// Only 0 resets the enumerator; any other value is stored without moving it.
				if (dataPosition == 0)	dataEnumerator.Reset();
			}
		}

		int IDataProvider.Count
		{
			get
			{
				return dataView.Count;
			}
		}

		bool IDataProvider.MoveNext()
		{
			return dataEnumerator.MoveNext();
		}

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
				// ChangedEvent is left out because DataChanged below never raises anything.
				return DataProviderFlags.ColumnNames;
			}
		}

		#endregion

		#region notification of changes

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add              { }
			remove           { }
		}

		#endregion

		#endregion
	}
		// wrapper for DataView column
	internal sealed class DataViewColumnDescriptor : BasicDescriptor
	{
		DataColumn	col;
		int			index;

		public DataViewColumnDescriptor(DataColumn c, int loc) : base(c.ColumnName)
		{
			col		= c;
			index	= loc;
		}

		public override object GetValue(object o)
		{
			// Items come from the DataView enumerator as DataRowView; the index follows the
			// underlying table's column order.
			DataRowView row = (DataRowView) o;

			return row[index];
		}

		public override Type PropertyType
		{
			get
			{
				return col.DataType;
			}
		}
	}
}
