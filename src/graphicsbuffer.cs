using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient {

   /// <summary>
   /// Provides graphics buffering capabilities.
   /// </summary>
   public abstract class GraphicsBuffer : IDisposable {
      /// <summary>
      /// Returns the <see cref="Graphics"/>-object necessary for drawing.
      /// </summary>
      /// <param name="dest">The destination <see cref="Graphics"/>-object.</param>
      /// <param name="width">Width, in pixels, of the area that should be painted.</param>
      /// <param name="height">Height, in pixels, of the area that should be painted.</param>
      /// <returns>A <see cref="Graphics"/>-object to be used for all drawing operations.</returns>
      public abstract Graphics RequestBuffer(Graphics dest, int width, int height);

      /// <summary>
      /// Returns the buffered image.
      /// </summary>
      /// <param name="bTakeOwnership">False means that buffer may be reused after calling this.</param>
      /// <returns>The buffered image.</returns>
      public abstract Bitmap PaintBuffer(bool bTakeOwnership);

      public abstract void Dispose();

      protected GraphicsBuffer() {
      }
   }

   /// <summary>
   /// A <see cref="GraphicsBuffer"/> that draws into a <see cref="Bitmap"/>.
   /// </summary>
   internal sealed class BitmapGraphicsBuffer : GraphicsBuffer, IDisposable {
      private Bitmap m_bitmap;
      private Graphics m_graphics;

      /// <summary>
      /// Returns the <see cref="Graphics"/>-object necessary for drawing.
      /// </summary>
      /// <param name="dest">The destination <see cref="Graphics"/>-object.</param>
      /// <param name="width">Width, in pixels, of the area that should be painted.</param>
      /// <param name="height">Height, in pixels, of the area that should be painted.</param>
      /// <returns>A <see cref="Graphics"/>-object to be used for all drawing operations.</returns>
      public override Graphics RequestBuffer(Graphics dest, int width, int height) {
         // Each request frees the previous bitmap and graphics before it creates a new pair; dest
         // is not used.
         Dispose();
         m_bitmap = new Bitmap(width, height);
         m_graphics = Graphics.FromImage(m_bitmap);
         return m_graphics;
      }

      /// <summary>
      /// Returns the buffered image.
      /// </summary>
      /// <param name="bTakeOwnership">False means that buffer may be reused after calling this.</param>
      /// <returns>The buffered image.</returns>
      public override Bitmap PaintBuffer(bool bTakeOwnership) {
         // Without ownership the buffer keeps the bitmap, and Dispose will still free it, so the
         // caller must not use it after that.
         Bitmap result = m_bitmap;
         if (bTakeOwnership) {
            // With ownership the bitmap is detached and Dispose leaves it alone; the caller must
            // dispose it.
            m_bitmap = null;
         }
         return result;
      }

      public override void Dispose() {
         // The graphics is disposed before the bitmap it draws into.
         if (m_graphics != null) {
            m_graphics.Dispose();
            m_graphics = null;
         }
         if (m_bitmap != null) {
            m_bitmap.Dispose();
            m_bitmap = null;
         }
      }

      /// <summary>
      /// Explicit implementation forwards to the public Dispose so both paths release the same
      /// resources.
      /// </summary>
      void IDisposable.Dispose() {
         Dispose();
      }
   }

   /// <summary>
   /// Encapsulates all labels of all series.
   /// </summary>
   public sealed class LabelCollection : LabelAwareCollection, IRequiresAmbient, ILabelCollection {
      private bool m_useData;

      /// <summary>
      /// Constructs a <see cref="LabelCollection"/>-object.
      /// </summary>
      public LabelCollection() : this((IAmbient)null) { }

      internal LabelCollection(IAmbient ambient) : base(ambient, false, RepaintFlags.Labels) { }

      void IRequiresAmbient.SetAmbient(IAmbient ambient) {
         Ambient = ambient;
         // ambient is dereferenced without a check; passing null throws after Ambient has already
         // been assigned.
         ambient.ReloadLegendBox();
      }

      /// <summary>
      /// Creates a new item for the collection.
      /// </summary>
      /// <returns>An empty string.</returns>
      protected override object NewItem() {
         return string.Empty;
      }

      internal bool UseData {
         get {
            return m_useData;
         }
         set {
            m_useData = value;
         }
      }

      private void EnsureCount(int index) {
         // required is one more than the index, so EnsureCount(0) guarantees at least one item.
         int required = index + 1;
         for (int count = Count; count < required; count++) {
            Add(string.Empty);
         }
      }

      /// <summary>
      /// Returns the label for the specified index.
      /// </summary>
      /// <param name="index">The zero-based location in the <see cref="LabelCollection"/>.</param>
      /// <remarks>
      /// If the specified index does not exist in the underlying collection,
      /// an empty <see cref="string"/> will be returned.
      /// </remarks>
      public new string this[int index] {
         get {
            // The range check uses the caller's index before any mapping, so a mapped index past
            // Count is not caught here.
            if (index >= Count || index < 0) {
               return string.Empty;
            }
            if (m_useData) {
               if (Ambient != null) {
                  // With UseData set, the visible index is translated through the chart data, so
                  // label order follows the points rather than storage order.
                  index = Ambient.ScaleInfo.m_data.GetPointIndex(index);
               }
            }
            return (string)base[index];
         }
         set {
            if (index < 0) {
               // A negative index is a raw slot encoded as -(slot + 1): -1 means slot 0, -3 means
               // slot 2. It bypasses the offset mapping and goes through GetPointIndex like the
               // getter.
               index = -(index + 1);
               if (m_useData && Ambient != null) {
                  index = Ambient.ScaleInfo.m_data.GetPointIndex(index);
               }
            } else if (m_useData && Ambient != null) {
               // A non-negative index is treated as an offset and mapped with
               // GetPointIndexFromOffset when UseData is set, so writes and reads can land on
               // different slots for the same number.
               index = Ambient.ScaleInfo.m_data.GetPointIndexFromOffset(index);
            }
            // The collection grows with empty strings up to the mapped index, so setting index 5
            // on an empty collection leaves slots 0 to 4 empty and Count at 6.
            EnsureCount(index);
            // UpdateText runs before the stored value changes, while the old label is still in
            // place.
            UpdateText(index, value);
            base[index] = value;
         }
      }

      string ILabelCollection.this[int index] {
         get {
            return this[index];
         }
         set {
            this[index] = value;
         }
      }

      void ILabelCollection.Clear() {
         // ClearCount runs before the items are removed.
         ClearCount();
         Clear();
      }

      /// <summary>
      /// Does nothing; labels need no preparation before being added.
      /// </summary>
      protected override void PrepareItemBeforeAdding(object item, int index) { }


      /// <summary>
      /// Appends a label to the end of this collection.
      /// </summary>
      /// <param name="item">The <see cref="string"/> to add to the end of this label collection.</param>
      public new void Add(string item) {
         base.Add(item);
      }

      /// <summary>
      /// Adds labels to the <see cref="LabelCollection"/>.
      /// </summary>
      /// <param name="items">The labels to add to the end of this <see cref="LabelCollection"/>.</param>
      public new void AddRange(string[] items) {
         base.AddRange(items);
      }

      /// <summary>
      /// Inserts a label into this collection at the specified location.
      /// </summary>
      /// <param name="index">The zero-based <see cref="int"/> location at which to insert the label.</param>
      /// <param name="item">The <see cref="String"/> to insert as a label.</param>
      public new void Insert(int index, string item) {
         base.Insert(index, item);
      }

      /// <summary>
      /// Copies the elements of this label collection to an array at the specified index.
      /// </summary>
      /// <param name="items">An array to copy the elements of this label collection into.</param>
      /// <param name="index">The zero-based index in the array at which copying begins.</param>
      public new void CopyTo(string[] items, int index) {
         base.CopyTo(items, index);
      }
   }

   /// <summary>
   /// Singleton.
   /// </summary>
   internal sealed class EmptyLabelCollection : ILabelCollection {
      private static ILabelCollection s_instance;
      internal static ILabelCollection GetInstance() {
         // Lazy creation without a lock; concurrent first calls may build separate instances,
         // which is harmless as the object holds no state.
         if (s_instance == null) {
            s_instance = new EmptyLabelCollection();
         }
         return s_instance;
      }

      int ILabelCollection.Count {
         get {
            return 0;
         }
      }

      int ILabelCollection.CountNotEmpty {
         get {
            return 0;
         }
      }

      Size ILabelCollection.GetTextExtent(IGraphicsEx graphics, Font font, bool option, out bool result) {
         result = false;
         return Size.Empty;
      }

      bool ILabelCollection.IsEmpty {
         get {
            return true;
         }
      }

      string ILabelCollection.this[int index] {
         get {
            return string.Empty;
         }
         // Writes are discarded so the list stays empty.
         set {
         }
      }

      void ILabelCollection.Clear() {
      }
   }

   /// <summary>
   /// Contains properties to define major and minor grid lines and ticks.
   /// </summary>
   [TypeConverter(typeof(ExpandableObjectConverter))]
   public sealed class GridLine : Line, IPersistable {
      private bool m_major;
      private bool m_visible;
      private TickMark m_tickMark;

      /// <summary>
      /// Constructs a new <see cref="GridLine"/>-object.
      /// </summary>
      public GridLine() : this((IAmbient)null) { }

      internal GridLine(IAmbient ambient) : base(ambient, ElementColor.GridLine) {
         m_tickMark = TickMark.Outside;
      }

      void IPersistable.Serialize(bool bSave, IPersistBase persist) {
         FileContents fc = (FileContents)persist.FileContents;
         if ((fc & FileContents.ColorsAndStyles) != 0) {
            Serialize(persist);
         }
         if ((fc & FileContents.General) != 0) {
            // The default depends on Major, so Major must be set before loading or a missing value
            // resolves to the wrong default.
            persist.Serialize("Visible", ref m_visible, DefaultVisible);
            m_tickMark = (TickMark)persist.Serialize("TickMark", m_tickMark, TickMark.Outside);
         }
      }

      /// <summary>
      /// Major lines are visible by default and minor lines hidden.
      /// </summary>
      private bool DefaultVisible {
         get {
            return m_major;
         }
      }

      internal bool Major {
         get {
            return m_major;
         }
         set {
            m_major = value;
         }
      }

      /// <summary>
      /// Major lines default to dotted and minor lines to solid.
      /// </summary>
      protected override DashStyle DefaultStyle {
         get {
            return m_major ? DashStyle.Dot : DashStyle.Solid;
         }
      }

      /// <summary>
      /// Returns a <see cref="String"/> that represents the current <see cref="GridLine"/>-object.
      /// </summary>
      /// <returns>A <see cref="String"/> that represents the current <see cref="GridLine"/>-object.</returns>
      public override String ToString() {
         return "Gridlines and Tickmarks attributes";
      }

      /// <summary>
      /// Returns or sets whether to show grid lines or not.
      /// </summary>
      [SfxDescription("GridLine.Visible")]
      [NotifyParentProperty(true)]
      public bool Visible {
         get {
            return m_visible;
         }
         set {
            m_visible = value;
            Repaint();
         }
      }

      /// <summary>
      /// Returns or sets the ticks mode (the way ticks can be shown) of a <see cref="GridLine"/>.
      /// </summary>
      [SfxDescription("GridLine.TickMark")]
      [DefaultValue(TickMark.Outside)]
      [NotifyParentProperty(true)]
      public TickMark TickMark {
         get {
            return m_tickMark;
         }
         set {
            m_tickMark = value;
            Repaint();
         }
      }

      /// <summary>
      /// Returns whether the attributes should be serialized.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool ShouldSerializeVisible() {
         // Compared against the Major-dependent default, matching what Serialize writes.
         return m_visible != DefaultVisible;
      }
   }

   /// <summary>
   /// Encapsulates the grids and ticks used on a per-axis basis.
   /// </summary>
   [TypeConverter(typeof(ExpandableObjectConverter))]
   public sealed class Grids : IRequiresAmbient, IPersistable {
      private IAmbient m_ambient;
      private GridLine m_major;
      private GridLine m_minor;
      private AmbientColor m_interlacedColor;
      private bool m_interlaced;

      /// <summary>
      /// Constructs a new <see cref="Grids"/>-object.
      /// </summary>
      public Grids() {
         m_major = new GridLine();
         m_major.Major = true;
         m_major.Visible = true;
         // Set explicitly to dotted, which matches the Major default style.
         m_major.Style = System.Drawing.Drawing2D.DashStyle.Dot;
         m_interlacedColor = new AmbientColor(ElementColor.Foreground);
      }

      internal Grids(IAmbient ambient) : this() {
         m_ambient = ambient;
         // Only the major line receives the ambient here; the minor line does not exist yet and is
         // created with the ambient later, on first access.
         AmbientUtils.SetAmbient(m_major, ambient);
      }

      void IRequiresAmbient.SetAmbient(IAmbient ambient) {
         m_ambient = ambient;
         AmbientUtils.SetAmbient(m_major, ambient);
         // m_minor may still be null at this point.
         AmbientUtils.SetAmbient(m_minor, ambient);
      }

      void IPersistable.Serialize(bool bSave, IPersistBase persist) {
         FileContents fc = (FileContents)persist.FileContents;
         // Loading may replace both lines with new objects, so references taken before a load
         // point to objects no longer used.
         m_major = (GridLine)persist.Serialize("Major", m_major, "GridLine", default(ObjFlags));
         // m_minor may come back null when loading, and the Minor getter then creates it on
         // demand.
         m_minor = (GridLine)persist.Serialize("Minor", m_minor, "GridLine", default(ObjFlags));
         if (!bSave) {
            // A freshly loaded line does not carry the Major flag, so it is set again after
            // loading to keep the major defaults.
            m_major.Major = true;
         }
         if ((fc & FileContents.General) != 0) {
            persist.Serialize("Interlaced", ref m_interlaced, false);
         }
         if ((fc & FileContents.ColorsAndStyles) != 0) {
            m_interlacedColor.Serialize("InterlacedColor", persist);
         }
      }

      private void Repaint(RepaintFlags flags) {
         if (m_ambient != null) {
            m_ambient.Repaint(flags);
         }
      }

      /// <summary>
      /// Returns a <see cref="String"/> that represents the current <see cref="Grids"/>-object.
      /// </summary>
      /// <returns>A <see cref="String"/> that represents the current <see cref="Grids"/>-object.</returns>
      public override String ToString() {
         return "Gridlines and Tickmarks";
      }

      /// <summary>
      /// Returns the <see cref="GridLine"/>-object used to show Major gridlines and ticks.
      /// </summary>
      [SfxDescription("Grids.Major")]
      [NotifyParentProperty(true)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public GridLine Major {
         get {
            return m_major;
         }
      }

      /// <summary>
      /// Returns the <see cref="GridLine"/>-object used to show Minor gridlines and ticks.
      /// </summary>
      [NotifyParentProperty(true)]
      [SfxDescription("Grids.Minor")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public GridLine Minor {
         get {
            // Created lazily so an unused minor grid is never saved; ShouldSerializeMinor relies
            // on the field staying null until first access.
            if (m_minor == null) {
               m_minor = new GridLine(m_ambient);
            }
            return m_minor;
         }
      }

      /// <summary>
      /// Returns or sets whether interlaced axis grids should be shown between the specific (usually Major) gridlines.<br></br>
      /// Interlaced gridlines allow you to make the plot background easier to read.
      /// </summary>
      [SfxDescription("Axis.Interlaced")]
      [DefaultValue(false)]
      [NotifyParentProperty(true)]
      public bool Interlaced {
         get {
            return m_interlaced;
         }
         set {
            m_interlaced = value;
            // Interlacing also triggers an AxisRange repaint, while a color change only repaints
            // the plot area.
            Repaint(RepaintFlags.PlotArea | RepaintFlags.AxisRange);
         }
      }

      /// <summary>
      /// Returns or sets the <see cref="System.Drawing.Color"/> of Interlaced Axis gridlines.
      /// </summary>
      [SfxDescription("Axis.InterlacedColor")]
      [NotifyParentProperty(true)]
      public System.Drawing.Color InterlacedColor {
         get {
            // The color comes from the ambient until one is set explicitly;
            // ShouldSerializeInterlacedColor saves it only in that case.
            return m_interlacedColor.Get(m_ambient);
         }
         set {
            m_interlacedColor.Set(value);
            Repaint(RepaintFlags.PlotArea);
         }
      }

      /// <summary>
      /// Returns whether the attributes should be serialized.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool ShouldSerializeMinor() {
         return m_minor != null;
      }

      /// <summary>
      /// Returns whether the attributes should be serialized.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool ShouldSerializeInterlacedColor() {
         return !m_interlacedColor.IsFromAmbient;
      }
   }
}
