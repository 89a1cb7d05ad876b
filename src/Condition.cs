#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Globalization;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// <para>The Condition class represents
    /// a single extended label condition.</para>
    /// <para>A condition is verified if the value lies within the interval defined by
    /// <see cref="From" /> and <see cref="To" />, or outside of it when
    /// <see cref="Inverse" /> is set.</para>
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Condition : MarshalByRefObject, IPersistable
    {
        double from, to;
        bool fromOpen, toOpen, inverse, active;
        DataElement dataElement;
        internal IRefreshable Owner;

        public Condition()
            : this(double.NegativeInfinity, double.PositiveInfinity)
        {
        }

        internal Condition(double from, double to)
        {
            this.from = from;
            this.to = to;
            this.active = true;
            this.dataElement = DataElement.YValue;
        }

        internal Condition(IRefreshable owner)
            : this()
        {
            this.Owner = owner;
        }

        void IPersistable.Serialize(bool A_0, IPersistBase persist)
        {
            persist.Serialize("From", ref this.from, double.NegativeInfinity);
            persist.Serialize("To", ref this.to, double.PositiveInfinity);
            persist.Serialize("FromOpen", ref this.fromOpen, false);
            persist.Serialize("ToOpen", ref this.toOpen, false);
            persist.Serialize("Inverse", ref this.inverse, false);
            persist.Serialize("Active", ref this.active, true);
            this.dataElement = (DataElement)persist.Serialize("DataElement", (Enum)this.dataElement, (Enum)DataElement.YValue);
        }

        public override string ToString()
        {
            return "Condition";
        }

        /// <summary>
        /// Gets or sets a value which indicates the start value of the interval
        /// defined by this AxisCondition. In practice, this is the value at which
        /// the condition is verified.
        /// </summary>
        [SfxDescription("Condition.From")]
        [NotifyParentProperty(true)]
        [DefaultValue(double.NegativeInfinity)]
        public double From
        {
            get
            {
                return this.from;
            }
            set
            {
                this.from = value;
                this.NotifyOwner();
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates whether the <see cref="From" /> limit
        /// (the value at which the condition is verified) is open on the left: <b>true</b>
        /// means that the condition is verified at all the values greater than From
        /// (exclusive), <b>false</b> that the condition is verified at all the values
        /// greater than or equal to From (inclusive).
        /// </summary>
        [DefaultValue(false)]
        [SfxDescription("Condition.FromOpen")]
        [NotifyParentProperty(true)]
        public bool FromOpen
        {
            get
            {
                return this.fromOpen;
            }
            set
            {
                this.fromOpen = value;
                this.NotifyOwner();
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates the maximum value of the interval
        /// defined by this AxisCondition.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue(double.PositiveInfinity)]
        [SfxDescription("Condition.To")]
        public double To
        {
            get
            {
                return this.to;
            }
            set
            {
                this.to = value;
                this.NotifyOwner();
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates whether the <see cref="To" /> limit
        /// is open on the right: <b>true</b> means that the condition is verified at all the values
        /// lesser than To (exclusive), <b>false</b> that the condition is verified at all the values
        /// lesser than or equal to To (inclusive).
        /// </summary>
        [DefaultValue(false)]
        [SfxDescription("Condition.ToOpen")]
        [NotifyParentProperty(true)]
        public bool ToOpen
        {
            get
            {
                return this.toOpen;
            }
            set
            {
                this.toOpen = value;
                this.NotifyOwner();
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates whether the interval defined
        /// by the condition is inverted.
        /// </summary>
        [NotifyParentProperty(true)]
        [SfxDescription("Condition.Inverse")]
        [DefaultValue(false)]
        public bool Inverse
        {
            get
            {
                return this.inverse;
            }
            set
            {
                this.inverse = value;
                this.NotifyOwner();
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates whether the condition is active:
        /// if its value is true the condition is active.
        /// </summary>
        [DefaultValue(true)]
        [NotifyParentProperty(true)]
        [SfxDescription("Condition.Active")]
        public bool Active
        {
            get
            {
                return this.active;
            }
            set
            {
                this.active = value;
                this.NotifyOwner();
            }
        }

        /// <summary>
        /// Gets or sets the data element whose values are evaluated by the condition.
        /// </summary>
        [SfxDescription("Condition.DataElement")]
        [NotifyParentProperty(true)]
        [DefaultValue(DataElement.YValue)]
        public DataElement DataElement
        {
            get
            {
                return this.dataElement;
            }
            set
            {
                this.dataElement = value;
                this.NotifyOwner();
            }
        }

        /// <summary>
        /// Evaluates the condition on the specified value.
        /// </summary>
        /// <param name="value">Value to evaluate with this condition.</param>
        /// <returns>Returns true if the condition is verified by the value.</returns>
        public bool Evaluate(double value)
        {
            // An open limit excludes the bound itself. With the default infinite limits every
            // number except NaN passes, since comparisons with NaN are always false.
            bool aboveFrom = this.fromOpen ? (value > this.from) : (value >= this.from);
            bool belowTo = this.toOpen ? (value < this.to) : (value <= this.to);
            bool inside = aboveFrom && belowTo;
            if (this.inverse)
                return !inside;
            return inside;
        }

        void NotifyOwner()
        {
            if (this.Owner != null) this.Owner.Refresh();
        }

        internal bool EvaluateElement(IData data, int series, int point)
        {
            // An inactive condition never matches, even when Inverse is set.
            if (!this.active)
                return false;

            double value = double.NaN;
            IDataArray values;
            switch (this.dataElement)
            {
                case DataElement.YValue:
                    values = data.Y;
                    break;
                case DataElement.XValue:
                    values = data.X;
                    // For X values, the 1-based point number stands in when the X array holds no
                    // data.
                    value = point + 1;
                    break;
                case DataElement.IniValue:
                default:
                    values = data.YFrom;
                    break;
            }

            if (values.HasData)
            {
                value = values[series, point];
            }
            else if (double.IsNaN(value))
            {
                return false;
            }
            return Evaluate(value);
        }
    }
}
