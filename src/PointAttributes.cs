/*
 * Stores per-point chart attribute overrides in a sparse Hashtable keyed by AttributeCode, and
 * resolves unset attributes, when fallback is asked for, through the ambient's global attributes
 * or ambient defaults such as series colors and fonts. Setting a value stores it, ORs its flag
 * into the global multiMask (or keeps the flag in a delayed entry until an ambient exists) and
 * requests a repaint. SetAmbient must run after loading so delayed flags, links and saved axis
 * index pairs are resolved against the chart. Persistence writes the same table either as named
 * entries or as a count followed by code/value pairs, using a type table indexed by the code's
 * integer value.
 */
namespace DravoTec.NetIEClient
{
    using DravoTec.NetIEClient.Internal;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// The series and point indices held here feed the default color and pattern choices, the
    /// hit-test context data and the identity string.
    /// </summary>
    public class PointAttributes : MarshalByRefObject, IPersistable, IRequiresAmbient, IDisposable, IUIObject
    {
        /// <summary>
        /// Pattern cycle used when no global pattern is set: a series index of 60 yields pattern 60
        /// % 53 = 7.
        /// </summary>
        internal const int ColorCycleLength = 0x35;
        /// <summary>
        /// Holds local overrides only, and is null whenever none are stored, because
        /// RemoveAttribute drops a table once it empties. Besides real attributes it can carry a
        /// DelayedMultiMask entry with flags recorded before an ambient existed.
        /// </summary>
        private Hashtable _attributes;
        private IAmbient _ambient;
        /// <summary>
        /// Series and point indices are used for fallback resolution and identity; the public
        /// constructor sets both to -1.
        /// </summary>
        private int _series;
        private int _point;
        /// <summary>
        /// Sub-attribute objects are created on first access by their properties, with this
        /// instance passed as their owner.
        /// </summary>
        private PointLabelAttributes _pointLabels;
        private BorderAttributes _border;
        private LineAttributes _line;
        /// <summary>
        /// Value type for each AttributeCode, indexed by the code's integer value. Codes at or
        /// beyond its length get no value written or read, so the order of entries must follow the
        /// enum's order.
        /// </summary>
        private static readonly Type[] s_attributeTypes;

        static PointAttributes()
        {
            s_attributeTypes = new Type[] { typeof(BarShape), typeof(MarkerShape), typeof(short), typeof(Image), typeof(short), typeof(short), typeof(DashStyle), typeof(short), typeof(DashStyle), typeof(Color), typeof(StringAlignment), typeof(short), typeof(FillMode), typeof(BorderEffect), typeof(Color), typeof(Color), typeof(Link), typeof(short), typeof(Stacked), typeof(AxisY), typeof(AxisX), typeof(Gallery), typeof(short), typeof(bool), typeof(bool), typeof(bool), typeof(short), typeof(Color), typeof(Color), typeof(Color), typeof(short), typeof(Font), typeof(object), typeof(string), typeof(LineCap), typeof(LineCap), typeof(bool), typeof(Font), typeof(StringAlignment), typeof(Point), typeof(string), typeof(bool), typeof(bool) };
        }

        public PointAttributes()
        {
            // Both indices start at -1 here, whereas the internal constructor leaves them at zero
            // until Series and Point are assigned.
            _series = _point = -1;
        }

        internal PointAttributes(IAmbient ambient)
        {
            // Only the ambient is stored; unlike SetAmbient, no delayed flags, links or axis
            // indices are resolved here.
            _ambient = ambient;
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            SetAmbient(ambient);
        }

