/*
 * Base class for chart item collections that wraps an ArrayList. It hands its ambient to each item
 * as the item arrives and again whenever SetAmbient runs. After every Add, AddRange, Insert,
 * RemoveAt or Clear, it repaints with the flags given at construction. With position support on,
 * IRequiresIndex items are told their position on entry and renumbered after inserts and removals.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

namespace DravoTec.NetIEClient.Internal {
	#region RequiresAmbientCollection
	[TypeConverter(typeof(ItemCollectionConverter))]
	[DebuggerDisplay("Count = {Count} ({this.ToString()})")]
	[DebuggerTypeProxy(typeof(RequiresAmbientCollection.CollectionDebugView))]
	public abstract class RequiresAmbientCollection : MarshalByRefObject, ICollection, IRequiresAmbient, IDisposable {

		private IAmbient m_ambient;
		private ArrayList m_items;
		/// <summary>
		/// When true, each IRequiresIndex item's index is kept equal to its list position.
		/// </summary>
		private bool m_bSupportPosition;
		private RepaintFlags m_repaintFlags;

		protected abstract object NewItem();

		#region Construction

		protected RequiresAmbientCollection(bool supportPosition, RepaintFlags repaintFlags)
			: this(null, supportPosition, repaintFlags) {
		}

		protected RequiresAmbientCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags) {
			m_ambient = ambient;
			m_repaintFlags = repaintFlags;
			m_items = new ArrayList();
			m_bSupportPosition = supportPosition;
		}

		#endregion

		#region IRequiresAmbient Members

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			SetAmbient(ambient);
		}

		#endregion

		protected virtual void SetAmbient(IAmbient ambient) {
			m_ambient = ambient;
			foreach(object item in this) {
				AmbientUtils.SetAmbient(item, ambient);
			}
		}

		#region ICollection Members

		void ICollection.CopyTo(Array array, int index) {
			m_items.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized {
			get { return m_items.IsSynchronized; }
		}

		object ICollection.SyncRoot {
			get { return m_items.SyncRoot; }
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return m_items.GetEnumerator();
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Each disposable item is disposed but stays in the list.
		/// </summary>
		void IDisposable.Dispose() {
			foreach(object item in m_items) {
				IDisposable disposable = item as IDisposable;
				if(disposable != null) {
					disposable.Dispose();
				}
			}
		}

		#endregion

		/// <summary>
		/// Requires the ambient to also implement IAmbientDisplay; does nothing while no ambient is
		/// set.
		/// </summary>
		protected void Repaint() {
			if(m_ambient != null) {
				((IAmbientDisplay)m_ambient).Repaint();
			}
		}

		protected void Repaint(RepaintFlags flags) {
			if(m_ambient != null) {
				m_ambient.Repaint(flags);
			}
		}

		/// <summary>
		/// Items get the current ambient, if there is one, and, with position support, their index.
		/// </summary>
		protected virtual void PrepareItemBeforeAdding(object item, int index) {
			if(m_ambient != null) {
				AmbientUtils.SetAmbient(item, m_ambient);
			}
			if(m_bSupportPosition) {
				SetItemIndex(item, index);
			}
		}

		protected object this[int index] {
			get { return m_items[index]; }
			// Replaces the item in place without repainting; the new item is prepared with the
			// slot's index.
			set {
				m_items[index] = value;
				PrepareItemBeforeAdding(value, index);
			}
		}

		protected IAmbient Ambient {
			get { return m_ambient; }
			set { m_ambient = value; }
		}

		private static void SetItemIndex(object item, int index) {
			IRequiresIndex indexed = item as IRequiresIndex;
			if(indexed != null) {
				indexed.SetIndex(index);
			}
		}

		/// <summary>
		/// An item that isn't in the list is ignored.
		/// </summary>
		protected void Remove(object item) {
			int index = m_items.IndexOf(item);
			if(index >= 0) {
				RemoveAt(index);
			}
		}

		protected void Add(object item) {
			PrepareItemBeforeAdding(item, Count);
			m_items.Add(item);
			Repaint(m_repaintFlags);
		}

		/// <summary>
		/// Indices are assigned from the current Count before the items are appended, so adding two
		/// items to a list of three numbers them 3 and 4.
		/// </summary>
		protected void AddRange(ICollection collection) {
			int index = Count;
			foreach(object item in collection) {
				PrepareItemBeforeAdding(item, index++);
			}
			m_items.AddRange(collection);
			Repaint(m_repaintFlags);
		}

		/// <summary>
		/// The item is prepared with -1 because every index from the insertion point is renumbered
		/// afterwards: inserting X at 1 into A,B gives A,X,B, with X at 1 and B at 2.
		/// </summary>
		protected void Insert(int index, object item) {
			PrepareItemBeforeAdding(item, -1);
			m_items.Insert(index, item);
			if(m_bSupportPosition) {
				for(int i = index; i < m_items.Count; i++) {
					SetItemIndex(m_items[i], i);
				}
				SetItemIndex(item, index);
			}
			Repaint(m_repaintFlags);
		}

		protected void CopyTo(object[] items, int index) {
			m_items.CopyTo(items, index);
		}

		protected void Sort(IComparer comparer) {
			m_items.Sort(comparer);
		}

		[Browsable(false)]
		public int Count {
			get { return m_items.Count; }
		}

		/// <summary>
		/// Only the list is emptied; the items keep their ambient and index.
		/// </summary>
		public virtual void Clear() {
			m_items.Clear();
			Repaint(m_repaintFlags);
		}

		/// <summary>
		/// Later items shift down and, with position support, are renumbered from the removed slot.
		/// </summary>
		public virtual void RemoveAt(int index) {
			m_items.RemoveAt(index);
			if(m_bSupportPosition) {
				for(int i = index; i < m_items.Count; i++) {
					SetItemIndex(m_items[i], i);
				}
			}
			Repaint(m_repaintFlags);
		}

		public int IndexOf(object obj) {
			return m_items.IndexOf(obj);
		}

		public bool Contains(object item) {
			return m_items.Contains(item);
		}

		/// <summary>
		/// Debugger view that shows the items as a snapshot array.
		/// </summary>
		private class CollectionDebugView {
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private RequiresAmbientCollection m_collection;

			public CollectionDebugView(RequiresAmbientCollection collection) {
				m_collection = collection;
			}

			public object[] GetItems() {
				if(m_collection.m_items == null) {
					return null;
				}
				return m_collection.m_items.ToArray();
			}
		}
	}
	#endregion
}
