/*
 * Keeps the custom grid lines of one axis and takes them through drawing, label measuring, hit
 * testing and the legend. Each line added gets the collection's axis, and setting Axis passes the
 * new axis to every line already held. HitTest uses the same draw loop as ApplyToItems and stops
 * at the first line that the painter's detection reports. For the legend, BeforeLoop sets the
 * painter's first, last, step and current index, and then NextItem is called again and again until
 * it returns false. ConditionalHighlightAttributes holds a series, point and condition that are
 * persisted with defaults.
 */
namespace DravoTec.NetIEClient 
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Drawing.Drawing2D;

	/*------------------------------------------------------------------------*/	
	public sealed class CustomGridLineCollection : LabelAwareCollection, Internal.IRequiresAmbient, Internal.ILegendItemCollection
	{
		/// <summary>
		/// Axis that is assigned to each line when it is added; it is null when the collection is
		/// built through the public constructor.
		/// </summary>
		Axis	m_axis;
		/*--------------------------------------------------------------------*/
		public CustomGridLineCollection()
			:this(null, null)
			{}
	
		internal CustomGridLineCollection(Internal.IAmbient ambient, Axis axis) 
			:base(ambient, true, Internal.RepaintFlags.TICKS_SIZE|Internal.RepaintFlags.CUSTOMLINES_CUSTOMLABELS)
		{
			m_axis				= axis;
		}
			
		/*--------------------------------------------------------------------*/
		protected override object NewItem()
		{
			// The base collection creates its items here, and the typed indexer and the loops
			// below cast them back to CustomGridLine.
			return new CustomGridLine();
		}

		void Internal.IRequiresAmbient.SetAmbient(Internal.IAmbient ambient)
		{
			base.SetAmbient(ambient);
		}
		/*--------------------------------------------------------------------*/
		internal void ApplyToItems(SeriesPaintMark painter, Axis axis, bool bPlacement)
		{
			foreach (CustomGridLine line in this) 
				line.Draw(painter, axis, bPlacement);
		}

		internal void MeasureLabels(Internal.ScaleInfoBase scaleInfo, Axis axis, 
			Internal.RepaintFlags flags, ref Rectangle rect, Internal.IGraphicsEx g)
		{
			// The result is the larger of each field over all counted lines rather than their sum,
			// so two labels measuring 30 and 50 leave the field that AddMargin fills at 54 and not
			// 88 (each width plus 4 padding).
			foreach(CustomGridLine line in this)
			{
				if (line == null) continue;
				Internal.RepaintFlags lineFlags = line.GetRepaintFlags(scaleInfo, axis);
				// A line counts only when its repaint flags share at least one bit with the
				// requested flags.
				if ((flags & lineFlags) == 0) continue;
				Rectangle label = new Rectangle(0,0,0,0);
				Size sz = g.MeasureString(line.BuildLabel(axis), line.Font).ToSize();
				AdornmentPainter.AddMargin(ref label, lineFlags, sz.Width+4);
				rect.X = Math.Max(rect.X, label.X);
				rect.Y = Math.Max(rect.Y, label.Y);
				rect.Width = Math.Max(rect.Width, label.Width);
				rect.Height = Math.Max(rect.Height, label.Height);
			}
		}
		/*--------------------------------------------------------------------*/
		internal Internal.IUIObject HitTest(SeriesPaintMark painter, Axis axis, bool bPlacement)
		{
			// Each line is redrawn through the painter in collection order and the painter's
			// detection is checked after each one. So on an overlap the earlier line wins, and
			// null is returned when no line is hit.
			Internal.IUIObject	site=null;
			foreach (CustomGridLine line in this) 
			{
				line.Draw(painter, axis, bPlacement);
				if (painter.DetectCheck()) 
				{
					site = line;
					break;
				}
			}
			return site;
		}
		/*--------------------------------------------------------------------*/
		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding(item, index);
			CustomGridLine line = (CustomGridLine)item;
			// The cast throws InvalidCastException for an item that is not a CustomGridLine; the
			// axis is set after the base preparation.
			line.Axis = m_axis;
		}
		/*--------------------------------------------------------------------*/
		public new CustomGridLine this[int index] { get {return (CustomGridLine)base[index];}}
		/// <summary>
		/// The setter is internal and hidden from the designer; it keeps every held line on the
		/// same axis as the collection.
		/// </summary>
		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Axis Axis { get {return m_axis;} internal set
		{
			m_axis = value;
			foreach (CustomGridLine line in this)
				line.Axis = value;
		} }
		/// <summary>
		/// These typed wrappers only narrow the parameter types and pass the call to the base
		/// collection.
		/// </summary>
		public void AddRange(CustomGridLine[] items) { base.AddRange(items); }
		public void Add(CustomGridLine constLine) { base.Add(constLine); }
		public void Insert(int index, CustomGridLine item) { base.Insert(index, item); }
		public void CopyTo(CustomGridLine[] items, int index) { base.CopyTo(items, index); }
		public void Remove(CustomGridLine item) { base.Remove(item); }

		/*--------------------------------------------------------------------*/
		#region ILegendItemCollection implementation

		bool Internal.ILegendItemCollection.ShowInLegend { get { return Count!=0;}}

		int Internal.ILegendItemCollection.CountVisible()
		{
			// This reports the label collection's CountNotEmpty rather than Count, which
			// ShowInLegend uses.
			return ((Internal.ILabelCollection)this).CountNotEmpty;
		}
		
		bool Internal.ILegendItemCollection.HasKeyLegends { get { return false;} }

		bool Internal.ILegendItemCollection.DrawLine(Internal.PaintMarkBase painter) { return true; }
		
		/// <summary>
		/// Example with Count 3: forward gives first 0, last 2, step 1, current -1; reversed gives
		/// first 2, last 0, step -1, current 3. With Count 0, current already equals last, so
		/// NextItem stops at once in either direction.
		/// </summary>
		void Internal.ILegendItemCollection.BeforeLoop(Internal.PaintMarkBase painter, bool bReversed, bool bHor, ref bool bChangeSeriesInfo)
		{
			painter.m_firstSeries=0;
			painter.m_lastSeries=Count-1;
			if (bReversed) 
				AdornmentPainter.Swap(ref painter.m_firstSeries, ref painter.m_lastSeries);
			painter.m_seriesSign = bReversed ? -1 : 1;
			painter.m_currentSeries = painter.m_firstSeries-painter.m_seriesSign;
		}
		
		void Internal.ILegendItemCollection.AfterLoop(Internal.PaintMarkBase painter) {}
			
		bool Internal.ILegendItemCollection.NextItem(Internal.PaintMarkBase painter, bool bHor, out String txt, out String legText, 
			out Internal.ILegendBoxItem legItem, out int iItem)
		{
			legText = txt = null;
			iItem=-1;
			legItem=null;
			// The loop ends when the previous call reached the last index; the out values then
			// stay null or -1.
			if (painter.m_currentSeries == painter.m_lastSeries) 
				return false;
			painter.m_currentSeries += painter.m_seriesSign;
			iItem = painter.m_currentSeries;
			CustomGridLine line=this[painter.m_currentSeries];
			// The legend symbol is drawn as a plain line in the grid line's color, width and dash
			// style, and the pen and marker flags ask the painter to build them.
			painter.m_attributesThis.markerShape = MarkerShape.None;
			painter.m_attributesThis.color = line.Color;
			painter.m_attributesThis.line.width = (short)line.Width;
			painter.m_attributesThis.line.dashStyle = line.Style;
			painter.m_dwTypeProp |= Internal.GalleryProp.NeedPen | Internal.GalleryProp.Marker;
			// Dimming or highlighting is applied only when the painter is in a highlight mode,
			// using the series and point kept in the line's Highlight.
			if (painter.m_modeHighlight!=0)
			{
				ConditionalHighlightAttributes attribs=line.Highlight;
				painter.DimOrHighlight(attribs.Series, attribs.Point, false);
			}
			painter.CreateGDIObjects(false);
			legText = line.Text;
			legItem = line;
			return true;
		}

		Size Internal.ILegendItemCollection.GetTextExtent(Internal.IGraphicsEx g, Font font, 
			out bool bUseFont, out Size lineExtent)
		{
			// No separate line extent is reported; the size comes from the label collection with
			// its flag passed as false.
			lineExtent = Size.Empty;
			return ((Internal.ILabelCollection)this).GetTextExtent(g, font, false, out bUseFont);
		}

		bool Internal.ILegendItemCollection.GetHighlightArgs(Chart chart, int iItem, 
			Internal.Highlight.HighlightEventArgs e)
		{
			// iItem is the index that NextItem handed out, so it must be within range.
			CustomGridLine line=this[iItem];
			return ((Internal.Highlight.IHighlightObject)line).IsHighlight(chart, null, e);
		}

		Internal.ILabelCollection Internal.ILegendItemCollection.Labels { get { return this;}}
		#endregion
	}

	/*------------------------------------------------------------------------*/
	public sealed class ConditionalHighlightAttributes : Internal.IPersistable
	{
		int						m_iSeries; 
		int						m_iPoint; 
		HighlightCondition		m_condition;
		public ConditionalHighlightAttributes ()
		{
			// -3 matches the defaults used in Serialize.
			m_iSeries = m_iPoint = -3;
			m_condition = HighlightCondition.GreaterThan;
		}
		void Internal.IPersistable.Serialize(bool bWrite, Internal.IPersistBase persist)
		{
			persist.Serialize("Series", ref m_iSeries, -3);
			persist.Serialize("Point", ref m_iPoint, -3);
			// Condition is serialized through the value-returning overload and the result is
			// assigned back.
			m_condition = (HighlightCondition)persist.Serialize("Condition", m_condition, HighlightCondition.None);
		}
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int Series {get {return m_iSeries;} set {m_iSeries=value;}}
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int  Point {get {return m_iPoint;} set {  m_iPoint=value;}}
		[
		Browsable(false)
		]
		public HighlightCondition Condition { get {return m_condition;} set {m_condition=value;}}
	}
}
