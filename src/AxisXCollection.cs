/*
 * A typed collection of X axes built on AxisCollection; it creates AxisX items and a main AxisX
 * and keeps position 0 out of reach of Insert and Remove.
 */
using System;
using System.Diagnostics;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient {
	#region AxxisXCollection
	public sealed class AxisXCollection : AxisCollection
	{
		#region Construction´

		

		internal AxisXCollection(IAmbient ambient)
			: base(ambient) {
		}

		#endregion

		public new AxisX this[int index] {
			get { return (AxisX)base[index]; }
			set { this.SetAxis(index, value); }
		}

		protected override object NewItem() {
			return new AxisX();
		}

		protected override Axis NewMainAxis() {
			return new AxisX(true);
		}

		/// <summary>
		/// Lays out every axis for the given pixel size with zero offsets.
		/// </summary>
		internal void PaintAxes(ScaleInfoBase scale, IGraphicsEx gx, int iPixWidth, int iPixHeight) {
			foreach(Axis axix in this) {
				axix.ApplyLayout(scale, gx, iPixWidth, iPixHeight, 0, 0);
			}
		}

		public void AddRange(AxisX[] items) {
			foreach(AxisX item in items) {
				this.Add(item);
			}
		}

		public new void Add(AxisX item) {
			base.Add(item);
		}

		/// <summary>
		/// An index of 0 is moved to 1 so nothing is inserted ahead of the first axis; a repaint
		/// follows the insert.
		/// </summary>
		public new void Insert(int index, AxisX item) {
			Debug.Assert(index != 0);
			if(index == 0) {
				index = 1;
			}
			base.Insert(index, item);
			Repaint();
		}

		public new void CopyTo(AxisX[] items, int item) {
			base.CopyTo(items, item);
		}

		/// <summary>
		/// Removing the item at index 0 is ignored, apart from the debug assertion.
		/// </summary>
		public new void Remove(AxisX item) {
			Debug.Assert(item.Index != 0);
			if (item.Index != 0) {
				base.Remove(item);
			}
		}


	}
	#endregion
}
