/*
 * Tracks which chart element is highlighted, whether chosen by mouse, keyboard or code, and tells
 * subscribers when that changes. Mouse and key notifications hit-test through a highlight source.
 * SetHighlight or ResetHighlight then swaps the current resolver, rebuilds the mode and raises the
 * Highlighting and Highlighted events through RaiseEvents. One flags field holds both user
 * settings and runtime state, and its low three bits are copied into the mode whenever the mode is
 * rebuilt. A lock counter keeps mouse tracking disengaged while a highlight set by HighlightItem
 * must stay, and the public ClearHighlight releases it.
 */
namespace DravoTec.NetIEClient
{
    using DravoTec.NetIEClient.Internal;
    using DravoTec.NetIEClient.Internal.Highlight;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// ExpandableObjectConverter lets a property grid show these settings as an expandable
    /// sub-object.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class HighlightAttributes : IHighlightManager, IDisposable, IPersistable, IRequiresAmbient
    {
        /// <summary>
        /// Selects bit values 1, 2 and 4 of flags, which include Dimmed2 and UrlEnabled; these are
        /// the only flag bits ever copied into mode.
        /// </summary>
        private const int ModeMask = 7;

        /// <summary>
        /// Holds the On bit while a highlight is shown, the event mode bits from the last
        /// SetHighlight, and the flag bits under ModeMask.
        /// </summary>
        private HighlightModes mode;
        private HighlightSpeed speed;
        private DisplayFlags flags;
        /// <summary>
        /// Recorded by Ignore or by the first OnMouseEnter while Ignored is set; entering any other
        /// source ends the ignore.
        /// </summary>
        private IHighlightSource ignoredSource;
        private Chart chart;
        /// <summary>
        /// Nesting count kept by Lock; while it is nonzero Engaged stays cleared and Enabled
        /// changes only EnabledState.
        /// </summary>
        private int lockCount;
        /// <summary>
        /// Resolver of the current highlight, null after ResetHighlight; GetState and CanHighlight
        /// fall back to defaults when it is null.
        /// </summary>
        private IHighlightResolver resolver;
        /// <summary>
        /// Hover notifications since the last mouse move or leave, compared with the integer value
        /// of speed.
        /// </summary>
        private int hoverCount;
        private PointAttributes pointAttributes;
        /// <summary>
        /// Highlight attributes fetched from the gallery type by ApplyHighlight;
        /// ResetGalleryAttributes clears this together with gallery.
        /// </summary>
        private PointAttributes galleryAttributes;
        private Gallery gallery;
        /// <summary>
        /// Mode at the last fetch of gallery attributes; a different current mode forces a new
        /// fetch.
        /// </summary>
        private HighlightModes lastMode;
        private HighlightEventHandler highlighted;
        private HighlightingEventHandler highlighting;

        public HighlightAttributes() : this(null)
        {
        }

        /// <summary>
        /// Starts with Default flags (0x902: EnabledState, Engaged and Dimmed2), so a new instance
        /// is enabled and tracking. The chart may stay null until SetAmbient supplies one.
        /// </summary>
        internal HighlightAttributes(Chart chart)
        {
            this.speed = HighlightSpeed.Normal;
            this.flags = DisplayFlags.Default;
            this.chart = chart;
        }

        /// <summary>
        /// Drops the cached gallery attributes and stores the marker value -1 in gallery. Called
        /// when the resolver's series capability changes, on dispose, and before each fetch in
        /// ApplyHighlight.
        /// </summary>
        private void ResetGalleryAttributes()
        {
            this.galleryAttributes = null;
            this.gallery = (Gallery) (-1);
        }

        /// <summary>
        /// Highlighting handlers run first and may replace the resolver; Highlighted handlers then
        /// get args unchanged. The returned resolver is the possibly replaced one, and callers
        /// store it.
        /// </summary>
        private IHighlightResolver RaiseEvents(object sender, HighlightEventArgs args, IHighlightResolver currentResolver)
        {
            if (this.highlighting != null)
            {
                HighlightingEventArgs e;
                if (currentResolver != null)
                {
                    e = currentResolver.GetHighlightingEventArgs();
                    e.Resolver = currentResolver;
                }
                else
                {
                    // Without a resolver, Highlighting handlers get a synthetic single left click
                    // at 0,0 that carries no object.
                    e = new HighlightingEventArgs(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0), null);
                }
                this.highlighting(sender, e);
                if (e.Resolver != currentResolver)
                {
                    currentResolver = e.Resolver;
                }
            }
            if (this.highlighted != null)
            {
                this.highlighted(sender, args);
            }
            return currentResolver;
        }

