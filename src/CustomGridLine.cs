using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;

using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Describes an element of the grid that is not equally distributed along the
	/// X or Y axes. For instance, a constant value is declared in a CustomGridLine
	/// object.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class CustomGridLine : Line, IRequiresAmbient, IRequiresIndex,
		ITextSource, IPersistable, IUIObject, IDisposable, IHighlightObject, ILegendBoxItem
	{
		ICaptionSetter m_captionSetter;
		double m_value;
		CustomGridLineStyles m_styles;
		string m_text;
		AmbientColor m_textColor;
		AmbientFont m_font;
		Link m_link;
		StringAlignment m_alignment;
		StringAlignment m_lineAlignment;
		Int32 m_index;
		Axis m_axis;
		ConditionalHighlightAttributes m_highlight;

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomGridLine"/> class.
		/// </summary>
		public CustomGridLine()
			: base(ElementColor.btnFace)
		{
			m_text = String.Empty;
			m_textColor = new AmbientColor(ElementColor.Text);

			m_font = new AmbientFont();
			m_highlight = new ConditionalHighlightAttributes();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomGridLine"/> class.
		/// </summary>
		/// <param name="value">The value of the line.</param>
		/// <param name="text">The attached text.</param>
		public CustomGridLine(double value, string text)
			: this()
		{
			m_value = value;
			m_text = text;
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			m_font.Dispose();
		}

		#endregion

		#region IRequiresAmbient Members

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);

			// The link is created lazily and may not exist yet. If it does, it must be rebound to
			// the new ambient's link host.
			if(m_link != null)
				m_link.Init(this, (ILinkHost) ambient);
		}

		#endregion

		#region ITextSource Members

		void ITextSource.SetSource(ICaptionSetter setter)
		{
			m_captionSetter = setter;
		}

		#endregion

		#region IRequiresIndex Members

		void IRequiresIndex.SetIndex(int index)
		{
			m_index = index;
		}

		#endregion

		#region IPersistable Members

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			bool bScale = (persist.FileContents & FileContents.Scale) != 0;
			if(bScale)
				persist.Serialize("Value", ref m_value, 0d);

			if((persist.FileContents & FileContents.Text) != 0)
				persist.Serialize("Text", ref m_text);

			if((persist.FileContents & FileContents.General) != 0)
			{
				m_styles = (CustomGridLineStyles) persist.Serialize("Flags", m_styles, CustomGridLineStyles.None);
				// In XML, the visibility flags are also written as separate booleans. ShowText and
				// ShowLine are stored inverted from their Hide bits. The results are folded back
				// into m_styles after the packed Flags value.
				if((persist.Flags & PersFlags.XML) != 0)
				{
					uint nFlags = (uint) m_styles;
					nFlags = AdornmentPainter.SerializeFlag(persist, "ShowText", nFlags, (uint) CustomGridLineStyles.HideText, true, false);
					nFlags = AdornmentPainter.SerializeFlag(persist, "ShowLine", nFlags, (uint) CustomGridLineStyles.HideLine, true, false);
					nFlags = AdornmentPainter.SerializeFlag(persist, "OutsideText", nFlags, (uint) CustomGridLineStyles.OutsideText, false, true);
					m_styles = (CustomGridLineStyles) nFlags;
				}

				m_alignment = (StringAlignment) persist.Serialize("Alignment", m_alignment, StringAlignment.Near);
				m_lineAlignment = (StringAlignment) persist.Serialize("LineAlignment", m_lineAlignment, StringAlignment.Near);
				// Link returns the existing link, or a newly read one, so m_link may stay null.
				m_link = Link.DeserializeLink(persist, m_link);
				
				m_highlight = (ConditionalHighlightAttributes) persist.Serialize("Highlight", m_highlight, "ConditionalHighlightAttributes", 0);				
			}

			if((persist.FileContents & FileContents.Fonts) != 0)
				m_font.Serialize("Font", persist);

			if((persist.FileContents & FileContents.ColorsAndStyles) != 0)
			{
				m_textColor.Serialize("TextColor", persist);
				// Base line settings (color, style) are persisted only with ColorsAndStyles, after
				// the text color.
				Serialize(persist);
			}
		}

		#endregion

		#region Private Methods

		internal String BuildLabel(Axis axis)
		{
			// Without ShowValue the plain text is returned as is. With ShowValue the formatted
			// value is appended after "=", or used alone when the text is empty. A null axis, as
			// in the UI label, adds no value.
			if((m_styles & CustomGridLineStyles.ShowValue) == 0)
				return m_text;

			StringBuilder sb = new StringBuilder(m_text);

			if(axis != null)
			{
				if(sb.Length > 0)
					sb.Append("=");
				sb.Append(axis.GetActiveValueFormat().FormatNumber(m_value));
			}
			return sb.ToString();
		}

		internal void Draw(SeriesPaintMark mark, Axis axis, bool back)
		{
			IGraphicsEx gx = mark.m_gx;
			if((m_styles & CustomGridLineStyles.Hide) != 0)
				return;
			ScaleInfoBase scaleInfoBase = mark.m_scaleInfo;
			gx.CurrentObject = this;
			Rectangle rcMargins;
			bool bHorz = axis.IsHorizontal(scaleInfoBase);
			HighlightState hl = HighlightState.Normal;
			if(mark.IsHighlightActive())
			{
				hl = mark.m_highlightManager.GetState(HighlightType.CustomGridLine, this);
			}
			// The value -1 means no tick position was produced. The text depends on it, so
			// skipping the line (for example, a BackOnly line on the front pass) also skips the
			// label on that pass.
			int v = -1;
			bool bDrawLine;
			if(!back)
				bDrawLine = (m_styles & CustomGridLineStyles.BackOnly) == 0;
			else
				bDrawLine = ((m_styles & CustomGridLineStyles.BackOnly) != 0) || mark.IsFlag(AttributesFlags.Show3D);
			if(bDrawLine)
				v = mark.DrawAxisTick(back, m_value, axis, bHorz, this, ((m_styles & CustomGridLineStyles.HideLine) == 0), hl);
			bool bDrawText;
			// No label is drawn in a rotated view or when HideText is set.
			if((!mark.m_rotatedView) && ((m_styles & CustomGridLineStyles.HideText) == 0))
			{
				bDrawText = v != -1;
			}
			else
			{
				bDrawText = false;
			}
			if(bDrawText)
			{
				Font font = this.Font;
				// Labels on a horizontal axis are rotated by 900. This unit appears to be tenths
				// of a degree, giving 90 degrees, so the text runs along the vertical line.
				int nAngle = bHorz ? 900 : 0;
				Color color;
				if(mark.IsStyle(ChartStyles.Monochrome))
				{
					color = Color.Black;
				}
				else if((m_styles & CustomGridLineStyles.ColorText) != 0)
				{
					color = Color;
				}
				else
				{
					color = TextColor;
				}
				if(mark.IsHighlightActive())
				{
					color = mark.GetHighlightColor(color, hl);
				}
				StringAlignment stringAlignment;
				// Outside text is placed in a margin beside the plot area, and Center alignment
				// has no margin, so it always stays inside. The margin index depends on the
				// Near/Far choice and on the axis orientation.
				if((m_styles & CustomGridLineStyles.OutsideText) != 0 && (this.m_alignment != StringAlignment.Center))
				{
					Rectangle[] array = scaleInfoBase.GetMarginsArray();
					// The alignment flips when the text goes outside. Near text sits in the
					// near-side margin and is anchored to its Far edge, so it hugs the plot area
					// instead of the outer border.
					if(this.m_alignment == StringAlignment.Near)
					{
						stringAlignment = StringAlignment.Far;
						if(bHorz)
						{
							rcMargins = array[3];
						}
						else
						{
							rcMargins = array[0];
						}
					}
					else
					{
						stringAlignment = StringAlignment.Near;
						if(bHorz)
						{
							rcMargins = array[1];
						}
						else
						{
							rcMargins = array[2];
						}
					}
				}
				else
				{
					stringAlignment = this.m_alignment;
					rcMargins = scaleInfoBase.m_rcChart;
				}
				DrawText drawText = new DrawText(color, stringAlignment, this.m_lineAlignment, DrawTextStyles.SingleLine, nAngle, true);
				string label = this.BuildLabel(axis);
				SizeF sizeF = gx.MeasureString(label, font);
				Size size = sizeF.ToSize();
				// The band is shrunk by 2 logical units at each end, so the label stays clear of
				// the band's edges.
				int nInflate = scaleInfoBase.LogicalToPhysical(0x2);
				if(!bHorz)
				{
					// The label band is centered on the line and is twice the text height. For
					// example, with v = 100 and a height of 12, the band covers 88 to 112.
					rcMargins.Y = v - size.Height;
					rcMargins.Height = size.Height * 2;
					rcMargins.Inflate(-nInflate, 0);
				}
				else
				{
					rcMargins.X = v - size.Height;
					rcMargins.Width = size.Height * 2;
					rcMargins.Inflate(0, -nInflate);
				}
				// During hit detection, the label's rectangle is filled with the detection brush
				// and no text is drawn. Width and height are swapped for rotated text, so the
				// filled area matches what would be painted.
				if(mark.m_bDetecting)
				{
					StringAlignment horzAlign;
					StringAlignment vertAlign;
					if(bHorz)
					{
						horzAlign = this.m_lineAlignment;
					}
					else
					{
						horzAlign = stringAlignment;
					}
					if(bHorz)
					{
						vertAlign = stringAlignment;
					}
					else
					{
						vertAlign = this.m_lineAlignment;
					}
					if(bHorz)
					{
						AdornmentPainter.Rotate(ref size);
					}
					Rectangle rcFill = AdornmentPainter.AlignRectangle(ref rcMargins, ref size, horzAlign, vertAlign, bHorz, false);
					gx.FillRectangle(mark.m_brushFill, rcFill);
				}
				else
				{
					// The band is rotated to match the text angle of 900 before drawing, because
					// the text is laid out in the rotated frame.
					if(bHorz)
					{
						AdornmentPainter.Rotate(ref rcMargins);
					}
					drawText.DrawString(gx, font, label, ref rcMargins);
				}
				// The DrawText object is disposed on every drawing path. It may hold graphics
				// resources created for this call.
				drawText.Dispose();
			}
			gx.CurrentObject = null;
		}

		void RepaintLayout()
		{
			if(base.Ambient != null)
			{
				base.Ambient.Repaint(RepaintFlags.Redraw |
					RepaintFlags.Layout | RepaintFlags.Prepare |
					RepaintFlags.Data | RepaintFlags.Calc);
			}
		}

		internal RepaintFlags GetRepaintFlags(ScaleInfoBase scaleInfo, Axis axis)
		{
			// Zero means the line needs no extra margin. That holds whenever the text is hidden,
			// drawn inside, or centered.
			RepaintFlags rf = 0;
			if((m_styles & CustomGridLineStyles.OutsideText) != 0)
			{
				if(this.m_alignment != StringAlignment.Center && (m_styles & CustomGridLineStyles.HideText) == 0)
				{
					bool bHorz = axis.IsHorizontal(scaleInfo);
					if(this.m_alignment != StringAlignment.Near)
					{
						// The bits returned here follow the margin chosen in Draw: Far picks
						// margin 2 (vertical axis) or 1 (horizontal axis) and returns MarginRight
						// or MarginTop. Near picks margin 0 or 3 and returns MarginLeft or
						// MarginBottom. Change both places together, or the layout will reserve
						// the wrong margin.
						rf = bHorz ? RepaintFlags.MarginTop : RepaintFlags.MarginRight;
					}
					else
					{
						rf = bHorz ? RepaintFlags.MarginBottom : RepaintFlags.MarginLeft;
					}
				}
			}
			return rf;
		}
		#endregion

		#region IHitTestElement Members
		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.CustomGridLine;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region IUIObject Members
		int IUIObject.GetCommandMenu()
		{
			Ambient.GetCommand(CommandId.ShowText).Checked = ShowText;

			// 39 identifies the context menu for this element. ShowText's check state is refreshed
			// before the menu is returned.
			return 39;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool bChanged)
		{
			switch((CommandId) e.nID)
			{
				case CommandId.Color:
					Color prevColor = Color;
					// Only the RGB value comes from the palette. The current alpha is kept, so
					// transparency survives a color pick.
					Color = Color.FromArgb(prevColor.A, Ambient.GetPaletteColor(e.nID2));
					break;

				case CommandId.TextColor:
					Color prevText = TextColor;
					TextColor = Color.FromArgb(prevText.A, Ambient.GetPaletteColor(e.nID2));
					break;

				case CommandId.Font:
					Font = AdornmentPainter.HandleFontDialog(Font, ref bChanged);
					break;

				case CommandId.ShowText:
					ShowText = !ShowText;
					break;

				case CommandId.PointLabels: 
				case CommandId.Gallery:
				default:
					// Unhandled commands are passed on for other handlers to process.
					e.bContinue = true;
					break;
			}				
		}

		string IUIObject.GetString(UIString uiStr)
		{
			switch(uiStr)
			{
				case UIString.Text:
					return BuildLabel(null);

				case UIString.Identity:
					if(m_axis != null)
					{
						string str = ((IUIObject) m_axis).GetString(UIString.Identity);
						// Format: G, index, then the axis's own MinMax label, built with the
						// invariant culture so it parses the same way everywhere. The result is
						// null when no axis is attached.
						return String.Format(System.Globalization.CultureInfo.InvariantCulture,
							"{0},{1},{2}", (Char) 'G', m_index, str);
					}
					break;
			}
			return null;			
		}

		object IUIObject.GetValue(UIValue type)
		{
			switch(type)
			{
				case UIValue.BackColor:
					return Color;

				case UIValue.Link:
					return m_link;

				case UIValue.TextColor:
					return TextColor;
			}
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}
		#endregion

		#region IHighlightObject Members
		bool IHighlightObject.IsHighlight(Chart chart, object obj, HighlightEventArgs e)
		{
			// Highlighting always applies to this line, and the matching is left to the resolver.
			e.Resolver = new CustomGridLineResolver(chart, this);
			return true;
		}
		#endregion

		#region Object membres

		/// <summary>
		/// Converts this object to its string representation.
		/// </summary>
		/// <returns>The textual representation of this object.</returns>
		public override string ToString()
		{
			if (!String.IsNullOrEmpty(m_text))
				return m_text;
			return String.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				"Constant {0}", m_value);
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// The axis that owns this grid line
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Axis Axis
		{
			get
			{
				return m_axis;
			}
			internal set
			{
				m_axis = value;
			}
		}

		/// <summary>
		/// Value of a constant line, that is, its location along the axis.
		/// </summary>
		[DefaultValue(0.0)]
		public double Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
				Repaint();
			}
		}

		/// <summary>
		/// Control the painting of a CustomGridLine
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CustomGridLineStyles ExtraStyle
		{
			get
			{
				return m_styles;
			}
			set
			{
				m_styles = value;
				// Style, text, alignment, font and visibility changes can change margins, so they
				// trigger a full layout repaint. Value, line alignment and line changes only
				// redraw.
				RepaintLayout();
			}
		}

		/// <summary>
		/// Color of the text that is drawn on the grid.
		/// </summary>
		public Color TextColor
		{
			get
			{
				return (m_textColor.Get(Ambient));
			}
			set
			{
				m_textColor.Set(value);
				Repaint();
			}
		}

		/// <summary>
		/// A user defined element text. This text is literally drawn when
		/// showing the CustomGridLine.If ShowText property is
		/// set to true the text will be drawn according to the rotation of the
		/// grid.
		/// </summary>
		[DefaultValue("")]
		public string Text
		{
			get
			{
				return m_text;
			}
			set
			{			
				// The caption setter receives the new text.
				if(m_captionSetter != null)
				{
					m_captionSetter.SetCaption(m_index, value);
				}
				m_text = value;
				RepaintLayout();
			}
		}

		/// <summary>
		/// Alignment of the text along the CustomGridLine.
		/// </summary>
		[DefaultValue(StringAlignment.Near)]
		public StringAlignment Alignment
		{
			get
			{
				return m_alignment;
			}
			set
			{				
				m_alignment = value;
				RepaintLayout();
			}
		}

		/// <summary>
		/// Alignment of the text across the CustomGridLine.
		/// </summary>
		[DefaultValue(StringAlignment.Near)]
		public StringAlignment LineAlignment
		{
			get
			{
				return m_lineAlignment;
			}
			set
			{				
				m_lineAlignment = value;
				Repaint();
			}
		}

		/// <summary>
		/// The font used for drawing the element's text.
		/// </summary>
		public Font Font
		{
			get
			{
				return (m_font.Get(Ambient));
			}
			set
			{
				m_font.Set(value);
				RepaintLayout();
			}
		}

		/// <summary>
		/// Highlight attributes that gets added to the default highlight effect.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConditionalHighlightAttributes Highlight
		{
			get
			{
				return m_highlight;
			}
		}

		/// <summary>
		/// Control the text rendering.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool ShowText
		{
			get
			{
				return (m_styles & CustomGridLineStyles.HideText) == 0;
			}
			set
			{
				if (value)
					m_styles &= ~(CustomGridLineStyles.HideText);
				else
					m_styles |= CustomGridLineStyles.HideText;
				RepaintLayout();
			}
		}

		/// <summary>
		/// Control the line rendering.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool ShowLine
		{
			get
			{
				return (m_styles & CustomGridLineStyles.HideLine) == 0;
			}
			set
			{
				if (value)
					m_styles &= ~(CustomGridLineStyles.HideLine);
				else
					m_styles |= CustomGridLineStyles.HideLine;
				Repaint();
			}
		}

		/// <summary>
		/// Control whether the text is drawn on the inside or outside of the grid.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		public bool OutsideText
		{
			get
			{
				return (m_styles & CustomGridLineStyles.OutsideText) != 0;
			}
			set
			{
				if (value)
					m_styles |= CustomGridLineStyles.OutsideText;
				else
					m_styles &= ~(CustomGridLineStyles.OutsideText);
				RepaintLayout();
			}
		}

		/// <summary>
		/// Specifies the Link object associated with the element. Used to create links between
		/// sections of the chart and internet sites. Selecting such an area will activate the mouse and
		/// redirect the user to a site specified with the HRef property of Link. You can
		/// customize the target of the HRef, its tooltip (using the ToolTip
		/// property) and the target window/frame that must exhibit the site.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Link Link
		{
			get
			{
				// The link is created on first access and bound to the current ambient.
				if(m_link == null)
					m_link = new Link(this, (ILinkHost) Ambient, false);
				return m_link;
			}
		}

		/// <summary>
		/// Indicates whether the Font property should be persisted.
		/// </summary>
		/// <returns><b>true</b> if the Font property should be persisted; otherwise, <b>false</b>.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			return !m_font.IsFromAmbient;
		}

		/// <summary>
		/// Indicates whether the TextColor property should be persisted.
		/// </summary>
		/// <returns><b>true</b> if the TextColor property should be persisted; otherwise, <b>false</b>.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			return !m_textColor.IsFromAmbient;
		}
		#endregion
		}
}
