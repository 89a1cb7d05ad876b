/*
 * Presents the width, dash style and end caps of the lines drawn between markers for one
 * PointAttributes owner. Each property forwards to the owner's attribute store by AttributeCode,
 * and every setter repaints the points collection. Getters resolve values through the owner's
 * defaults. The ShouldSerialize methods compare a global owner against fixed defaults, and any
 * other owner by whether the code is set locally.
 */
namespace DravoTec.NetIEClient
{
    using DravoTec.NetIEClient.Internal;
    using System.ComponentModel;
    using System.Drawing.Drawing2D;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class LineAttributes
    {
        /// <summary>
        /// Owner that stores all line values. This class keeps no copies, so every read shows the
        /// owner's current state.
        /// </summary>
        private PointAttributes attributes;

        internal LineAttributes(PointAttributes owner)
        {
            this.attributes = owner;
        }

        /// <summary>
        /// With useDefaults false, a null result means the code is not set on this owner, which the
        /// ShouldSerialize methods test for.
        /// </summary>
        private object GetValue(AttributeCode code, bool useDefaults)
        {
            return this.attributes.GetAttribute(code, useDefaults);
        }

        private void SetValue(AttributeCode code, object value)
        {
            this.attributes.SetAttribute(code, value);
        }

        private void Repaint(RepaintFlags flags)
        {
            this.attributes.Repaint(flags);
        }

        /// <summary>
        /// Text shown in the property grid for the collapsed line settings.
        /// </summary>
        public override string ToString()
        {
            return "Line (Between Markers)";
        }

        [NotifyParentProperty(true)]
        public short Width
        {
            get
            {
                return (short) this.GetValue(AttributeCode.Line_Width, true);
            }
            set
            {
                this.SetValue(AttributeCode.Line_Width, value);
                this.Repaint(RepaintFlags.PointsCollection);
            }
        }

        [NotifyParentProperty(true)]
        public DashStyle Style
        {
            get
            {
                return (DashStyle) this.GetValue(AttributeCode.Line_Style, true);
            }
            set
            {
                this.SetValue(AttributeCode.Line_Style, value);
                this.Repaint(RepaintFlags.PointsCollection);
            }
        }

        /// <summary>
        /// StartCap and EndCap are hidden from the property grid and from designer serialization.
        /// They are set only from code and need no ShouldSerialize method.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public LineCap StartCap
        {
            get
            {
                return (LineCap) this.GetValue(AttributeCode.Line_StartCap, true);
            }
            set
            {
                this.SetValue(AttributeCode.Line_StartCap, value);
                this.Repaint(RepaintFlags.PointsCollection);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public LineCap EndCap
        {
            get
            {
                return (LineCap) this.GetValue(AttributeCode.Line_EndCap, true);
            }
            set
            {
                this.SetValue(AttributeCode.Line_EndCap, value);
                this.Repaint(RepaintFlags.PointsCollection);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeWidth()
        {
            // The global default line width is 2, not the border default of 1. A local owner is
            // serialized as soon as it holds its own width, even if that width equals the
            // inherited one.
            if (this.attributes is GlobalAttributes)
            {
                return (this.Width != 2);
            }
            return (this.GetValue(AttributeCode.Line_Width, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeStyle()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global default dash style is Solid, as for the border.
                return (this.Style != DashStyle.Solid);
            }
            return (this.GetValue(AttributeCode.Line_Style, false) != null);
        }
    }
}
