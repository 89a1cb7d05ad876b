/*
 * A typed collection of Y axes belonging to one pane. Each axis is given that pane when the
 * collection is built, when its ambient changes, and before any item is added or assigned.
 * Position 0 cannot be displaced by Insert or removed by Remove.
 */
using System;
using System.Diagnostics;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient {
	#region AxisYCollection


	public sealed class AxisYCollection : AxisCollection,IRequiresAmbient {

		private Pane m_pane;

		#region IRequiresAmbient Members

		/// <summary>
		/// The base pass sets each item's ambient, and then the pane is reapplied to every axis.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			base.SetAmbient(ambient);
			foreach(AxisY ax in this) {
				ax.SetPane(m_pane);
			}
		}

		#endregion


		#region Construction


		internal AxisYCollection(IAmbient ambient, Pane pane) : base(ambient) {
			m_pane = pane;
			foreach(AxisY ax in this) {
				ax.SetPane(m_pane);
			}
		}

		#endregion

		public new AxisY this[int index] {
			get { return (AxisY)base[index]; }
			set { this.SetAxis(index,value); }
		}

		protected override object NewItem() {
			return new AxisY();
		}

		protected override Axis NewMainAxis() {
			return new AxisY(true);
		}

		/// <summary>
		/// RequiresAmbientCollection calls this from Add, AddRange, Insert and its indexer setter,
		/// so every axis entering the collection gets this pane.
		/// </summary>
		protected override void PrepareItemBeforeAdding(object item, int index) {
			((AxisY)item).SetPane(m_pane);
			base.PrepareItemBeforeAdding(item,index);
		}

		public void AddRange(AxisY[] items) {
			foreach(AxisY item in items) {
				this.Add(item);
			}
		}

		public new void Add(AxisY item) {
			base.Add(item);
		}

		/// <summary>
		/// An index of 0 becomes 1, as in the X collection.
		/// </summary>
		public new void Insert(int index, AxisY item) {
			if(index == 0) {
				index = 1;
			}
			base.Insert(index, item);
		}

		public new void CopyTo(AxisY[] items, int item) {
			base.CopyTo(items, item);
		}

		public new void Remove(AxisY item) {
			Debug.Assert(item.Index != 0);
			if (item.Index != 0) {
				base.Remove(item);
			}
		}

	}
	#endregion
}
