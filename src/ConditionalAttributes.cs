/*
 * Holds one set of point attributes that applies to data points meeting a range condition,
 * optionally limited to a single series. The owning collection asks Matches for each series and
 * point, and this item in turn asks the owner to recalculate when Series changes or when Refresh
 * runs outside design mode. SetSource and SetIndex must be called first so that a Text change can
 * be passed on as the owner's caption at that index.
 */
using System.ComponentModel;
using System.Drawing;

using DravoTec.NetIEClient.Internal;


namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Represents a collection which contains conditional attributes
	/// </summary>
	[TypeConverter(typeof(DravoTec.NetIEClient.Internal.InstanceDescriptorConverter))]
	public class ConditionalAttributes : PointAttributes, IPersistable, IRefreshable, ILegendItem, IRequiresIndex, ITextSource
	{
		#region Fields
		private ICaptionSetter ownedByCollection;
		/// <summary>
		/// -1 means the item is not tied to a series; any other value makes Matches reject points
		/// of every other series.
		/// </summary>
		private int ownSeries;


		private Condition condition;

		private int m_seriesIndex;
		#endregion // Fields

		#region Constructors

		public ConditionalAttributes()
		{
			this.ownSeries = -1;
		}

		public ConditionalAttributes(double from, double to, Color color) : this()
		{
			this.condition = new Condition (from, to);
			this.Color = color;
		}
		#endregion // Constructors

		#region Interface Implementation

		void IPersistable.Serialize( bool save, IPersistBase pers )
		{
			SerializeAttributes( save, pers );

			pers.Serialize("Series", ref ownSeries, -1);

			// After a load, the condition that was read back gets its Owner set to this item, so
			// the two are linked again; on save, nothing is relinked.
			this.condition = (Condition) pers.Serialize("Condition", (object) this.condition, "Condition", ObjFlags.None);

			if (!save && this.condition != null)
			{
				this.condition.Owner = this;
			}
		}

		void ITextSource.SetSource(ICaptionSetter owner)
		{
			this.ownedByCollection = owner;
		}

		void IRefreshable.Refresh()
		{
			// In design mode, only the repaint below runs and the owner is not asked to
			// recalculate the points.
			if (this.Ambient != null && !this.Ambient.DesignMode)
			{
				 this.RecalculateOwner();
			}
			base.Repaint(RepaintFlags.UpdateData);
		}

		PointAttributes ILegendItem.Attributes
		{
			get
			{
				return this;
			}
		}

		void IRequiresIndex.SetIndex(int value)
		{
			this.m_seriesIndex = value;
		}
		/// <summary>
		/// The owner set through SetSource is cast to ConditionalAttributesCollection, so any other
		/// ICaptionSetter would throw InvalidCastException here; with no owner, nothing happens.
		/// </summary>
		private void RecalculateOwner()
		{
			if (this.ownedByCollection != null)
			{
				((ConditionalAttributesCollection)this.ownedByCollection).Recalculate();
			}
		}

		protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			// A Text value is also pushed to the owner as the caption at the index given by
			// SetIndex, and then stored through the base class.
			if (attributeCode == AttributeCode.Text && this.ownedByCollection != null)
			{
				this.ownedByCollection.SetCaption(this.m_seriesIndex, (string)attributeValue);
			}
			return base.SetAttribute (attributeCode, attributeValue);
		}

		/// <summary>
		/// With ownSeries 2, a point of series 1 gives false before the condition is evaluated; a
		/// missing condition also gives false.
		/// </summary>
		internal bool Matches(IData data, int series, int point)
		{
			if (this.condition == null)
			{
				return false;
			}
			if (this.ownSeries != -1 && this.ownSeries != series)
			{
				return false;
			}
			return this.condition.EvaluateElement(data, series, point);
		}

		#endregion // Interface Implementation

		#region Public Instance Properties
		[SfxDescription("ConditionalAttributes.Condition")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Condition Condition
		{
			get
			{
				// Created on first read, with this item as its refresh target, so the getter never
				// returns null.
				if (this.condition == null)
				{
					this.condition = new Condition ((IRefreshable)this);
				}
				return this.condition;
			}
		}

		[DefaultValue (-1)]
		[TypeConverter(typeof(DravoTec.NetIEClient.Internal.SeriesIndexConverter))]
		[NotifyParentProperty (true)]
		[SfxDescription("ConditionalAttributes.Series")]
		public int Series
		{
			get
			{
				return this.ownSeries;
			}
			set
			{
				// The field and the base value are set first, so the owner's recalculation sees
				// the new series.
				this.ownSeries = value;
				base.Series = value;
				this.RecalculateOwner();
			}
		}
		#endregion // Public Instance Properties

		#region Public Instance Methods
		public override string ToString()
		{
			return this.Text;
		}
		#endregion // Public Instance Methods
	}
}
