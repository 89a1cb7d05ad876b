/*
 * Represents a shaded band on an axis between From and To, filled with a back color when the chart
 * paints it. It also serves as a highlight target, a hit-test element, a UI command target and a
 * caption source. The From, To, FontStyle, BackColor, Visible and Text setters each trigger a
 * repaint. UI requests the section doesn't answer itself go to a fallback UI object, which
 * PaintSection sets to the axis being painted or which the FallBackUIObject setter supplies.
 * Serialization writes only the parts whose FileContents flags are set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	#region AxisSection
	public class AxisSection : AxisSectionBase,
		DravoTec.NetIEClient.Internal.IPersistable, IRequiresAmbient, IRequiresIndex, IUIObject, IHighlightObject,ITextSource,ILegendBoxItem {

		/// <summary>
		/// Receives the new caption under this section's index whenever Text is set; it is assigned
		/// through ITextSource.SetSource.
		/// </summary>
		private ICaptionSetter m_textMarker;
		private FontStyle m_fontStyle;
		private double m_dFrom;
		private double m_dTo;
		private AmbientColor m_backColor;
		private int m_iSeries;
		private int m_iPoint;
		/// <summary>
		/// Handles the UI strings and commands the section doesn't handle itself; it is reassigned
		/// to the axis on each visible, non-transparent paint.
		/// </summary>
		private IUIObject m_FallBackUIObject;
		private int m_nIndex;
		private bool m_bVisible;
		private string m_sText;
		private Axis m_axis;
		/// <summary>
		/// When this is set and an axis is present, IsHighlight matches by axis value instead of by
		/// this section.
		/// </summary>
		internal bool isHighlightSuppressed;

		#region IPersistable Members

		/// <summary>
		/// Visible and Text are written in every mode. From and To are written only with the Scale
		/// flag, BackColor only with ColorsAndStyles and FontStyle only with Fonts, each paired
		/// with the value the constructor assigns.
		/// </summary>
		void DravoTec.NetIEClient.Internal.IPersistable.Serialize(bool saving, IPersistBase pb) {
			FileContents content = (FileContents)pb.FileContents;
			this.SerializeSectionBase(pb);
			pb.Serialize("Visible", ref m_bVisible, true);
			pb.Serialize("Text", ref m_sText);
			if((content & FileContents.Scale) > 0) {
				pb.Serialize("From", ref m_dFrom, double.NegativeInfinity);
				pb.Serialize("To", ref m_dTo, double.PositiveInfinity);
			}
			if((content & FileContents.ColorsAndStyles) > 0) {
				m_backColor.Serialize("BackColor", pb);
			}
			if((content & FileContents.Fonts) > 0) {
				m_fontStyle = (FontStyle) pb.Serialize("FontStyle",(Enum)m_fontStyle, FontStyle.Regular);
			}
		}

		#endregion

		#region IRequiresIndex Members

		/// <summary>
		/// The owning collection calls this with the item's position; that index tags captions and
		/// the Identity string.
		/// </summary>
		void IRequiresIndex.SetIndex(int index) {
			m_nIndex = index;
		}

		#endregion

		[EldevexDescription("AxisSection.From")]
		[NotifyParentProperty(true)]
		[DefaultValue(double.NegativeInfinity)]
		public double From {
			get { return m_dFrom; }
			set { m_dFrom = value; this.Repaint(); }
		}

		[EldevexDescription("AxisSection.To")]
		[NotifyParentProperty(true)]
		[DefaultValue(double.PositiveInfinity)]
		public double To {
			get { return m_dTo; }
			set { m_dTo = value; this.Repaint(); }
		}

		[EldevexDescription("AxisSection.FontStyle")]
		[NotifyParentProperty(true)]
		[DefaultValue(FontStyle.Regular)]
		public FontStyle FontStyle {
			get { return m_fontStyle; }
			set { m_fontStyle = value; this.Repaint(); }
		}

		[EldevexDescription("AxisSection.BackColor")]
		public Color BackColor {
			// Resolved through the ambient until a color is set, so a new section follows the
			// ambient marker color.
			get { return m_backColor.Get(this.Ambient); }
			set { m_backColor.Set(value); this.Repaint(); }
		}


		[DefaultValue(true)]
		[EldevexDescription("AxisSection.Visible")]
		[NotifyParentProperty(true)]
		public bool Visible {
			get { return m_bVisible; }
			set { m_bVisible = value; this.Repaint(); }
		}

		[NotifyParentProperty(true)]
		[EldevexDescription("AxisSection.Text")]
		public string Text {
			get { return m_sText; }
			// The caption owner, if one was set through ITextSource, is told the new text under
			// this section's index before it is stored.
			set {
				if(m_textMarker != null) {
					m_textMarker.SetCaption(this.m_nIndex, value);
				}
				m_sText = value;
				this.Repaint();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Series {
			get { return m_iSeries; }
			set { m_iSeries = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Point {
			get { return m_iPoint; }
			set { m_iPoint = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Axis Axis {
			get { return m_axis; } internal set { m_axis = value; }
		}

		internal IUIObject FallBackUIObject {
			set {
				m_FallBackUIObject = value;
			}
		}

		public AxisSection()
			: base(null) {
			m_fontStyle = FontStyle.Regular;
			m_dFrom = double.NegativeInfinity;
			m_dTo = double.PositiveInfinity;
			m_iSeries = m_iPoint = -3;
			m_backColor = new AmbientColor(ElementColor.Marker);
			m_bVisible = true;
		}

		/// <summary>
		/// Starts from the parameterless defaults and then replaces the range and color; setting
		/// the color makes ShouldSerializeBackColor return true.
		/// </summary>
		public AxisSection(double from,double to,Color backColor)
			: this() {
			m_dFrom = from;
			m_dTo = to;
			m_backColor.Set(backColor);
		}




		#region ITextSource Members

		void ITextSource.SetSource(ICaptionSetter source) {
			m_textMarker = source;
		}

		#endregion

		#region IHitTestElement Members

		HitType IHitTestElement.HitType {
			get { return HitType.AxisSection; }
		}

		object IHitTestElement.ContextData {
			// Reads the value the axis last hit-tested, so the Axis property must already be set.
			get { return m_axis.LastHitValue; }
		}

		#endregion

		#region IUIObject Members

		/// <summary>
		/// The fallback builds its menu first; then the AxisGrid command's check mark is synced
		/// with the major grid's visibility.
		/// </summary>
		int IUIObject.GetCommandMenu() {
			m_FallBackUIObject.GetCommandMenu();
			this.Ambient.GetCommand(CommandId.AxisGrid).Checked = this.Grids.Major.Visible;
			return 35;
		}

		/// <summary>
		/// HandleCommand runs first, and if it clears bContinue the event ends here. Otherwise
		/// bContinue is reset to false before the fallback sees it, so only the fallback can set it
		/// again.
		/// </summary>
		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool bNotifyUI) {
			HandleCommand(sender, e);
			if(!e.bContinue) {
				return;
			}
			else if(m_FallBackUIObject != null) {
				e.bContinue = false;
				m_FallBackUIObject.OnCommandEvent(sender, e, ref bNotifyUI);
				return;
			}
		}

		/// <summary>
		/// Identity prefixes the fallback's identity with S and this index: at index 2 with a
		/// fallback identity of A, the result is S,2,A. All other requests go to the fallback.
		/// </summary>
		string IUIObject.GetString(UIString index) {
			switch(index) {
				case UIString.Text:
					return this.ToString();
				case UIString.Identity: {
					string regexBase = m_FallBackUIObject.GetString(UIString.Identity);
					return string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0},{1},{2}",'S',this.m_nIndex,regexBase);
				}
			}
			return m_FallBackUIObject.GetString(index);
		}

		bool IUIObject.MouseTrack(int screenX, int screenY) {
			return false;
		}

		#endregion

		#region IHighlightObject Members

		/// <summary>
		/// Without an axis, or with highlighting not suppressed, the resolver matches this section.
		/// Otherwise it matches axis values greater than the hit volume, which must be a boxed
		/// double. Both paths request immediate mode and report a hit.
		/// </summary>
		bool IHighlightObject.IsHighlight(Chart chart, object volume, HighlightEventArgs e) {
			if(this.m_axis == null || !this.isHighlightSuppressed) {
				e.Resolver = new AxisSectionResolver(chart, this.m_axis, this);
				e.Mode |= HighlightModes.Immediate;
				return true;
			}
			e.Resolver = new AxisValueResolver(chart, this.m_axis, (double)volume, HighlightCondition.GreaterThan, true);
			e.Mode |= HighlightModes.Immediate;
			return true;
		}

		/// <summary>
		/// With no active highlight, both states are Normal and false is returned; otherwise the
		/// bar and text states are looked up separately against the same section test.
		/// </summary>
		internal bool GetHighlightStates(SeriesPaintMark paint, out HighlightState stateBar, out HighlightState stateText) {
			if(paint.IsHighlightActive()) {
				AxisSectionTest test = new AxisSectionTest(this.m_axis, this);
				stateBar = paint.m_highlightManager.GetState(HighlightType.AxisSection, test);
				stateText = paint.m_highlightManager.GetState(HighlightType.AxisSectionText, test);
				return true;
			}
			stateBar = stateText = HighlightState.Normal;
			return false;
		}

		/// <summary>
		/// Nothing is drawn when the section is hidden or transparent. The graphics object's
		/// current object names this section only while filling and is cleared afterwards.
		/// Monochrome charts swap in light gray before the highlight state adjusts the color.
		/// </summary>
		internal void PaintSection(SeriesPaintMark paint, Axis axis, HighlightState state) {
			Color clrBack = this.BackColor;
			if(!this.m_bVisible) {
				return;
			}
			if(clrBack != Color.Transparent) {
				object r2 = null;
				paint.m_gx.CurrentObject = this;

				m_FallBackUIObject = axis;

				if(paint.IsStyle(ChartStyles.Monochrome)) {
						clrBack = Color.LightGray;
				}
				clrBack = paint.GetHighlightColor(clrBack, state);
				Brush brush = new SolidBrush(clrBack);
				paint.FillAxisRange(brush, clrBack, m_dFrom, m_dTo, axis);
				brush.Dispose();
				paint.m_gx.CurrentObject = r2;
			}
		}

		#endregion

		/// <summary>
		/// When there is no text, returns the range in the current culture, e.g. From 0 To 10.
		/// </summary>
		public override string ToString() {
			if(string.IsNullOrEmpty(m_sText)) {
				return string.Format(System.Globalization.CultureInfo.CurrentCulture, "From {0} To {1}", m_dFrom, m_dTo);
			}
			return m_sText;
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor() {
			return !m_backColor.IsFromAmbient;
		}
	}
	#endregion


}
