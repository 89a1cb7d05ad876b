/*
 * Exposes a DataTable's rows one at a time through IDataProvider, walking them with a lazily
 * created row enumerator and describing columns with DataTableColumnDescriptor objects that read
 * values by column index. Assigning the DataTable property moves the three change subscriptions
 * from the old table to the new one and discards the enumerator, so the next read starts again at
 * the first row. Row deletions, row changes and column value changes on the attached table are all
 * forwarded as DataChanged events. Callers advance with MoveNext and read Current; setting
 * Position below zero restarts the walk.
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
	/// Provides the rows of a DataTable as chart data.
	/// </summary>
	public sealed class DataTableProvider : IDataProvider
	{
		DataTable dataTable;
		/// <summary>
		/// Index of the current row, or -1 before any row is visited; MoveNext raises it before
		/// moving the enumerator, so after the first successful MoveNext it is 0.
		/// </summary>
		int dataPosition;
		/// <summary>
		/// Null until first needed and after clearEnumerator; the Enumerator property creates it on
		/// demand.
		/// </summary>
		IEnumerator dataEnumerator;

		#region event handlers

		/// <summary>
		/// Created once in the constructor so setDataTable attaches and detaches the same delegate
		/// instances.
		/// </summary>
		DataRowChangeEventHandler handlerRowDeleted;
		DataColumnChangeEventHandler handlerColumnChanged;
		DataRowChangeEventHandler handlerRowChanged;

		void eventRowDeleted(object sender, DataRowChangeEventArgs e)
		{
			OnDataChanged(new DataChangedEventArgs());
		}

		void eventColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			OnDataChanged(new DataChangedEventArgs());
		}

		void eventRowChanged(object sender, DataRowChangeEventArgs e)
		{
			OnDataChanged(new DataChangedEventArgs());
		}

		/// <summary>
		/// Must run while dataTable still holds the old table, which is why the DataTable setter
		/// calls it before assigning the field; re-assigning the same table removes and then
		/// re-adds the handlers, so it stays subscribed only once.
		/// </summary>
		void setDataTable(DataTable newValue)
		{
			if (dataTable != null)
			{
				dataTable.RowDeleted -= handlerRowDeleted;
				dataTable.ColumnChanged -= handlerColumnChanged;
				dataTable.RowChanged -= handlerRowChanged;
			}

			if (newValue != null)
			{
				newValue.RowDeleted += handlerRowDeleted;
				newValue.ColumnChanged += handlerColumnChanged;
				newValue.RowChanged += handlerRowChanged;
			}
		}

		#endregion

		#region public interface

		#region construction

		public DataTableProvider()
		{
			handlerRowDeleted = new DataRowChangeEventHandler(eventRowDeleted);
			handlerColumnChanged = new DataColumnChangeEventHandler(eventColumnChanged);
			handlerRowChanged = new DataRowChangeEventHandler(eventRowChanged);

			dataPosition = -1;
		}

		public DataTableProvider(DataTable dt) : this()
		{
			DataTable = dt;
		}

		#endregion

		#region accessing data

		/// <summary>
		/// Gets or sets an interface to the data.
		/// </summary>

		public DataTable DataTable
		{
			get
			{
				return dataTable;
			}

			set
			{
				setDataTable(value);
				dataTable = value;
				clearEnumerator();
			}
		}

		object IDataProvider.Current
		{
			get
			{
				// With no rows no enumerator exists, so Current is null instead of a row.
				if (Enumerator != null)	return Enumerator.Current;
				return null;
			}
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			DataColumnCollection cols = dataTable.Columns;
			int i;
			int ncols = cols.Count;

			PropertyDescriptor[] list = new PropertyDescriptor[ncols];

			for (i=0; i < ncols; ++i) {
				// The index i is stored so each descriptor reads values by position, matching the
				// order of Columns at this moment.
				list[i] = new DataTableColumnDescriptor(cols[i], i);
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
				// A negative value drops the enumerator and resets to -1, so the next MoveNext
				// starts from the first row; non-negative values are only stored and do not move
				// the enumerator.
				if (dataPosition < 0)	clearEnumerator();
			}
		}

		int IDataProvider.Count
		{
			get
			{
				return dataTable.Rows.Count;
			}
		}

		bool IDataProvider.MoveNext()
		{
			// With an empty table no enumerator exists, so this returns false and Position stays
			// unchanged.
			if (Enumerator != null) {
				++dataPosition;

				return Enumerator.MoveNext();
			}
			return false;
		}

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
				// ChangedEvent is reported because the table's events are forwarded through
				// DataChanged.
				return DataProviderFlags.ColumnNames | DataProviderFlags.ChangedEvent;
			}
		}

		#endregion

		#region notification of changes

		event DataChangedEventHandler dataChanged;

		void OnDataChanged(DataChangedEventArgs e)
		{
			if (dataChanged != null)	dataChanged(this, e);
		}

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add              { dataChanged += value; }
			remove           { dataChanged -= value; }
		}

		#endregion

		#endregion

		#region private parts

		IEnumerator Enumerator
		{
			get
			{
				// For a table with 0 rows this stays null, and a table that gains rows later gets
				// an enumerator on the next access.
				if (dataEnumerator == null && dataTable.Rows.Count > 0) {
					dataEnumerator = dataTable.Rows.GetEnumerator();
				}

				return dataEnumerator;
			}

			set
			{
				dataEnumerator = value;
			}
		}

		void clearEnumerator()
		{
			Enumerator = null;
			dataPosition = -1;
		}

		#endregion
	}

	// wrapper for DataTable columns
	internal sealed class DataTableColumnDescriptor : BasicDescriptor
	{
		DataColumn	col;
		int			index;

		public DataTableColumnDescriptor(DataColumn c, int loc) : base(c.ColumnName)
		{
			col		= c;
			index	= loc;
		}

		public override object GetValue(object o)
		{
			// Expects a DataRow, as produced by the table's row enumerator through Current.
			DataRow row = (DataRow) o;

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
