/*
 * Exposes the label settings drawn at points for one PointAttributes owner as an expandable
 * property object that stores nothing itself. Every getter reads the owner's store with defaults
 * applied, and every setter stores the value under its AttributeCode and then repaints the scales.
 * The ShouldSerialize and Reset pairs tell designer serialization and the property grid which
 * values differ. For a GlobalAttributes owner, they compare with fixed defaults or inspect and
 * clear FallBackAttributes fields. For any other owner, they test or remove the locally set code,
 * so the value is inherited again. Font also falls back to the owner's ambient font and hands the
 * replaced font to AdornmentPainter.DisposeObject.
 */
namespace DravoTec.NetIEClient
{
    using DravoTec.NetIEClient.Internal;
    using System.ComponentModel;
    using System.Drawing;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class PointLabelAttributes
    {
        /// <summary>
        /// Owner holding every label value. It also supplies Ambient, which the Font getter uses as
        /// the last fallback.
        /// </summary>
        private PointAttributes attributes;

        internal PointLabelAttributes(PointAttributes owner)
        {
            this.attributes = owner;
        }

        /// <summary>
        /// With useDefaults false, null means the code is not set on this owner. The
        /// ShouldSerialize methods and the Font setter depend on that reading.
        /// </summary>
        private object GetValue(AttributeCode code, bool useDefaults)
        {
            return this.attributes.GetAttribute(code, useDefaults);
        }

        private void SetValue(AttributeCode code, object value)
        {
            this.attributes.SetAttribute(code, value);
        }

        /// <summary>
        /// Removing a code lets the owner's defaults supply the value again on the next read.
        /// </summary>
        private void RemoveValue(AttributeCode code)
        {
            this.attributes.RemoveAttribute(code);
        }

        private void Repaint(RepaintFlags flags)
        {
            this.attributes.Repaint(flags);
        }

        /// <summary>
        /// Text the property grid shows in the collapsed row for these label settings.
        /// </summary>
        public override string ToString()
        {
            return "Point Labels";
        }

        [NotifyParentProperty(true)]
        public bool Visible
        {
            get
            {
                return (bool) this.GetValue(AttributeCode.PointLabels_Visible, true);
            }
            set
            {
                // Writes through the owner directly, which has the same effect as SetValue.
                this.attributes.SetAttribute(AttributeCode.PointLabels_Visible, value);
                // Every label property repaints the scales rather than the points collection,
                // unlike the border and line settings.
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [NotifyParentProperty(true)]
        public StringAlignment Alignment
        {
            get
            {
                return (StringAlignment) this.GetValue(AttributeCode.PointLabels_Alignment, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_Alignment, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [NotifyParentProperty(true)]
        public StringAlignment LineAlignment
        {
            get
            {
                return (StringAlignment) this.GetValue(AttributeCode.PointLabels_LineAlignment, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_LineAlignment, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [NotifyParentProperty(true)]
        public short Angle
        {
            get
            {
                return (short) this.GetValue(AttributeCode.PointLabels_Angle, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_Angle, value);
                // The angle is stored exactly as given and passed on when the scales are
                // repainted.
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [NotifyParentProperty(true)]
        public Color TextColor
        {
            get
            {
                return (Color) this.GetValue(AttributeCode.PointLabels_TextColor, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_TextColor, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [NotifyParentProperty(true)]
        public Color BackColor
        {
            get
            {
                return (Color) this.GetValue(AttributeCode.PointLabels_BackColor, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_BackColor, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [NotifyParentProperty(true)]
        public Color BorderColor
        {
            get
            {
                return (Color) this.GetValue(AttributeCode.PointLabels_BorderColor, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_BorderColor, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [NotifyParentProperty(true)]
        public short BorderWidth
        {
            get
            {
                return (short) this.GetValue(AttributeCode.PointLabels_BorderWidth, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_BorderWidth, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [NotifyParentProperty(true)]
        public Font Font
        {
            get
            {
                // Unlike the other getters, this one handles a null result even with defaults
                // applied. When neither this owner nor its defaults supply a font, the owner's
                // ambient font is returned instead.
                Font font = (Font) this.GetValue(AttributeCode.PointLabels_Font, true);
                if (font == null)
                {
                    // The ambient font is returned but not stored, so each read fetches it again.
                    // The setter's disposal, which only sees locally stored values, never reaches
                    // it.
                    font = ((IAmbientDisplay) this.attributes.Ambient).AmbientFont;
                }
                return font;
            }
            set
            {
                // The previous font stored on this owner is passed to AdornmentPainter.DisposeObject before it
                // is replaced; inherited fonts are not passed because useDefaults is false.
                AdornmentPainter.DisposeObject(this.GetValue(AttributeCode.PointLabels_Font, false));
                this.SetValue(AttributeCode.PointLabels_Font, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        /// <summary>
        /// Offset, Format and RichText are hidden from the property grid and designer
        /// serialization, so they change only from code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Point Offset
        {
            get
            {
                return (Point) this.GetValue(AttributeCode.PointLabels_Offset, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_Offset, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Format
        {
            get
            {
                return (string) this.GetValue(AttributeCode.PointLabels_Format, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_Format, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool RichText
        {
            get
            {
                return (bool) this.GetValue(AttributeCode.PointLabels_RichText, true);
            }
            set
            {
                this.SetValue(AttributeCode.PointLabels_RichText, value);
                this.Repaint(RepaintFlags.Scales);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVisible()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global default here is false, so labels are serialized only when turned on.
                // This is the opposite sense of the border's Visible.
                return this.Visible;
            }
            return (this.GetValue(AttributeCode.PointLabels_Visible, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTextColor()
        {
            if (this.attributes is GlobalAttributes)
            {
                // Colors are checked on the fallback fields rather than through the getters.
                // Color.Empty there means no color was chosen.
                return !this.attributes.FallBackAttributes.pointLabels.textColor.IsEmpty;
            }
            return (this.GetValue(AttributeCode.PointLabels_TextColor, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColor()
        {
            if (this.attributes is GlobalAttributes)
            {
                return !this.attributes.FallBackAttributes.pointLabels.backColor.IsEmpty;
            }
            return (this.GetValue(AttributeCode.PointLabels_BackColor, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBorderColor()
        {
            if (this.attributes is GlobalAttributes)
            {
                return !this.attributes.FallBackAttributes.pointLabels.borderColor.IsEmpty;
            }
            return (this.GetValue(AttributeCode.PointLabels_BorderColor, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBorderWidth()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global default border width is 1. Example: BorderWidth 3 on the global owner
                // is serialized, and 1 is not.
                return (this.BorderWidth != 1);
            }
            return (this.GetValue(AttributeCode.PointLabels_BorderWidth, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFont()
        {
            if (this.attributes is GlobalAttributes)
            {
                // A global font is serialized only when a fallback font is stored, so the ambient
                // font the getter may return is never written out.
                return (this.attributes.FallBackAttributes.pointLabels.font != null);
            }
            return (this.GetValue(AttributeCode.PointLabels_Font, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeAlignment()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global default horizontal alignment is Center.
                return (this.Alignment != StringAlignment.Center);
            }
            return (this.GetValue(AttributeCode.PointLabels_Alignment, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeLineAlignment()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global default vertical alignment is Far, so labels not serialized here keep
                // that position.
                return (this.LineAlignment != StringAlignment.Far);
            }
            return (this.GetValue(AttributeCode.PointLabels_LineAlignment, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeAngle()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The global default angle is 0. Any rotation is serialized.
                return (this.Angle != 0);
            }
            return (this.GetValue(AttributeCode.PointLabels_Angle, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeOffset()
        {
            if (this.attributes is GlobalAttributes)
            {
                // The offset is compared through the getter, so Point.Empty, that is (0,0), counts
                // as the default and is not written.
                return !this.Offset.IsEmpty;
            }
            return (this.GetValue(AttributeCode.PointLabels_Offset, false) != null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetTextColor()
        {
            // Each Reset follows the same split. A global owner clears its fallback field to the
            // empty value, and any other owner removes its local code so the inherited value shows
            // again.
            if (this.attributes is GlobalAttributes)
            {
                this.attributes.FallBackAttributes.pointLabels.textColor = Color.Empty;
            }
            else
            {
                this.RemoveValue(AttributeCode.PointLabels_TextColor);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetBackColor()
        {
            if (this.attributes is GlobalAttributes)
            {
                this.attributes.FallBackAttributes.pointLabels.backColor = Color.Empty;
            }
            else
            {
                this.RemoveValue(AttributeCode.PointLabels_BackColor);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetBorderColor()
        {
            if (this.attributes is GlobalAttributes)
            {
                this.attributes.FallBackAttributes.pointLabels.borderColor = Color.Empty;
            }
            else
            {
                this.RemoveValue(AttributeCode.PointLabels_BorderColor);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetFont()
        {
            if (this.attributes is GlobalAttributes)
            {
                // With the global fallback font cleared, ShouldSerializeFont returns false for the
                // global owner.
                this.attributes.FallBackAttributes.pointLabels.font = null;
            }
            else
            {
                // Removing the local font code lets the font be inherited again, or lets the
                // getter fall back to the ambient font.
                this.RemoveValue(AttributeCode.PointLabels_Font);
            }
        }
    }
}
