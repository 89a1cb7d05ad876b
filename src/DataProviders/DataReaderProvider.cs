/*
 * Presents an IDataReader as a forward-only provider whose Current is the reader itself. Columns
 * come from the reader's schema table as ReaderColumnDescriptors, which read values by ordinal
 * from whatever row the reader is on. Position and Count always report -1, and DataChanged
 * subscriptions are accepted but ignored.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.DataProviders
{
	public sealed class DataReaderProvider : IDataProvider
	{
		private IDataReader dataReader;
		private int rowIndex;

		public DataReaderProvider()
		{
			this.rowIndex = -1;
		}

		public DataReaderProvider(IDataReader dataReader)
		{
			this.dataReader = dataReader;
		}

		public IDataReader DataReader
		{
			get
			{
				return this.dataReader;
			}
			set
			{
				this.dataReader = value;
			}
		}

		object IDataProvider.Current
		{
			get
			{
				return this.dataReader;
			}
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			int index = 0;
			// The schema table has one row per result column, in ordinal order, so the loop index
			// doubles as the column ordinal passed to each descriptor.
			DataTable dataTable = this.dataReader.GetSchemaTable();
			PropertyDescriptor[] list = new PropertyDescriptor[dataTable.Rows.Count];
			foreach (DataRow dataRow in dataTable.Rows)
			{
				list[index] = new ReaderColumnDescriptor((string)dataRow["ColumnName"], index, (Type)dataRow["DataType"]);
				index++;
			}
			return new PropertyDescriptorCollection(list);
		}

		int IDataProvider.Position
		{
			get
			{
				return -1;
			}
			set
			{
			}
		}

		int IDataProvider.Count
		{
			get
			{
				return -1;
			}
		}

		bool IDataProvider.MoveNext()
		{
			this.rowIndex++;
			// Read both advances to the next row and reports whether one exists, so false marks
			// the end.
			return this.dataReader.Read();
		}

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
				return DataProviderFlags.ColumnNames;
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
	}
	/// <summary>
	/// Reads one column of the reader's current row by ordinal; the component passed in must be an
	/// IDataReader, or the cast throws.
	/// </summary>
	internal sealed class ReaderColumnDescriptor : TypedDescriptor
	{
		private int column;

		public ReaderColumnDescriptor(string sName, int nColumn, Type type) : base(sName, type)
		{
			this.column = nColumn;
		}

		public override object GetValue(object component)
		{
			IDataReader dataReader = (IDataReader)component;
			return dataReader.GetValue(this.column);
		}

	}
}