        /// <summary>
        /// Keys count only while a resolver is active. When the resolver reports that the key
        /// changed something, the same resolver is raised again as Immediate. checkResolver is
        /// false, so equality with the current resolver does not suppress it.
        /// </summary>
        internal void HandleKey(bool keyDown, KeyEventArgs keyArgs, IHighlightSource source)
        {
            if (this.resolver == null)
            {
                return;
            }
            if (this.resolver.OnKey(keyDown, keyArgs))
            {
                HighlightEventArgs e = new HighlightEventArgs(HighlightModes.Immediate) {
                    Resolver = this.resolver
                };
                this.SetHighlight(source, e, false);
            }
        }

        /// <summary>
        /// Switches to args.Resolver. If a highlight is already on and Highlighted has subscribers,
        /// a Transition event for the old resolver is raised first. The final event carries the
        /// rebuilt mode. With checkResolver set, an equal resolver ends the call early, but only on
        /// that first path.
        /// </summary>
        private void SetHighlight(object sender, HighlightEventArgs args, bool checkResolver)
        {
            if ((this.highlighted != null) && this.IsHighlighting)
            {
                if (checkResolver && this.resolver.Equals(args.Resolver))
                {
                    return;
                }
                // Keeps only the flag bits, dropping On and the old event bits, so the Transition
                // event reports the highlight as off.
                this.mode = (HighlightModes) ((int) this.flags & ModeMask);
                HighlightEventArgs e = new HighlightEventArgs(HighlightModes.Transition) {
                    Resolver = this.resolver
                };
                // The Transition args carry the outgoing resolver, while the Highlighting handlers
                // already see the incoming one.
                this.resolver = args.Resolver;
                this.resolver = this.RaiseEvents(sender, e, this.resolver);
            }
            // Transitioning records whether the last resolver could highlight a whole series,
            // probed with an empty SeriesPointInfo. A change in that answer drops the cached
            // gallery attributes.
            bool couldHighlightSeries = (this.flags & DisplayFlags.Transitioning) != 0;
            bool canHighlightSeries = args.Resolver.CanHighlight(HighlightType.Series, new SeriesPointInfo()) != Highlightable.No;
            if (canHighlightSeries != couldHighlightSeries)
            {
                this.ResetGalleryAttributes();
            }
            if (canHighlightSeries)
            {
                this.flags |= DisplayFlags.Transitioning;
            }
            else
            {
                this.flags &= ~DisplayFlags.Transitioning;
            }
            this.mode = args.Mode | HighlightModes.On;
            // Any replacement chosen by Highlighting handlers during the transition is discarded
            // here; only the resolver returned at the end is kept.
            this.resolver = args.Resolver;
            // With Default flags, flags & 7 is 2, so mode becomes args.Mode | On | 2. args.Mode is
            // overwritten so that handlers read this final mode.
            this.mode = (HighlightModes) ((int) this.mode | ((int) this.flags & ModeMask));
            args.Mode = this.mode;
            this.resolver = this.RaiseEvents(sender, args, this.resolver);
        }

        /// <summary>
        /// Replaces only the ModeMask bits of mode, leaving On and the event bits as they were, and
        /// announces a GlobalChange. Any resolver swap made by a handler here is not stored.
        /// </summary>
        internal void RefreshModes()
        {
            this.mode &= (HighlightModes) (~ModeMask);
            this.mode = (HighlightModes) ((int) this.mode | ((int) this.flags & ModeMask));
            this.RaiseEvents(null, new HighlightEventArgs(this.mode | HighlightModes.GlobalChange), this.resolver);
        }

