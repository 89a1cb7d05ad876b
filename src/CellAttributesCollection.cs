/*
 * Keeps a sparse table of CellAttributes keyed by SeriesPointIndex(row, column). Whole rows are
 * stored under column -1, and whole columns are looked up under row -1. MergeForPoint layers row,
 * column and cell entries for a point. The ambient is handed to every stored or created entry. The
 * IListPersist members turn table entries into two integer indexes (row, column) and back.
 */
namespace DravoTec.NetIEClient {
	using System;
	using System.Runtime.Remoting;
	using System.Collections;
	using DravoTec.NetIEClient.Internal;

	public sealed class CellAttributesCollection: MarshalByRefObject, IListPersist, IRequiresAmbient, ICollection {
		private IAmbient ambient;
		private Hashtable table;

		public CellAttributesCollection() {
			this.table = new Hashtable();
		}

		public CellAttributesCollection(IAmbient ambient): this() {
			this.ambient = ambient;
		}

		/// <summary>
		/// Reading a key that is missing creates an empty entry and stores it, so a read grows the
		/// table and the enumerated count.
		/// </summary>
		public CellAttributes this[int row, int column] {
			get {
				SeriesPointIndex spi = new SeriesPointIndex(row, column);
				CellAttributes attr = (CellAttributes)this.table[spi];
				if (attr == null) {
					attr = new CellAttributes(this.ambient);
					this.table[spi] = attr;
				}
				return attr;
			}
			set {
				SeriesPointIndex spi = new SeriesPointIndex(row, column);
				// Assigning null removes the entry.
				if (value == null) {
					this.table.Remove(spi);
				} else {
					AmbientUtils.SetAmbient(value, this.ambient);
					this.table[spi] = value;
				}
			}
		}

		public CellAttributes this[int row] {
			get {
				return this[row, -1];
			}
			set {
				this[row, -1] = value;
			}
		}


		public void Clear() {
			this.table.Clear();
		}

		internal bool MergeForPoint(CellAttributes attr, int row, int column) {
			// The order is row, then column, then cell, so a later layer wins. For example, a row
			// BackColor of Red under a cell BackColor of Blue gives Blue. The result is true if
			// any of the three entries exists.
			bool result = attr.MergeFrom((CellAttributes)this.table[new SeriesPointIndex(row, -1)]);
			result |= attr.MergeFrom((CellAttributes)this.table[new SeriesPointIndex(-1, column)]);
			result |= attr.MergeFrom((CellAttributes)this.table[new SeriesPointIndex(row, column)]);
			return result;
		}

		/// <summary>
		/// The new ambient is passed on to existing items, and the collection's own field keeps
		/// it for items created later.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
			foreach (DictionaryEntry entry in this.table) {
				((IRequiresAmbient)entry.Value).SetAmbient(ambient);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.table.GetEnumerator();
		}

		int ICollection.Count {
			get { return this.table.Count; }
		}

		void ICollection.CopyTo(Array array, int index) {
			this.table.CopyTo(array, index);
		}

		/// <summary>
		/// Copies only the values, in the Hashtable's unspecified order, without their keys.
		/// </summary>
		public void CopyTo(CellAttributes[] items, int index) {
			this.table.Values.CopyTo(items, index);
		}

		object ICollection.SyncRoot {
			get { return this.table.SyncRoot; }
		}

		bool ICollection.IsSynchronized {
			get { return this.table.IsSynchronized; }
		}

		int IListPersist.GetIndexes(out string[] names) {
			names = new string[2]{
				"row", 
				"column"
			};
			return 2;
		}

		void IListPersist.SetItem(int[] indexes, object value) {
			this[indexes[0], indexes[1]] = (CellAttributes)value;
		}

		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object value) {
			// A null item yields value null and indexes {0, 0}.
			if (item == null) {
				value = null;
				indexes = new int[2];
			} else {
				DictionaryEntry entry = (DictionaryEntry)item;
				value = entry.Value;
				SeriesPointIndex spi = (SeriesPointIndex)entry.Key;
				// series maps to row and point to column, the same order the indexer uses to build
				// the key.
				indexes = new int[2]{
										spi.series, 
										spi.point
									};
			}
		}

		/// <summary>
		/// Goes through the indexer getter, so an absent index creates and stores a new entry.
		/// </summary>
		object IListPersist.ItemFromIndex(int[] indexes) {
			return this[indexes[0], indexes[1]];
		}
	}
}
