using System;
using System.Drawing;

using DravoTec.NetIEClient.Internal;


namespace DravoTec.NetIEClient
{
	public class ConditionalAttributesCollection : PointAttributesAwareCollection, ILegendItemCollection, IRequiresAmbient, IPersistable
	{
		#region Fields
		private PointAttributesCollection points;
		private int suspendUpdateCount;

		private bool m_showInLegend = true;
		#endregion // Fields


		#region Constructors

		public ConditionalAttributesCollection() : this(null, null)
		{
		}

		/// <summary>
		/// The points store may be null here; BindPointAttributes sets it once an ambient is given.
		/// </summary>
		internal ConditionalAttributesCollection(IAmbient iAmbient, PointAttributesCollection points) : base(iAmbient,
			RepaintFlags.UpdateLegend | RepaintFlags.UpdateAttributes | RepaintFlags.Update3DStyle)
		{
			this.m_showInLegend = true;
			this.points = points;
		}

		#endregion // Constructors

		#region IPersistable Members
		void IPersistable.Serialize(bool save, IPersistBase pers)
		{
			this.Serialize(save);
			pers.Serialize("ShowInLegend", ref this.m_showInLegend, true);
		}
		#endregion

		#region IRequiresAmbient members
		void IRequiresAmbient.SetAmbient(IAmbient iAmbient)
		{
			base.SetAmbient (iAmbient);
			this.BindPointAttributes ();
		}
		#endregion // IRequiresAmbient members

		protected override object NewItem()
		{
			return new ConditionalAttributes();
		}