        /// <summary>
        /// Disposes the user point attributes only if the PointAttributes getter has created them.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (this.pointAttributes != null)
            {
                ((IDisposable) this.pointAttributes).Dispose();
            }
            this.ResetGalleryAttributes();
        }

        /// <summary>
        /// The same calls serve loading and saving. Only the Persisted bits (0x2902) are passed to
        /// the persister, and its result replaces flags as a whole.
        /// </summary>
        void IPersistable.Serialize(bool saving, IPersistBase persist)
        {
            this.flags = (DisplayFlags) persist.Serialize("Flags", (Enum) (this.flags & DisplayFlags.Persisted), (Enum) DisplayFlags.Default);
            this.speed = (HighlightSpeed) persist.Serialize("Speed", (Enum) this.speed, (Enum) HighlightSpeed.Normal);
            this.pointAttributes = (PointAttributes) persist.Serialize("PointAttributes", this.pointAttributes, null, ObjFlags.None);
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            // An ambient that is not a Chart leaves chart null.
            this.chart = ambient as Chart;
        }

        void IHighlightManager.HighlightItem(object sender, HighlightEventArgs args)
        {
            this.SetHighlight(sender, args, true);
        }

        /// <summary>
        /// Movement never starts a highlight; that needs hovering. It only keeps, switches or drops
        /// the current one and restarts the hover countdown.
        /// </summary>
        void IHighlightManager.OnMouseMove(int x, int y, IHighlightSource source)
        {
            if ((this.flags & DisplayFlags.Engaged) == 0)
            {
                return;
            }
            bool resetMouse = false;
            // Hovered is left by OnMouseHover when it used up an ignored hover; the first move
            // afterwards clears it and resets the source's mouse tracking.
            if ((this.flags & DisplayFlags.Hovered) != 0)
            {
                this.flags &= ~DisplayFlags.Hovered;
                resetMouse = true;
            }
            this.hoverCount = 0;
            if (this.IsHighlighting)
            {
                HighlightEventArgs e = new HighlightEventArgs();
                if (source.IsHighlight(this.chart, new Point(x, y), e))
                {
                    // Staying on the same resolver keeps the highlight. A different hit switches
                    // at once only when it is marked Immediate; otherwise the highlight is dropped
                    // and the next one waits for hovering.
                    if (!this.resolver.Equals(e.Resolver))
                    {
                        if ((e.Mode & HighlightModes.Immediate) != HighlightModes.None)
                        {
                            this.SetHighlight(source, e, false);
                        }
                        else
                        {
                            this.ResetHighlight(source, false);
                            resetMouse = true;
                        }
                    }
                }
                else
                {
                    this.ResetHighlight(source, false);
                    resetMouse = true;
                }
            }
            if (resetMouse)
            {
                source.ResetMouse();
            }
        }

        /// <summary>
        /// Ignored while disengaged or while the chart holds mouse capture. The count is not reset
        /// on success, so later hovers act at once until a move or leave.
        /// </summary>
        void IHighlightManager.OnMouseHover(object sender, IHighlightSource source)
        {
            if (((this.flags & DisplayFlags.Engaged) == 0) || this.chart.Capture)
            {
                return;
            }
            this.hoverCount++;
            // If speed's value were 3, the first two hovers would only reset the mouse so that
            // hover fires again, and the third would hit-test.
            if (this.hoverCount < ((int) this.speed))
            {
                source.ResetMouse();
                return;
            }
            // The first hover that reaches the threshold after Ignore is used up: it ends the
            // ignore without highlighting and marks Hovered for the next move.
            if ((this.flags & DisplayFlags.Ignored) != 0)
            {
                this.flags &= ~DisplayFlags.Ignored;
                this.flags |= DisplayFlags.Hovered;
                return;
            }
            // sender must be a Control; the cursor is mapped into its client coordinates before
            // hit-testing.
            Point point = ((Control) sender).PointToClient(Control.MousePosition);
            HighlightEventArgs e = new HighlightEventArgs();
            if (source.IsHighlight(this.chart, point, e))
            {
                this.SetHighlight(source, e, false);
            }
            else
            {
                this.ResetHighlight(source, false);
                source.ResetMouse();
            }
        }

        /// <summary>
        /// Clears without unlocking, so a locked highlight survives the mouse leaving.
        /// </summary>
        void IHighlightManager.OnMouseLeave(IHighlightSource source)
        {
            if ((this.flags & DisplayFlags.Engaged) == 0)
            {
                return;
            }
            this.hoverCount = 0;
            this.ResetHighlight(source, false);
        }

        /// <summary>
        /// Acts only while Ignored is set. Entering the same ignored source again keeps the ignore.
        /// </summary>
        void IHighlightManager.OnMouseEnter(IHighlightSource source)
        {
            if ((this.flags & DisplayFlags.Ignored) == 0)
            {
                return;
            }
            if (this.ignoredSource == null)
            {
                this.ignoredSource = source;
                return;
            }
            if (this.ignoredSource != source)
            {
                this.flags &= ~DisplayFlags.Ignored;
                this.ignoredSource = null;
            }
        }

        IHighlightResolver IHighlightManager.Resolver
        {
            get
            {
                return this.resolver;
            }
        }

        HighlightState IHighlightManager.GetState(HighlightType type, object item)
        {
            if (this.resolver == null)
            {
                return HighlightState.Normal;
            }
            return this.resolver.GetState(type, item);
        }

        Highlightable IHighlightManager.CanHighlight(HighlightType type, object item)
        {
            if (this.resolver == null)
            {
                return Highlightable.No;
            }
            return this.resolver.CanHighlight(type, item);
        }

        HighlightModes IHighlightManager.Mode
        {
            get
            {
                return this.mode;
            }
        }

        /// <summary>
        /// The gallery's highlight attributes are applied first and the user point attributes
        /// second.
        /// </summary>
        void IHighlightManager.ApplyHighlight(AttributesBase attributes)
        {
            if ((this.gallery != attributes.gallery) || (this.lastMode != this.mode))
            {
                this.lastMode = this.mode;
                this.gallery = attributes.gallery;
                this.ResetGalleryAttributes();
                this.galleryAttributes = (PointAttributes) attributes.galleryType.GetAttr(attributes.galleryIndex, GalleryAttribute.Highlight, this, null);
            }
            if (this.galleryAttributes != null)
            {
                this.galleryAttributes.Apply(attributes);
            }
            if (this.pointAttributes != null)
            {
                this.pointAttributes.Apply(attributes);
            }
        }

        /// <summary>
        /// A null source is recorded too, in which case the next OnMouseEnter source takes its
        /// place.
        /// </summary>
        void IHighlightManager.Ignore(IHighlightSource source)
        {
            this.flags |= DisplayFlags.Ignored;
            this.ignoredSource = source;
            if (source != null)
            {
                source.ResetMouse();
            }
        }

        IUIObject IHighlightManager.GetUIObject(HighlightEventArgs args)
        {
            // The resolver's event arguments carry the object that was hit.
            if (args.Resolver == null)
                return null;
            return args.Resolver.GetHighlightingEventArgs().Object as IUIObject;
        }

        /// <summary>
        /// Lock(1) from zero clears Engaged; Lock(-1) back to zero restores Engaged from
        /// EnabledState. After Lock(2) and Lock(-1) the count is 1 and Engaged stays cleared.
        /// </summary>
        int IHighlightManager.Lock(int count)
        {
            if ((this.lockCount == 0) && (count > 0))
            {
                this.flags &= ~DisplayFlags.Engaged;
            }
            this.lockCount += count;
            if ((this.lockCount == 0) && (count < 0))
            {
                if ((this.flags & DisplayFlags.EnabledState) != 0)
                {
                    this.flags |= DisplayFlags.Engaged;
                }
                else
                {
                    this.flags &= ~DisplayFlags.Engaged;
                }
            }
            return this.lockCount;
        }

        /// <summary>
        /// Only Url events are forwarded to the chart; other events do nothing here.
        /// </summary>
        void IHighlightManager.GenerateEvent(HighlightEvent highlightEvent, IUIObject uiObject)
        {
            if (highlightEvent == HighlightEvent.Url)
            {
                this.chart.OnProcessUrl(uiObject);
            }
        }

        /// <summary>
        /// Shares the highlighted field with the internal event below, but these accessors are not
        /// synchronized.
        /// </summary>
        event HighlightEventHandler IHighlightManager.Highlighted
        {
            add
            {
                this.highlighted = (HighlightEventHandler) Delegate.Combine(this.highlighted, value);
            }
            remove
            {
                this.highlighted = (HighlightEventHandler) Delegate.Remove(this.highlighted, value);
            }
        }

        /// <summary>
        /// Non-IHighlightObject elements are ignored. The args are pre-filled with the current
        /// resolver and the button before the object's hit-test fills them in. checkResolver is
        /// true, so an equal resolver raises nothing.
        /// </summary>
        void IHighlightManager.ShowHighlightedObject(IHitTestElement element, MouseButtons button)
        {
            IHighlightObject highlightObject = element as IHighlightObject;
            if (highlightObject == null)
            {
                return;
            }
            HighlightEventArgs e = new HighlightEventArgs();
            e.Resolver = this.resolver;
            e.MouseButton = button;
            if (highlightObject.IsHighlight(this.chart, element.ContextData, e) && (e.Resolver != null))
            {
                this.SetHighlight(null, e, true);
            }
        }

        /// <summary>
        /// Without unlocking, this does nothing while the manager is locked or disabled.
        /// </summary>
        void IHighlightManager.ClearHighlight(object sender)
        {
            this.ResetHighlight(sender, false);
        }

        internal event HighlightEventHandler Highlighted
        {
            // Synchronized on an instance accessor locks on this instance.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.highlighted = (HighlightEventHandler) Delegate.Combine(this.highlighted, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.highlighted = (HighlightEventHandler) Delegate.Remove(this.highlighted, value);
            }
        }

        internal event HighlightingEventHandler Highlighting
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.highlighting = (HighlightingEventHandler) Delegate.Combine(this.highlighting, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.highlighting = (HighlightingEventHandler) Delegate.Remove(this.highlighting, value);
            }
        }

        /// <summary>
        /// Reads only the On bit, which SetHighlight sets and ResetHighlight and the transition
        /// step clear.
        /// </summary>
        internal bool IsHighlighting
        {
            get
            {
                return ((this.mode & HighlightModes.On) != HighlightModes.None);
            }
        }

        internal bool Url
        {
            get
            {
                return ((this.flags & DisplayFlags.UrlEnabled) != 0);
            }
            set
            {
                if (value)
                {
                    this.flags |= DisplayFlags.UrlEnabled;
                }
                else
                {
                    this.flags &= ~DisplayFlags.UrlEnabled;
                }
                // UrlEnabled lies under ModeMask, so the change is copied into mode and announced
                // at once.
                this.RefreshModes();
            }
        }

        /// <summary>
        /// With unlock set, Lock(-lockCount) brings the count to zero and restores Engaged from
        /// EnabledState before the checks below.
        /// </summary>
        private void ResetHighlight(object sender, bool unlock)
        {
            if (unlock && (this.lockCount != 0))
            {
                ((IHighlightManager) this).Lock(-this.lockCount);
            }
            // Nothing happens while no highlight is on, or while the manager is disengaged and
            // unlock is false. The resolver is then kept as it is.
            if (!this.IsHighlighting || (!unlock && ((this.flags & DisplayFlags.Engaged) == 0)))
            {
                return;
            }
            this.mode = (HighlightModes) ((int) this.flags & ModeMask);
            // Only Highlighted subscribers gate this event; with none, Highlighting handlers are
            // skipped as well. The null resolver gives them the synthetic click args.
            if (this.highlighted != null)
            {
                this.RaiseEvents(sender, new HighlightEventArgs(HighlightModes.None), null);
            }
            this.resolver = null;
        }

        public override string ToString()
        {
            return "Highlight Attributes";
        }

        /// <summary>
        /// EnabledState always follows the value. Engaged follows it only when unlocked; otherwise
        /// Lock restores it when the count returns to zero.
        /// </summary>
        [DefaultValue(true), EldevexDescription("HighlightAttributes.Enabled"), NotifyParentProperty(true)]
        public bool Enabled
        {
            get
            {
                return ((this.flags & DisplayFlags.EnabledState) != 0);
            }
            set
            {
                if (value)
                {
                    this.flags |= DisplayFlags.EnabledState;
                    if (this.lockCount == 0)
                    {
                        this.flags |= DisplayFlags.Engaged;
                    }
                }
                else
                {
                    this.flags &= ~DisplayFlags.EnabledState;
                    if (this.lockCount == 0)
                    {
                        this.flags &= ~DisplayFlags.Engaged;
                    }
                }
            }
        }

        /// <summary>
        /// Dimmed2 lies under ModeMask, but unlike Url this setter raises nothing; mode picks the
        /// bit up only when it is next rebuilt.
        /// </summary>
        [NotifyParentProperty(true), EldevexDescription("HighlightAttributes.Dimmed"), DefaultValue(true)]
        public bool Dimmed
        {
            get
            {
                return ((this.flags & DisplayFlags.Dimmed2) != 0);
            }
            set
            {
                if (value)
                {
                    this.flags |= DisplayFlags.Dimmed2;
                }
                else
                {
                    this.flags &= ~DisplayFlags.Dimmed2;
                }
            }
        }

        /// <summary>
        /// IgnorePoint lies outside ModeMask, so it never reaches mode; it is among the Persisted
        /// bits.
        /// </summary>
        [DefaultValue(false), NotifyParentProperty(true), EldevexDescription("HighlightAttributes.IgnorePointAttributes")]
        public bool IgnorePointAttributes
        {
            get
            {
                return ((this.flags & DisplayFlags.IgnorePoint) != 0);
            }
            set
            {
                if (value)
                {
                    this.flags |= DisplayFlags.IgnorePoint;
                }
                else
                {
                    this.flags &= ~DisplayFlags.IgnorePoint;
                }
            }
        }

        [EldevexDescription("HighlightAttributes.Speed"), DefaultValue(HighlightSpeed.Normal), NotifyParentProperty(true)]
        public HighlightSpeed Speed
        {
            get
            {
                return this.speed;
            }
            set
            {
                this.speed = value;
            }
        }

        /// <summary>
        /// Created on first read. Once it exists, ApplyHighlight applies it, Serialize includes it
        /// and Dispose disposes it.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointAttributes PointAttributes
        {
            get
            {
                if (this.pointAttributes == null)
                {
                    this.pointAttributes = new PointAttributes();
                }
                return this.pointAttributes;
            }
        }

        /// <summary>
        /// Clears any highlight with unlocking, shows the item as if left-clicked, then takes one
        /// lock so that mouse tracking cannot replace it until ClearHighlight.
        /// </summary>
        public void HighlightItem(object item)
        {
            this.ClearHighlight(null);
            IHitTestElement element = item as IHitTestElement;
            if (element == null)
            {
                return;
            }
            // A PointAttributes item reaches this point only if it also implements
            // IHitTestElement; it is then replaced by a PointInteraction for its series and point.
            PointAttributes attributes = item as PointAttributes;
            if (attributes != null)
            {
                element = new PointInteraction(this.chart, attributes.Series, attributes.Point, true, false);
            }
            ((IHighlightManager) this).ShowHighlightedObject(element, MouseButtons.Left);
            ((IHighlightManager) this).Lock(1);
        }

        /// <summary>
        /// Unlocks fully, so this clears a highlight held by HighlightItem even while the manager
        /// is disengaged.
        /// </summary>
        public void ClearHighlight(object sender)
        {
            this.ResetHighlight(sender, true);
        }

        /// <summary>
        /// Values 2 and 4 sit under ModeMask and are mirrored into mode. The higher bits are
        /// settings or runtime state: Engaged is the effective tracking switch, and Ignored,
        /// Hovered and Transitioning are transient.
        /// </summary>
        [Flags]
        private enum DisplayFlags
        {
            Dimmed2 = 2,
            UrlEnabled = 4,
            Engaged = 0x100,
            Ignored = 0x200,
            Hovered = 0x400,
            EnabledState = 0x800,
            Transitioning = 0x1000,
            IgnorePoint = 0x2000,
            /// <summary>
            /// IgnorePoint, EnabledState, Engaged and Dimmed2; UrlEnabled and the transient bits
            /// are not persisted.
            /// </summary>
            Persisted = 0x2902,
            Default = 0x902,
        }
    }
}