        /// <summary>
        /// Completes state that could not be finished without an ambient, so it must be called
        /// after loading or after attributes were set on an instance with no ambient.
        /// </summary>
        protected void SetAmbient(IAmbient ambient)
        {
            _ambient = ambient;

            // With no overrides there are no delayed flags, links or axis index pairs to resolve.
            if (_attributes == null)
                return;

            // Flags recorded by SetAttribute while there was no fallback are merged into the
            // global mask, and the placeholder entry is removed so it is not treated as an
            // attribute later.
            object obj = _attributes[AttributeCode.DelayedMultiMask];
            if (obj != null)
            {
                FallBackAttributes.multiMask |= (MultiFlag)obj;
                _attributes.Remove(AttributeCode.DelayedMultiMask);
            }

            // A stored link is bound to this point and to the ambient, which must also implement
            // ILinkHost.
            Link link = (Link)GetAttribute(AttributeCode.Link, false);
            if (link != null)
                link.Init(this, (ILinkHost)ambient);

            // After loading, axes are held as SeriesPointIndex pairs of pane and axis index; they
            // are replaced with the real AxisY from that pane, which requires the ambient to be a
            // Chart.
            SeriesPointIndex axisYIndex = GetAttribute(AttributeCode.AxisY, false) as SeriesPointIndex;
            if (axisYIndex != null)
                SetAttribute(AttributeCode.AxisY, ((Chart)_ambient).Panes[axisYIndex.series].Axes[axisYIndex.point]);
            // For the X axis only the axis index is used, because the pane part of the pair is not
            // needed to find it in AxesX.
            SeriesPointIndex axisXIndex = GetAttribute(AttributeCode.AxisX, false) as SeriesPointIndex;
            if (axisXIndex != null)
                SetAttribute(AttributeCode.AxisX, ((Chart)_ambient).AxesX[axisXIndex.point]);
        }

        protected internal IAmbient Ambient
        {
            get
            {
                return _ambient;
            }
        }

        internal AttributesBase FallBackAttributes
        {
            get
            {
                // Without an ambient there is no fallback, so ResolveAttributeValue must not be
                // reached in that state, since it dereferences this value directly.
                return _ambient == null ? null : _ambient.GlobalAttributes;
            }
        }

        protected virtual void Dispose()
        {
            if (_attributes != null)
            {
                // Every stored value is handed to AdornmentPainter.DisposeObject, including values
                // such as images and fonts; the table itself is kept.
                foreach (DictionaryEntry entry in _attributes)
                    AdornmentPainter.DisposeObject(entry.Value);
            }
        }

        void IDisposable.Dispose()
        {
            Dispose();
        }

        HitType IHitTestElement.HitType
        {
            get
            {
                return HitType.SeriesPoint;
            }
        }

        object IHitTestElement.ContextData
        {
            get
            {
                // A new pair is built on each read from the current series and point indices.
                return new SeriesPointIndex(_series, _point);
            }
        }

        object IUIObject.GetValue(UIValue value)
        {
            switch (value)
            {
                case UIValue.Series: return Series;
                case UIValue.Point: return _point;
                // Reading the Link value goes through the Link property, which creates and stores
                // a link when none exists, so this call can add an override.
                case UIValue.Link: return Link;
            }
            return null;

        }

        string IUIObject.GetString(UIString value)
        {
            if (value == UIString.Identity)
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", 'P', Series, _point);
            return null;
        }

        bool IUIObject.MouseTrack(int rop, int cop)
        {
            return false;
        }

        int IUIObject.GetCommandMenu()
        {
            return -1;
        }

        void IUIObject.OnCommandEvent(object clientData, CommandsEventArgs e, ref bool processed)
        {
        }

        /// <summary>
        /// Re-announces every local override to the global mask, for example after binary loading
        /// wrote entries straight into the table without SetAttribute.
        /// </summary>
        internal void MergeMultiMasks()
        {
            if (FallBackAttributes != null && _attributes != null)
                foreach (AttributeCode code in _attributes.Keys)
                {
                    MultiFlag flag = AttributesBase.AttributeCodeToMultiFlag(code);
                    FallBackAttributes.multiMask |= flag;
                }
        }