		#region ILegendItemCollection members
		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				return this.m_showInLegend;
			}
		}

		int ILegendItemCollection.CountVisible()
		{
			// Hidden legend counts as zero items; otherwise only items with non-empty text are
			// counted.
			if (!((ILegendItemCollection)this).ShowInLegend)
			{
				return 0; // none of the items shown in legend
			}
			return ((ILabelCollection)this).CountNotEmpty;
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase paint)
		{
			// A line sample is drawn only for gallery types that need a pen, and never in 3D.
			if ((paint.m_attributesThis.typeProp & GalleryProp.NeedPen) != 0)
			{
				return !paint.IsFlag(AttributesFlags.Show3D);
			}
			return false;
		}
		#endregion // ILegendItemCollection members

		#region Private Properties
		/// <summary>
		/// Suspended or empty collections do no work; SuspendUpdate calls must be balanced by
		/// ResumeUpdate.
		/// </summary>
		private bool Active
		{
			get
			{
				return this.suspendUpdateCount == 0 && this.Count > 0;

			}
		}
		#endregion // Private Properties

		#region Private Methods

		/// <summary>
		/// Applies the conditional attributes to the point given by series,points.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="e"></param>
		private void ApplyConditionalAttributes(IData data, ConditionalAttributesEventArgs e)
		{
			// First match wins: the index of the earliest matching rule is stored, so collection
			// order sets priority. With no match, e.Attributes keeps its initial value.
			ConditionalAttributes ca;

			int series = e.Series;
			int point = e.Point;

			int cai = 0;
			foreach (object current in this)
			{
				ca = (ConditionalAttributes)current;
				if (ca.Matches (data, series, point) == true)
				{
					e.Attributes = cai;
					return;
				}
				++cai;
			}
			return;
		}

		/// <summary>
		/// Applies the conditional attributes.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="series"></param>
		/// <param name="point"></param>
		internal void ApplyToPoint(IData data, int series, int point)
		{
			if (this.Active == false)
			{
				return;
			}
			ConditionalAttributesEventArgs e = new ConditionalAttributesEventArgs (series, point);
			ApplyConditionalAttributes (data, e);
			((Chart)Ambient).OnConditionalAttributes(e);

			int itemIndex = e.Attributes;
			// recompute series/point, perhaps it was changed by user
			series = e.Series;
			// The event point is turned into a storage index before writing.
			point  = data.GetPointIndex(e.Point);
			// An index outside 0..Count-1 clears the point's conditional attributes.
			if (itemIndex >= 0 && itemIndex < this.Count)
			{
				this.points[series, point] = (PointAttributes)this[itemIndex];
			}
			else
			{
				this.points[series, point] = null;
			}
		}

		private void InvalidateLegend()
		{
			this.Repaint(RepaintFlags.UpdateLegend | RepaintFlags.UpdateData);
		}
		#endregion // Private Methods

		#region Internal Properties
		public new ConditionalAttributes this[int index]
		{
			get
			{
				return (ConditionalAttributes)base[index];
			}
		}

		public bool ShowInLegend
		{
			get
			{
				return this.m_showInLegend;
			}
			set
			{
				this.m_showInLegend = value;
				this.InvalidateLegend();
			}
		}
		#endregion // Internal Properties

		#region Public Instance Methods

		public void Recalculate()
		{
			if (Active == false)
			{
				return;
			}
			if (Ambient != null && Ambient.ScaleInfo.m_data != null)
			{
				// All stored point attributes are dropped first, so points that no longer match
				// lose old styling.
				this.points.Clear();

				IData data = Ambient.ScaleInfo.m_data;
				int maxSeries = data.Series;
				int maxPoint = data.Points;

				// Every series of every point is evaluated; cost is points × series × rules.
				for (int point = 0; point < maxPoint; point++)
				{
					for (int series = 0; series < maxSeries; series++)
					{
						this.ApplyToPoint (data, series, point);
					}
				}
				if (this.m_showInLegend)
				{
					this.InvalidateLegend();
				}
				this.Repaint(RepaintFlags.UpdateData);
			}
		}

		internal void BindPointAttributes()
		{
			if (this.Ambient == null)
			{
				return;
			}
			// The store is taken from the chart, so the ambient must be a Chart.
			this.points = ((Chart)this.Ambient).Points;
		}

		public void SuspendUpdate()
		{
			++this.suspendUpdateCount;
		}

		public void ResumeUpdate()
		{
			// No lower bound is kept; an extra call makes the count negative and Active stays
			// false until balanced.
			--this.suspendUpdateCount;
		}
		#endregion // Public Instance Methods

		#region Overridden Methods
		public override void Clear()
		{
			// Clearing leaves no rules, so stored point attributes are cleared without a
			// recalculation.
			base.Clear();
			this.Repaint(RepaintFlags.UpdateLayout);
			if (this.points != null)
			{
				this.points.Clear ();
			}
		}

		public override void RemoveAt(int index)
		{
			base.RemoveAt (index);
			this.Repaint(RepaintFlags.UpdateLayout);
			if (this.points != null)
			{
				this.points.Clear ();
			}
			// When the last item is removed, Recalculate would do nothing because Active needs
			// items, so it returns early.
			if (this.Count <= 0)
			{
				return;
			}
			this.Recalculate ();
		}
		#endregion // Overridden Methods

		#region Public Instance Methods - Collection Members
		public void Remove(ConditionalAttributes item)
		{
			base.Remove (item);
			this.Repaint(RepaintFlags.UpdateLayout);
			if (this.points != null)
			{
				this.points.Clear ();
			}
			if (this.Count <= 0)
			{
				return;
			}
			this.Recalculate ();
		}

		/// <summary> Copies the elements of an array to the end of the collection.
		/// </summary>
		/// <param name="items">The items to copy.</param>
		public void AddRange(ConditionalAttributes[] items)
		{
			base.AddRange (items);
			this.Repaint(RepaintFlags.UpdateLayout);
			// Recalculate also returns early while updates are suspended.
			this.Recalculate ();
		}

		/// <summary>Adds an item to the end of the collection.
		/// </summary>
		/// <param name="item">The item to add.</param>
		public void Add(ConditionalAttributes item)
		{
			base.Add (item);
			this.Repaint(RepaintFlags.UpdateLayout);
			this.Recalculate ();
		}

		/// <summary>Inserts an element into collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The item to insert.</param>
		public void Insert( int index, ConditionalAttributes item )
		{
			base.Insert (index, item);
			this.Repaint(RepaintFlags.UpdateLayout);
			this.Recalculate ();
		}

		/// <summary>Copies the collection to a one-dimensional array.
		/// </summary>
		/// <param name="items">The one-dimensional array that is the destination of the elements copied from collection. The array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		/// <exception cref="ArgumentNullException">array is a null reference.</exception>
		/// <exception cref="ArgumentOutOfRangeException">arrayIndex is less than zero.</exception>
		/// <exception cref="ArgumentException"><para>array is multidimensional.</para>
		///		<para>-or-</para>
		///		<para>The number of elements in the collection is greater than the available space from arrayIndex to the end of array.</para>
		///	</exception>
		/// <remarks>The elements are copied to the array in the same order in which the enumerator iterates through the collection.
		/// <para>.</para></remarks>
		public void CopyTo(ConditionalAttributes[] items, int index)
		{
			base.CopyTo (items, index);
		}
		#endregion // Public Instance Methods - Collection Members
	}
}
