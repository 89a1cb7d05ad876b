/*
 * Stores per-point attribute objects in a hashtable keyed by a series/point index pair, where
 * series -1 holds an entry shared by every series for that point. Stored entries get the
 * collection's ambient when they are added, and again whenever the collection's own ambient is
 * set. Disposing the collection disposes each stored entry. Both indexer getters create and store
 * an empty entry on first read, so reading a missing pair adds it. ApplyAttributes applies the
 * shared entry first and then the series-specific one. The IListPersist members expose each entry
 * as a pair of integer indexes, series then point.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Diagnostics;

using DravoTec.NetIEClient.Internal;

#pragma warning disable 1591

namespace DravoTec.NetIEClient {
	[DebuggerTypeProxy(typeof(PointAttributesCollection.DebugView))]
	[DebuggerDisplay("Count = {m_hashtable.Count} ({this.ToString()})")]
	public sealed class PointAttributesCollection : MarshalByRefObject, IDisposable, ICollection, IListPersist, IRequiresAmbient {
		/// <summary>
		/// Null when built with the public constructor; every repaint request is skipped until an
		/// ambient is set.
		/// </summary>
		private IAmbient _ambient;
		private Hashtable _hash;

		public PointAttributesCollection() {
			_hash = new Hashtable();
		}

		internal PointAttributesCollection(IAmbient ambient) { 
			_hash = new Hashtable();
			_ambient = ambient;
		}

		/// <summary>
		/// Passes the new ambient down to each stored value, so every value must implement
		/// IRequiresAmbient or the cast throws.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			_ambient = ambient;

			if(_hash != null) {
				IDictionaryEnumerator it = _hash.GetEnumerator();

				while(it.MoveNext()) {
					DictionaryEntry de = (DictionaryEntry)it.Current;
					((IRequiresAmbient)de.Value).SetAmbient(ambient);
				}
			}
		}

		/// <summary>
		/// Each stored value must implement IDisposable or the cast throws.
		/// </summary>
		void IDisposable.Dispose() { 
			if(_hash != null) {
				IDictionaryEnumerator it = _hash.GetEnumerator();

				while(it.MoveNext()) {
					DictionaryEntry de = (DictionaryEntry)it.Current;
					((IDisposable)de.Value).Dispose();
				}
			}
		}
		
		#region Helpers
        internal void RequestRepaint(RepaintFlags pFlag)
        {
            if (_ambient != null)
                _ambient.Repaint(pFlag);
        }

        internal bool ApplyAttributes(int series, int point, AttributesBase ab)
        {
            // The shared entry (series -1) is applied first and the series entry second. The
            // result is true if either Apply returned true; for example, true then false gives
            // true. If series is -1, the same entry is applied twice.
            SeriesPointIndex spi = new SeriesPointIndex(-1, point);
            bool applied = false;
            PointAttributes pointAttributes = (PointAttributes)_hash[spi];
            if (pointAttributes != null)
            {
                applied = pointAttributes.Apply(ab);
            }
            spi.series = series;
            pointAttributes = (PointAttributes)_hash[spi];
            if (pointAttributes != null)
            {
                applied = pointAttributes.Apply(ab) ? true : applied;
            }
            return applied;
        }

        internal PointAttributes GetAttributes(int series, int point)
        {
            SeriesPointIndex spi = new SeriesPointIndex(series, point);
            return (PointAttributes)_hash[spi];
        }

        internal void SetAttributes(int series, int point, PointAttributes attributes)
        {
            SeriesPointIndex spi = new SeriesPointIndex(series, point);
            // A null value removes the key instead of storing null. A repaint is requested in both
            // cases.
            if (attributes != null)
            {
                if (_ambient != null)
                    AmbientUtils.SetAmbient(attributes, _ambient);
                attributes.Series = series;
                attributes.Point = point;
                _hash[spi] = attributes;
            }
            else
            {
                _hash.Remove(spi);
            }
            RequestRepaint(RepaintFlags.WaitUntilCanvasModified);
        }

        internal bool RemoveAttributeFromAll(AttributeCode code)
        {
            // Counts the entries whose removal reported success and returns true only when every
            // entry did. An empty collection returns true, because 0 equals 0.
            int num = 0;
            foreach (PointAttributes attributes in _hash.Values)
            {
                if ((attributes == null) || (attributes.RemoveAttribute(code)))
                {
                    num++;
                }
            }
            return num == _hash.Count;
        }

        internal class DebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private PointAttributesCollection _collection;

            public DebugView(PointAttributesCollection collection)
            {
                this._collection = collection;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public PointEntry[] GetEntries()
            {
                Hashtable table = this._collection._hash;
                PointEntry[] entries = new PointEntry[table.Count];
                // Fills the array from the end, so entries appear in the reverse of the
                // hashtable's enumeration order.
                int index = entries.Length - 1;
                foreach (object key in table.Keys)
                {
                    entries[index] = new PointEntry(table, (SeriesPointIndex)key, (PointAttributes)table[key]);
                    index--;
                }
                return entries;
            }
        }

		#endregion
		#region ICollection
		IEnumerator IEnumerable.GetEnumerator() {
			return _hash.GetEnumerator();
		}

		void ICollection.CopyTo(Array array, int index) {
			// Copies DictionaryEntry items holding both keys and values, whereas the typed CopyTo
			// below copies only the values.
			_hash.CopyTo(array, index);
		}

		object ICollection.SyncRoot {
			get { return _hash.SyncRoot; }
		}

		bool ICollection.IsSynchronized {
			get { return _hash.IsSynchronized; }
		}

		public void CopyTo(PointAttributes[] items, int index) { 
			_hash.Values.CopyTo(items, index);
		}

		public int Count {
			get { return _hash.Count; }
		}
		#endregion
		#region IListPersist
		/// <summary>
		/// The returned count matches the two names, in the order the int[] indexes use elsewhere.
		/// </summary>
		int IListPersist.GetIndexes(out string[] indexNames) {
			indexNames = new string[2] { "series", "point" };

			return 2;
		}

		void IListPersist.SetItem(int[] indexes, object item) { 
			SetAttributes(indexes[0], indexes[1], (PointAttributes)item);
		}

		void IListPersist.EnumeratedItemToIndex(object enumeratedItem, out int[] indexes, out object item) {
			// A null item gives the index pair {0, 0} with a null item.
			if(enumeratedItem == null){
                item = null;
                indexes = new int[0x2];
				return;
			}

			DictionaryEntry de = (DictionaryEntry)enumeratedItem;
			item = de.Value;
			SeriesPointIndex spi = (SeriesPointIndex)de.Key;
			indexes = new int[2] { spi.series, spi.point };
		}

		object IListPersist.ItemFromIndex(int[] indexes) {
			return this[indexes[0], indexes[1]];
		}
		#endregion
		#region Public
		public PointAttributes this[int series, int point] {
			// A missing pair is created and stored here, so a read also triggers SetAttributes'
			// repaint request.
			get {
				SeriesPointIndex spi = new SeriesPointIndex(series, point);
				PointAttributes pa = (PointAttributes)_hash[spi];

				if(pa != null) {
					return pa;
				} else {
					pa = new PointAttributes(_ambient);
					SetAttributes(series, point, pa);
				}

				return pa;
			}

			// Requests a second, broader repaint covering canvas internals and series labels after
			// SetAttributes' own request.
			set { 
				SetAttributes(series, point, value);

				if(_ambient != null) {
					_ambient.Repaint(RepaintFlags.CanvasInternalFlags | RepaintFlags.SeriesLabelFlags);
				}
			}
		}

		/// <summary>
		/// The single index maps to series -1, the shared entry that ApplyAttributes consults for
		/// every series.
		/// </summary>
		public PointAttributes this[int point] {
			get {
				return this[-1, point];
			}

			set { 
				this[-1, point] = value;
			}
		}

		/// <summary>
		/// Empties the hashtable directly, bypassing SetAttributes, so no repaint request is made.
		/// </summary>
		public void Clear() {
			_hash.Clear();
		}
		#endregion
	}
}