        /// <summary>
        /// Always returns true. A null value is treated as a request to remove the override, so the
        /// table never gets null values through this path.
        /// </summary>
        protected internal virtual bool SetAttribute(AttributeCode attributeCode, object attributeValue)
        {
            if (attributeValue == null)
            {
                RemoveAttribute(attributeCode);
                return true;
            }

            // The table is created lazily, which keeps instances without overrides cheap and lets
            // RemoveAttribute return to the null state.
            if (_attributes == null)
                _attributes = new Hashtable();

            _attributes[attributeCode] = attributeValue;
            // The flag tells the global attributes that at least one point overrides this
            // attribute.
            MultiFlag mflag = AttributesBase.AttributeCodeToMultiFlag(attributeCode);

            if (FallBackAttributes != null)
                FallBackAttributes.multiMask |= mflag;
            else
            {
                // With no fallback yet, flags accumulate in a DelayedMultiMask entry in the same
                // table; setting BarShape and then Color without an ambient stores both flags
                // there until SetAmbient merges them.
                object obj = _attributes[AttributeCode.DelayedMultiMask];
                if (obj != null)
                    mflag |= (MultiFlag)obj;
                _attributes[AttributeCode.DelayedMultiMask] = mflag;
            }
            // Repaint does nothing when there is no ambient, so setting values on a detached
            // instance is allowed.
            Repaint(RepaintFlags.RepaintAttributes);

            return true;
        }

        /// <summary>
        /// Returns the local override if present; otherwise, only when fallback is true, the value
        /// resolved from global attributes for this instance's series and point. With fallback
        /// false, null means no local override.
        /// </summary>
        protected internal virtual object GetAttribute(AttributeCode attributeCode, bool fallback)
        {
            object o = null;
            if (_attributes != null)
                o = _attributes[attributeCode];
            if (fallback && o == null)
                return ResolveAttributeValue(attributeCode, _series, _point, this);
            return o;
        }

