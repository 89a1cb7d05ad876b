/*
 * Exposes the marker border settings of one PointAttributes owner as an expandable nested property
 * object that stores nothing itself. Every getter and setter forwards an AttributeCode to the
 * owner's attribute store. Getters pass useDefaults true, so the owner resolves unset values; the
 * ShouldSerialize and Reset methods pass false and read null as "not set on this owner". Each
 * setter stores the value and then asks the owner to repaint, with a flag naming the part that
 * changed. For a GlobalAttributes owner, serialization compares against fixed defaults, and Reset
 * writes the owner's FallBackAttributes instead of removing codes.
 */
namespace DravoTec.NetIEClient
{
    using DravoTec.NetIEClient.Internal;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class BorderAttributes
    {
        /// <summary>
        /// Owner that holds every border value. The constructor is internal, so only this assembly
        /// creates these views. Reads always go to the owner, so they show its current state.
        /// </summary>
        private PointAttributes attributes;

        internal BorderAttributes(PointAttributes owner)
        {
            this.attributes = owner;
        }

        /// <summary>
        /// With useDefaults false, the code treats a null result as "not set on this owner". The
        /// getters cast the result of a true call straight to value types, so they depend on the
        /// owner returning a non-null value for these codes.
        /// </summary>
        private object GetValue(AttributeCode code, bool useDefaults)
        {
            return this.attributes.GetAttribute(code, useDefaults);
        }

        private void SetValue(AttributeCode code, object value)
        {
            this.attributes.SetAttribute(code, value);
        }

        private void RemoveValue(AttributeCode code)
        {
            this.attributes.RemoveAttribute(code);
        }

        private void Repaint(RepaintFlags flags)
        {
            this.attributes.Repaint(flags);
        }

        /// <summary>
        /// Text the property grid shows in the collapsed row for this nested object.
        /// </summary>
        public override string ToString()
        {
            return "Border (Markers)";
        }

        [NotifyParentProperty(true)]
        public bool Visible
        {
            get
            {
                return (bool) this.GetValue(AttributeCode.Border_Visible, true);
            }
            set
            {
                this.SetValue(AttributeCode.Border_Visible, value);
                // Visible, Color, Width and Style repaint the points collection, Effect repaints
                // the gallery, and the two hidden flags repaint the scales. A new property needs
                // the flag for the part it affects.
                this.Repaint(RepaintFlags.PointsCollection);
            }
        }

        [NotifyParentProperty(true)]
        public BorderEffect Effect
        {
            get
            {
                return (BorderEffect) this.GetValue(AttributeCode.Border_Effect, true);
            }
            set
            {
                this.SetValue(AttributeCode.Border_Effect, value);
                this.Repaint(RepaintFlags.Gallery);
            }
        }

        [NotifyParentProperty(true)]
        public Color Color
        {
            get
            {
                return (Color) this.GetValue(AttributeCode.Border_Color, true);
            }
            set
            {
                // Reads only the effect stored on this owner. If it is explicitly set to anything
                // other than None, it is overwritten with None before the color is stored, so an
                // explicit color replaces an explicit effect. An inherited effect is left as it
                // is. Example: the owner holds Effect=Dark, so setting Color stores Effect=None
                // and then the color.
                object effect = this.GetValue(AttributeCode.Border_Effect, false);
                if ((effect != null) && ((BorderEffect) effect != BorderEffect.None))
                {
                    this.SetValue(AttributeCode.Border_Effect, BorderEffect.None);
                }
                this.SetValue(AttributeCode.Border_Color, value);
                this.Repaint(RepaintFlags.PointsCollection);
            }
        }

        [NotifyParentProperty(true)]
        public short Width
        {
            get
            {
                return (short) this.GetValue(AttributeCode.Border_Width, true);
            }
            set
            {
                this.SetValue(AttributeCode.Border_Width, value);
                this.Repaint(RepaintFlags.PointsCollection);
            }
        }

        [NotifyParentProperty(true)]
        public DashStyle Style
        {
            get
            {
                return (DashStyle) this.GetValue(AttributeCode.Border_Style, true);
            }
            set
            {
                this.SetValue(AttributeCode.Border_Style, value);
                this.Repaint(RepaintFlags.PointsCollection);
            }
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so BetweenSegments and
        /// UseForLines change only from code.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool BetweenSegments
        {
            get
            {
                return (bool) this.GetValue(AttributeCode.Border_BetweenSegments, true);
            }
            set
            {
                this.SetValue(AttributeCode.Border_BetweenSegments, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseForLines
        {
            get
            {
                return (bool) this.GetValue(AttributeCode.Border_UseForLines, true);
            }
            set
            {
                this.SetValue(AttributeCode.Border_UseForLines, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVisible()
        {
            // For a global owner, Visible is written only when it differs from the default true.
            // Any other owner writes it whenever it holds its own value, even one equal to the
            // inherited value.
            if (this.attributes is GlobalAttributes)
            {
                return !this.Visible;
            }
            return (this.GetValue(AttributeCode.Border_Visible, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeEffect()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global default effect is Dark, the same value ResetColor restores.
                return (this.Effect != BorderEffect.Dark);
            }
            return (this.GetValue(AttributeCode.Border_Effect, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeColor()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global color is judged on the fallback field itself rather than through the
                // Color getter. Color.Empty there means no color was chosen.
                return !this.attributes.FallBackAttributes.border.color.IsEmpty;
            }
            return (this.GetValue(AttributeCode.Border_Color, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeWidth()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global default width is 1, so any other width is serialized.
                return (this.Width != 1);
            }
            return (this.GetValue(AttributeCode.Border_Width, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeStyle()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global default dash style is Solid.
                return (this.Style != DashStyle.Solid);
            }
            return (this.GetValue(AttributeCode.Border_Style, false) != null);
        }

        /// <summary>
        /// Resets color and effect together, undoing the effect change made by the Color setter. A
        /// global owner goes back to an empty fallback color with the Dark effect. Any other owner
        /// drops both codes, so both are inherited again.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetColor()
        {
            if (this.attributes is GlobalAttributes)
            {
                this.attributes.FallBackAttributes.border.color = Color.Empty;
                this.attributes.FallBackAttributes.borderEffect = BorderEffect.Dark;
            }
            else
            {
                this.RemoveValue(AttributeCode.Border_Color);
                this.RemoveValue(AttributeCode.Border_Effect);
            }
        }
    }
}