        /// <summary>
        /// Returns true when no overrides remain afterwards, including when there were none, and
        /// false while other entries are still stored. Removing does not clear flags already set in
        /// the global mask and does not repaint.
        /// </summary>
        protected internal virtual bool RemoveAttribute(AttributeCode attributeCode)
        {
            if (_attributes != null)
            {
                _attributes.Remove(attributeCode);
                // Dropping the emptied table keeps null as the single representation of no
                // overrides.
                if (_attributes.Count == 0)
                {
                    _attributes = null;
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Computes the inherited value for one attribute. Some attributes get ambient-derived
        /// defaults when the global value is empty, and the rest are read from the global
        /// attributes directly. Both an ambient and global attributes are required.
        /// </summary>
        internal object ResolveAttributeValue(AttributeCode attributeCode, int serie, int point, IUIObject uiObject)
        {
            object o = null;
            switch (attributeCode)
            {
                // A null global label font falls back to the ambient's font; the marker font case
                // below works the same way.
                case AttributeCode.PointLabels_Font:
                    o = FallBackAttributes.pointLabels.font;
                    if (o == null)
                        o = ((IAmbientDisplay)_ambient).AmbientFont;
                    break;
                case AttributeCode.Color:
                    Color c = FallBackAttributes.color;
                    // An empty global color picks a default series color, indexed by point in
                    // one-series or each-bar charts and by series otherwise: series 1, point 3
                    // with EachBar set uses color 3.
                    if (c.IsEmpty)
                        o = _ambient.GetDefaultSeriesColor(IsSingleSeriesOrEachBar() ? point : serie);
                    else
                        o = c;
                    break;
                case AttributeCode.MarkerFont:
                    o = FallBackAttributes.markerFont;
                    if (o == null)
                        o = ((IAmbientDisplay)_ambient).AmbientFont;
                    break;
                case AttributeCode.Border_Color:
                    Color c2 = FallBackAttributes.border.color;
                    if (c2.IsEmpty)
                        o = ((IAmbientDisplay)_ambient).GetElementColor(ElementColor.TitleBackColor);
                    else
                        o = c2;
                    break;
                case AttributeCode.Pattern:
                    HatchStyle patt = FallBackAttributes.pattern;
                    // A non-negative global pattern applies to every point; a negative one means
                    // each series cycles through the patterns by its index. The result is boxed as
                    // short, which the Pattern getter relies on.
                    if ((int)patt >= 0)
                        o = (short)patt;
                    else
                        o = (short)(serie % ColorCycleLength);
                    break;
                case AttributeCode.AlternateColor:
                    Color alt = FallBackAttributes.alternateColor;
                    if (alt.IsEmpty)
                    {
                        // The default alternate color is the opposite border-effect color derived
                        // from the same default series color that the Color case would pick.
                        Color c3 = _ambient.GetDefaultSeriesColor(IsSingleSeriesOrEachBar() ? point : serie);
                        o = AdornmentPainter.GetBorderEffectColor(BorderEffect.Opposite, c3);
                    }
                    else
                        o = alt;
                    break;
                case AttributeCode.PointLabels_TextColor:
                    Color tc = FallBackAttributes.pointLabels.textColor;
                    if (tc.IsEmpty)
                        o = ((IAmbientDisplay)_ambient).GetElementColor(ElementColor.TitleTextColor);
                    else
                        o = tc;
                    break;

                // The link is created or bound for the requesting object but not stored here; only
                // the Link property stores it.
                case AttributeCode.Link:
                    o = GetLink(uiObject, FallBackAttributes.link);
                    break;
                default:
                    // All other codes take the global value as is, with no ambient-derived
                    // default.
                    o = FallBackAttributes.GetAttribute(attributeCode);
                    break;
            }
            return o;
        }

        /// <summary>
        /// True when the gallery type supports a single series or the global flags ask for a
        /// separate color on each bar; in both cases defaults are chosen per point instead of per
        /// series.
        /// </summary>
        internal bool IsSingleSeriesOrEachBar()
        {
            return (FallBackAttributes.typeProp & GalleryProp.OneSeries) != 0 || (FallBackAttributes.flags & AttributesFlags.EachBar) != 0;
        }

        private Link GetLink(IUIObject uiObject, Link link)
        {
            // With no global link a fresh link is made; its event setting comes from the ambient
            // and is false when there is none.
            if (link == null)
                return new Link(uiObject, (ILinkHost)_ambient, _ambient != null ? _ambient.HasEvent : false);

            // A global link is bound to this object rather than used directly.
            return link.Bind(uiObject, (ILinkHost)_ambient);
        }

        /// <summary>
        /// Copies every local override onto the target, marks each one in the target's multiMask
        /// and records this instance as the target's source. Returns true only when at least one
        /// entry was copied.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool Apply(AttributesBase attributes)
        {
            bool applied = false;
            if (this._attributes != null)
            {
                // The source is set whenever a table exists, even if it is empty and nothing is
                // copied.
                attributes.source = this;
                foreach (DictionaryEntry entry in this._attributes)
                {
                    AttributeCode key = (AttributeCode) entry.Key;
                    object val = entry.Value;
                    attributes.SetAttribute(key, val);
                    attributes.multiMask |= AttributesBase.AttributeCodeToMultiFlag(key);
                    applied = true;
                }                
            }
            return applied;
        }

        void IPersistable.Serialize(bool saving, IPersistBase persistence)
        {
            SerializeAttributes(saving, persistence);
        }

        /// <summary>
        /// Saves or loads the override table in one of two formats chosen by the persistence flags:
        /// named entries for value serialization, or a count followed by code and value pairs.
        /// </summary>
        protected void SerializeAttributes(bool saving, IPersistBase persistence)
        {
            AttributeCode attributeCode;
            object attributeValue;
            int num = 0;
            string name = null;
            // In value mode every possible attribute is looked up by name, so no count is written
            // or read.
            bool valueSerialization = (persistence.Flags & PersFlags.ValueSerialization) != 0;
            if (saving)
            {
                // The count includes every entry in the table, including any code with no slot in
                // the type table, so the same number of codes is read back.
                if (!valueSerialization)
                {
                    if (_attributes != null)
                        num = _attributes.Count;
                    persistence.Serialize(null, ref num, 0);
                }

                if (_attributes == null)
                    return;

                foreach (DictionaryEntry entry in _attributes)
                {
                    attributeCode = (AttributeCode)entry.Key;
                    attributeValue = entry.Value;
                    if (valueSerialization)
                    {
                        // Names are enum names with underscores turned into dots, so
                        // PointLabels_Font is stored as "PointLabels.Font".
                        name = attributeCode.ToString();
                        name = name.Replace('_', '.');
                    }
                    else
                        persistence.Serialize(null, (Enum)attributeCode, (Enum)null);

                    // Codes outside the type table get their code written but no value; the
                    // loading side skips them the same way.
                    if ((int)attributeCode < s_attributeTypes.Length)
                        Serialize(saving, persistence, name, ref attributeValue, s_attributeTypes[(int)attributeCode]);
                }
            }
            else
            {
                // Loading replaces all overrides rather than merging them with existing ones.
                if (_attributes != null)
                    _attributes.Clear();
                else
                    _attributes = new Hashtable();

                num = 0;
                // Value mode tries every code the type table covers, whether or not it was saved.
                if (valueSerialization)
                    num = s_attributeTypes.Length;
                else
                    persistence.Serialize(null, ref num, 0);

                // The loop moves the code and the table index forward together, so index i pairs
                // with the code i steps after BarShape.
                AttributeCode attribute = AttributeCode.BarShape;
                for (int index = 0; index < num; index++, attribute++)
                {
                    attributeCode = AttributeCode.BarShape;
                    attributeValue = null;
                    if (valueSerialization)
                    {
                        attributeCode = attribute;
                        name = attribute.ToString();
                        name = name.Replace('_', '.');
                        // Entries missing from the stream are skipped, leaving that attribute
                        // unset.
                        if (!Serialize(saving, persistence, name, ref attributeValue, s_attributeTypes[index]))
                            continue;

                        // Loaded values go through SetAttribute, so they mark flags (or delayed
                        // flags) and request repaints; a null loaded value removes the override.
                        if (attributeValue == null)
                            RemoveAttribute(attributeCode);
                        else
                            SetAttribute(attributeCode, attributeValue);
                    }
                    else
                    {
                        attributeCode = (AttributeCode)persistence.Serialize(null, (Enum)attributeCode, (Enum)null);
                        // A code with no type-table slot has no value following it in the stream,
                        // so nothing more is read for it.
                        if ((int)attributeCode >= s_attributeTypes.Length)
                            continue;

                        Serialize(saving, persistence, null, ref attributeValue, s_attributeTypes[(int)attributeCode]);
                        // Binary loading writes straight into the table, bypassing flag marking
                        // and repaint.
                        _attributes[attributeCode] = attributeValue;
                    }
                }
            }

        }

        /// <summary>
        /// Reads or writes one value of the given type and reports whether the persistence accepted
        /// it. On load, valueObject is replaced only on success, except in the enum and
        /// object-reference branches, which assign it unconditionally.
        /// </summary>
        static private bool Serialize(bool saving, IPersistBase persistence, string name, ref object valueObject, Type valueType)
        {
            bool result = false;
            if (valueType == typeof(short))
            {
                short value;
                if (saving)
                    value = (short)valueObject;
                else
                    value = 0;

                // The default passed is always different from the value, even at the limit: 32767
                // + 1 wraps to -32768. On load the value starts at 0 with default 1.
                result = persistence.Serialize(name, ref value, (short)(value + 1));
                if (result)
                    valueObject = value;
            }
            else if (valueType == typeof(bool))
            {
                bool value;
                if (saving)
                    value = (bool)valueObject;
                else
                    value = false;

                // As with short, the default is the opposite of the value, so the two never match.
                result = persistence.Serialize(name, ref value, !value);
                if (result)
                    valueObject = value;
            }
            else if (valueType == typeof(Color))
            {
                Color value;
                if (saving)
                    value = (Color)valueObject;
                else
                    value = Color.Black;

                result = persistence.Serialize(name, ref value);
                if (result)
                    valueObject = value;
            }
            else if (valueType == typeof(string))
            {
                string value = saving ? (string)valueObject : null;
                result = persistence.Serialize(name, ref value);
                if (result)
                    valueObject = value;
            }
            else if (valueType == typeof(Image))
            {
                Image image;
                if (saving)
                    image = (Image)valueObject;
                else
                    image = null;

                result = persistence.Serialize(name, ref image);
                if (result)
                    valueObject = image;
            }
            else if (valueType == typeof(Font))
            {
                Font font;
                if (saving)
                    font = (Font)valueObject;
                else
                    font = null;

                result = persistence.Serialize(name, ref font);
                if (result)
                    valueObject = font;
            }
            else if (valueType == typeof(Point))
            {
                Point value;
                if (saving)
                    value = (Point)valueObject;
                else
                    value = System.Drawing.Point.Empty;

                result = persistence.Serialize(name, ref value);
                if (result)
                    valueObject = value;
            }
            else if (valueType.IsEnum)
            {
                // On load, the enum starts from its first named member and the persistence is
                // given the NoIndex default, so a missing entry can be detected.
                Enum enumValue;
                if (saving)
                    enumValue = (Enum)valueObject;
                else
                    enumValue = (Enum)Enum.Parse(valueType, Enum.GetNames(valueType)[0]);

                valueObject = persistence.Serialize(name, enumValue, (Enum)NoIndex.Unspecified);
                // This is a reference comparison of boxed values. Success means the persistence
                // returned a different object from the one passed in, and not the NoIndex default
                // it gives back for a missing entry.
                result = valueObject != null && (object)enumValue != valueObject && !(valueObject is NoIndex);
            }
            else if (valueType == typeof(object))
            {
                // Values of type object are saved as their string form and come back as strings,
                // so a Tag of 42 is saved as "42" and loads as the string "42".
                string value = saving ? valueObject.ToString() : null;
                result = persistence.Serialize(name, ref value);
                if (result)
                    valueObject = value;
            }
            else if ((persistence.Flags & PersFlags.ValueSerialization) == 0)
            {
                valueObject = persistence.Serialize(name, valueObject, (string)null, ObjFlags.Reference);
                result = true;
            }
            else if (valueType.IsSubclassOf(typeof(Axis)))
            {
                int axisIndex = 0;
                int paneIndex = 0;
                if (saving)
                {
                    Axis axis = (Axis)valueObject;
                    axisIndex = axis.Index;
                    AxisY axisY = axis as AxisY;
                    if (axisY != null)
                        paneIndex = axisY.Pane.Index;
                }
                // Both reads are attempted, and success means at least one of them was present. An
                // X axis saves pane 0, because only a Y axis has a pane.
                result = persistence.Serialize(name, ref axisIndex, 0);
                result |= persistence.Serialize("Pane", ref paneIndex, 0);

                // Returns an index pair, not an Axis; SetAmbient resolves it later. With neither
                // an index nor a pane in the stream, the axis is left unset.
                if (!saving && result)
                    valueObject = new SeriesPointIndex(paneIndex, axisIndex);
            }
            else
            {
                // In value mode, the remaining types are written as whole objects without
                // reference tracking, and are always reported as written.
                valueObject = persistence.Serialize(name, valueObject, (string)null, ObjFlags.None);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Setting the index does not repaint; the new value is used for later fallback resolution
        /// and identity.
        /// </summary>
        protected internal int Series
        {
            get
            {
                return _series;
            }
            
            set
            {
                _series = value;
            }
        }

        internal int Point
        {
            get
            {
                return _point;
            }

            set
            {
                _point = value;
            }
        }

        /// <summary>
        /// The repaint is forwarded only when an ambient exists; without one the request is
        /// dropped.
        /// </summary>
        internal void Repaint(RepaintFlags repaintFlag)
        {
            if (_ambient != null)
                _ambient.Repaint(repaintFlag);
        }

        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BorderAttributes Border
        {
            get
            {
                // Created on first access so instances without border settings carry no extra
                // object; the Line and PointLabels properties follow the same pattern.
                if (_border == null)
                    _border = new BorderAttributes(this);
                return _border;
            }
        }

        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LineAttributes Line
        {
            get
            {
                if (_line == null)
                    _line = new LineAttributes(this);
                return _line;
            }
        }

        [NotifyParentProperty(true)]
        public BarShape BarShape
        {
            get
            {
                return (BarShape)GetAttribute(AttributeCode.BarShape, true); 
            }
            
            set 
            { 
                SetAttribute(AttributeCode.BarShape, value); 
                Repaint(RepaintFlags.RptInsidePlottingRectangle);
            }
        }

        [NotifyParentProperty(true)]
        public FillMode FillMode
        {
            get
            {
                return (FillMode)GetAttribute(AttributeCode.FillMode, true); 
                
            }
            
            set 
            { 
                SetAttribute(AttributeCode.FillMode, value);
                Repaint(RepaintFlags.RepaintLegend | RepaintFlags.RptInsidePlottingRectangle);
            }
        }

        [NotifyParentProperty(true)]
        public MarkerShape MarkerShape
        {
            get
            {
                return (MarkerShape)GetAttribute(AttributeCode.MarkerShape, true); 
            }
            
            set 
            {
                SetAttribute(AttributeCode.MarkerShape, value);
                Repaint(RepaintFlags.RepaintLegend | RepaintFlags.RptInsidePlottingRectangle);
            }
        }

        [NotifyParentProperty(true)]
        public short MarkerSize
        {
            get
            { 
                return (short)GetAttribute(AttributeCode.MarkerSize, true); 
            }
            
            set 
            { 
                SetAttribute(AttributeCode.MarkerSize, value);
                Repaint(RepaintFlags.RptInsidePlottingRectangle);
            }
        }

        [NotifyParentProperty(true)]
        public short Volume
        {
            get
            { 
                return (short)GetAttribute(AttributeCode.Volume, true); 
            }
            
            set 
            { 
                // The value is clamped to 0..100 before storing: 150 is stored as 100, and -5 as
                // 0.
                SetAttribute(AttributeCode.Volume, Math.Max((short)0, Math.Min(value, (short)100))); 
                Repaint(RepaintFlags.RptInsidePlottingRectangle);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Image Picture
        {
            get
            { 
                return (Image)GetAttribute(AttributeCode.Picture, true); 
            }
            
            set 
            {
                // Only the locally stored image is disposed before it is replaced, never an
                // inherited global one.
                AdornmentPainter.DisposeObject(GetAttribute(AttributeCode.Picture, false));
                SetAttribute(AttributeCode.Picture, value);
                Repaint(RepaintFlags.RepaintLegend | RepaintFlags.RptInsidePlottingRectangle);
            }
        }

        [NotifyParentProperty(true)]
        public virtual Color Color
        {
            get
            { 
                return (Color)GetAttribute(AttributeCode.Color, true); 
            }
            
            set
            {
                // Assigning Color.Empty removes the override, so the getter falls back to the
                // global or default series color again.
                if (value.IsEmpty)
                   SetAttribute(AttributeCode.Color, null);
                else
                    SetAttribute(AttributeCode.Color, value);
                Repaint(RepaintFlags.RepaintLegend | RepaintFlags.RptInsidePlottingRectangle);
            }
        }

        [NotifyParentProperty(true)]
        public Color AlternateColor
        {
            get 
            { 
                return (Color)GetAttribute(AttributeCode.AlternateColor, true); 
            }
            
            set 
            {
                if (value.IsEmpty)
                   SetAttribute(AttributeCode.AlternateColor, null);
                else
                    SetAttribute(AttributeCode.AlternateColor, value); 
                Repaint(RepaintFlags.RepaintLegend | RepaintFlags.RptInsidePlottingRectangle);
                
            }
        }

        [NotifyParentProperty(true)]
        public HatchStyle Pattern
        {
            get
            { 
                // Pattern is stored as a boxed short, so it is unboxed as short before being
                // converted to HatchStyle.
                return (HatchStyle)(short)GetAttribute(AttributeCode.Pattern, true); 
            }
            
            set 
            { 
                SetAttribute(AttributeCode.Pattern, (short)value);
                Repaint(RepaintFlags.RepaintLegend | RepaintFlags.RptInsidePlottingRectangle);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Link Link
        {
            get
            { 
                // The getter creates and stores a link when none exists, so every later read
                // returns the same instance, and the first read marks the flag and requests a
                // repaint.
                Link link = (Link)GetAttribute(AttributeCode.Link, false);
                if (link == null)
                {
                    link = GetLink(this, FallBackAttributes == null ? null : FallBackAttributes.link);
                    SetAttribute(AttributeCode.Link, link);
                }
                return link;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public short SeparateSlice
        {
            get
            { 
                return (short) GetAttribute(AttributeCode.SeparateSlice, true); 
            }
            
            set 
            { 
                SetAttribute(AttributeCode.SeparateSlice, value); 
                Repaint(RepaintFlags.RptInsidePlottingRectangle); 
            }
        }

        [NotifyParentProperty(true)]
        public string Text
        {
            get
            { 
                return (string)GetAttribute(AttributeCode.Text, false); 
            }
            
            set
            {
                // Null is stored as an empty string, so the override stays present and
                // ShouldSerializeText stays true; Text never falls back to a global value.
                if (value == null)
                    value = string.Empty;
                SetAttribute(AttributeCode.Text, value);
                Repaint(RepaintFlags.RptInsidePlottingRectangle | RepaintFlags.RepaintSecondPass);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object Tag
        {
            get
            {
                // Unlike Text, Tag falls back to the global value when no local one is set.
                return GetAttribute(AttributeCode.Tag, true); 
            }
            
            set 
            { 
                SetAttribute(AttributeCode.Tag, value);
                Repaint(RepaintFlags.RptInsidePlottingRectangle);
            }
        }

        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PointLabelAttributes PointLabels
        {
            get
            {
                // The label attributes receive this instance as their owner.
                if (_pointLabels == null)
                    _pointLabels = new PointLabelAttributes(this);
                return _pointLabels; 
            }
         }

        /// <summary>
        /// This method and the other ShouldSerialize methods below report only whether a local
        /// override exists, so inherited values are never written by the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeBarShape()
        {
            return GetAttribute(AttributeCode.BarShape, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeMarkerShape()
        {
            return GetAttribute(AttributeCode.MarkerShape, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeMarkerSize()
        {
            return GetAttribute(AttributeCode.MarkerSize, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializePattern()
        {
            return GetAttribute(AttributeCode.Pattern, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeFillMode()
        {
            return GetAttribute(AttributeCode.FillMode, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeVolume()
        {
            return GetAttribute(AttributeCode.Volume, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeAlternateColor()
        {
            return GetAttribute(AttributeCode.AlternateColor, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeColor()
        {
            return GetAttribute(AttributeCode.Color, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeText()
        {
            return GetAttribute(AttributeCode.Text, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeLink()
        {
            return (GetAttribute(AttributeCode.Link, false) != null);
        }

        /// <summary>
        /// Default given to the persistence for enum values. A NoIndex result tells the enum branch
        /// of Serialize that the entry was missing.
        /// </summary>
        private enum NoIndex { Unspecified = -1 }
    }
}
