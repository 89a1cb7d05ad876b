/*
 * Holds a chart title's text, dock side, alignment, colors, font and render flags, and reads or
 * writes them through IPersistable. Layout runs in two stages: UpdateLayout reserves a margin on
 * the dock side, and DrawTitle cuts a strip from that side's rectangle and draws the text into it.
 * DrawTitle also records the drawn rectangle in m_rect, and the in-place TextBox editor is later
 * placed over that rectangle. The ambients passed to SetAmbient supply inherited colors and fonts,
 * logical-to-physical scaling, repaint and margin updates. Setters that change the title's size
 * call UpdateMargin, while setters that change only its look call Repaint.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Windows.Forms;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;
using System.Collections.Generic;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Title or chart caption.
	/// </summary>
	[DefaultProperty("Text")]
	public class Title : MarshalByRefObject, IRequiresAmbient, IRequiresFrameAmbient, IPersistable, IUIObject, IRequiresIndex, IDisposable
	{
		/// <summary>
		/// Releases the font wrapper created by the field initializer.
		/// </summary>
		void IDisposable.Dispose()
		{
			m_fontEx.Dispose();
		}
		/// <summary>
		/// A full ambient fills both the command role and the frame role. Any existing link is
		/// re-initialized with it, and the margin is recalculated because inherited fonts and
		/// scaling may now differ.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_frameAmbient = ambient;
			m_ambient = ambient;
			if (m_link != null)
				m_link.Init(this, ambient);
			UpdateMargin();
		}

		/// <summary>
		/// A frame-only ambient clears m_ambient. With it cleared, GetCommandMenu returns -1 and
		/// RefreshTitle does nothing, so in-place editing is unavailable.
		/// </summary>
		void IRequiresFrameAmbient.SetAmbient(IFrameAmbient ambient)
		{
			m_ambient = null;
			m_frameAmbient = ambient;
			UpdateMargin();
		}

		/// <summary>
		/// The same code loads and saves: each pb.Serialize call returns the stored or read value,
		/// and its last argument is the default. FileContents bits gate each group, so a partial
		/// file touches only its own fields.
		/// </summary>
		void IPersistable.Serialize(bool bSave, IPersistBase pb)
		{
			FileContents fc = (FileContents)pb.FileContents;

			if ((fc & FileContents.General) != 0)
			{
				// In this class DefaultDock returns m_dock itself, so the default passed here is
				// the current value unless a subclass overrides it.
				m_dock = (DockArea)pb.Serialize("Dock", m_dock, DefaultDock);

				m_alignment     = (StringAlignment)pb.Serialize("Alignment", m_alignment, m_alignmentDefault);
				m_lineAlignment = (StringAlignment)pb.Serialize("LineAlignment", m_lineAlignment, m_lineAlignmentDefault);

				m_link = Link.DeserializeLink(pb, m_link);

				// When bit 2 of pb.Flags is set, PlotAreaOnly (Option1) and RichText (Option5) are
				// stored as separate named entries. Otherwise the whole flags word is stored as
				// "Flags", with the same Option1 default as the field initializer.
				if (((int)pb.Flags & 2) != 0)
				{
					m_flags = (RenderFlags)AdornmentPainter.SerializeFlag(pb, "PlotAreaOnly", (uint)m_flags, (uint)RenderFlags.Option1, true, true);
					m_flags = (RenderFlags)AdornmentPainter.SerializeFlag(pb, "RichText", (uint)m_flags, (uint)RenderFlags.Option5, false, true);
				}
				else
				{
					m_flags = (RenderFlags)pb.Serialize("Flags", m_flags, RenderFlags.Option1);
				}

				// These defaults match DefaultIndentation and DefaultSeparation.
				pb.Serialize("Indentation", ref m_iIndent, 0);
				pb.Serialize("Separation", ref m_iSeparation, 2);
			}

			// The text is included with either general text or titles-only text.
			if ((fc & FileContents.Text) != 0 || (fc & FileContents.TitlesText) != 0)
				pb.Serialize("Text", ref m_strText);

			if ((fc & FileContents.ColorsAndStyles) != 0)
			{
				m_colorText.Serialize("TextColor", pb);
				m_colorBack.Serialize("BackColor", pb);
			}

			if ((fc & FileContents.Fonts) != 0)
				m_fontEx.Serialize("Font", pb);
		}

		void IRequiresIndex.SetIndex(int index)
		{
			m_iIndex = index;
		}
		#region IHitTestElement Members

		HitType IHitTestElement.HitType
		{
			get { return HitType.Title; }
		}

		object IHitTestElement.ContextData
		{
			get { return null; }
		}
		#endregion IHitTestElement Members
		#region IUIObject Members

		int IUIObject.GetCommandMenu()
		{
			if (m_ambient != null)
			{
				// The in-place editor shows m_strText as raw TextBox text, so the edit command is
				// enabled only for plain text.
				m_ambient.GetCommand(CommandId.EditTitle).Enabled = !RichText;
				return 36;
			}
			return -1;
		}

		/// <summary>
		/// Unhandled commands set bContinue so the caller passes them on. EditTitle clears
		/// bInvalidate because the editor takes over the display.
		/// </summary>
		void IUIObject.OnCommandEvent(object ao, CommandsEventArgs cmde, ref bool bInvalidate)
		{
			switch ((CommandId)cmde.nID)
			{
				case CommandId.EditTitle:
					bInvalidate = false;
					RefreshTitle();
					break;

				case CommandId.Font:
					Font = AdornmentPainter.HandleFontDialog(this.Font, ref bInvalidate);
					break;

				case CommandId.TextColor:
					{
						Color c = TextColor;
						// The palette color picked by nID2 keeps the old alpha, so a
						// semi-transparent text color stays semi-transparent.
						TextColor = AdornmentPainter.ApplyAlpha(c.A, m_ambient.GetPaletteColor(cmde.nID2));
					}
					break;
				default:
					cmde.bContinue = true;
					break;
			}
		}

		string IUIObject.GetString(UIString id)
		{
			switch (id)
			{
				case UIString.Text:
					if (RichText)
						return DravoTec.NetIEClient.Internal.DrawText.RichTextToPlainText(m_strText);
					return m_strText;

				// An owned title identifies itself as "t,0," plus its owner's identity. Otherwise
				// Keys.T and m_iIndex are used, and m_iIndex stays -1 until SetIndex is called.
				case UIString.Identity:
					if (m_owner != null)
						return string.Format(CultureInfo.InvariantCulture, "t,0,{0}", m_owner.GetString(UIString.Identity));
					return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Keys.T, m_iIndex);

				default:
					return null;
			}
		}

		object IUIObject.GetValue(UIValue valId)
		{
			switch (valId)
			{
				case UIValue.Ink:
				case UIValue.TextColor:
					return TextColor;
				
				case UIValue.Link:
					return m_link;
			}
					return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		#endregion

		#region In place editor

		/// <summary>
		/// Return commits the edit by moving focus, which raises LostFocus and runs TextBoxLost.
		/// Escape first restores the stored text, so that commit sees no change.
		/// </summary>
		void TextBoxKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
					m_ambient.SetFocus();
					break;

				case Keys.Escape:
					{
						TextBox tb = (TextBox)sender;
						tb.Text = Text;
						m_ambient.SetFocus();
					}
					break;
			}
		}

		void TextBoxLost(object sender, EventArgs e)
		{
			TextBox tb = (TextBox)sender;
			string str = tb.Text;

			// m_Modified may already be true when RefreshTitle inserted default text before
			// editing began.
			if (!m_Modified && str != Text)
				m_Modified = true;

			// An empty edit is stored as null, so ToString gives "<empty>" and MeasureTitle
			// returns Size.Empty.
			if (str.Length == 0)
				Text = null;
			else
				Text = str;
			
			// tb.LostFocus fires because tb is removed later, 
			// so it enters infinite recursion

			try
			{
				tb.LostFocus -= m_Event;
				tb.KeyDown -= m_KeyEvent;
			}
			catch (System.Security.SecurityException)
			{
			}

			m_ambient.SetFocus();

			try
			{
				tb.Hide();
				tb.Parent.Controls.Remove(tb);
			}
			catch (System.Security.SecurityException)
			{
			}

			// AfterUserChange is raised at most once per edit session, and the flag is reset for
			// the next one.
			if (m_Modified)
			{
				m_ambient.AfterUserChange();
				m_Modified = false;
			}
		}

		/// <summary>
		/// An empty title first receives the "Title" string from the ambient's table. c.Update
		/// processes pending painting before the editor is positioned from m_rect, which DrawTitle
		/// sets.
		/// </summary>
		internal void RefreshTitle()
		{
			if (m_ambient != null)
			{
				Control c = (Control)((IContainerX)m_ambient).Window;

				if (string.IsNullOrEmpty(Text))
				{
					Text = m_ambient.GetStringFromTable("Title");
					m_Modified = true;
					c.Update();
				}

				AddEditor(c);
			}
		}

		/// <summary>
		/// The editor covers m_rect, the rectangle from the last real draw. Before any draw m_rect
		/// is empty, so the box has zero size.
		/// </summary>
		private void AddEditor(Control c)
		{
			bool bVert = IsVertical;

			TextBox tb = new TextBox();
			string str = m_strText;
			tb.Text = str;


			tb.BorderStyle = BorderStyle.FixedSingle;
			tb.ForeColor = TextColor;
			Color cb = BackColor;
			try
			{
				// A fully opaque back color is used as is. Any alpha below 255 is replaced by the
				// frame's Inside element color, because the TextBox needs an opaque background.
				tb.BackColor = cb.A == 255 ? cb : m_frameAmbient.GetElementColor(ElementColor.Inside);
			}
			catch (System.Security.SecurityException)
			{
			}

			// Far alignment is approximated with right-to-left layout; Near and Center inherit.
			tb.RightToLeft = m_alignment == StringAlignment.Far ? RightToLeft.Yes : RightToLeft.Inherit;

			// For vertical docks the box is laid horizontally with width and height swapped.
			// Example: m_rect X=500, Y=50, 20x100, docked right gives Left=520-100=420,
			// Top=(50+150)/2=100, size 100x20.
			if (bVert)
			{
				int x;
				if (m_dock == DockArea.Left)
				{
					x = m_rect.X;
				}
				else
				{
					x = m_rect.Right - m_rect.Height;
				}
				tb.Left = x;
				tb.Top = (m_rect.Y + m_rect.Bottom) / 2;
				tb.Size = new Size(m_rect.Height, m_rect.Width);
			}
			else
			{
				tb.Left = m_rect.X;
				tb.Top = m_rect.Y;
				tb.Size = new Size(m_rect.Width, m_rect.Height);
			}

			tb.Font = Font;
			tb.Parent = c;
			tb.Show();
			// The delegates are kept in fields so TextBoxLost can detach the same instances.
			m_Event = new EventHandler(TextBoxLost);
			m_KeyEvent = new KeyEventHandler(TextBoxKeyDown);
			
			try
			{
				tb.Focus();
				tb.SelectAll();
				tb.LostFocus += m_Event;
				tb.KeyDown += m_KeyEvent;
			}
			catch (System.Security.SecurityException)
			{
			}
		}
		#endregion

		internal IUIObject Owner
		{
			get { return m_owner; }
			set { m_owner = value; }
		}

		internal void DrawTitle(SeriesPaintMark paint, Rectangle[] aRect, ref Rectangle rcElement, bool bDesignMode, HighlightState hls)
		{
			// Option2 hides the title in design mode, and at run time Option6 hides it as well.
			RenderFlags f = bDesignMode ? RenderFlags.Option2 : (RenderFlags.Option2 | RenderFlags.Option6);
			IGraphicsEx gx = paint.m_gx;
			if ((m_flags & f) != 0)
				return;

			Rectangle rect;
			Size size = MeasureTitle(gx, true);
			// The dock value indexes aRect. aRect[4] is read separately for PlotAreaOnly.
			int iMax = (int)m_dock;
			bool bVert = IsVertical;
			// In layout mode the title takes its strip from the outer edge of the dock-side
			// rectangle and shrinks that rectangle, so later titles on the same side stack inward.
			// Example: top area height 40 and title height 18 leave 22.
			if (rcElement.IsEmpty && aRect != null)
			{
				rect = aRect[iMax];
				switch (m_dock)
				{
					case DockArea.Left:
					case DockArea.Right:
						// Example: a left area at X=0 of width 600 with a 20-wide title puts the
						// title at X 0..20 and leaves the area at X=20, width 580. A right dock
						// would place the title at X=580.
						if (m_dock == DockArea.Left)
							aRect[iMax].X += size.Width;
						else
							rect.X = rect.Right - size.Width;
						aRect[iMax].Width -= size.Width;
						rect.Width = size.Width;
						break;

					case DockArea.Top:
					case DockArea.Bottom:
						if (m_dock == DockArea.Top)
							aRect[iMax].Y += size.Height;
						else
							rect.Y = rect.Bottom - size.Height;
						aRect[iMax].Height -= size.Height;
						rect.Height = size.Height;
						break;
				}

				// With Option1 (PlotAreaOnly) the title spans the extent of aRect[4] instead of
				// the whole side.
				if ((m_flags & RenderFlags.Option1) != 0)
				{
					if (bVert)
					{
						rect.Y = aRect[4].Top;
						rect.Height = aRect[4].Height;
					}
					else
					{
						rect.X = aRect[4].Left;
						rect.Width = aRect[4].Width;
					}
				}
			}
			else if (bVert)
			{
				// Example: rcElement X 100..200 and title width 30 give X=(100+200-30)/2=135.
				rect = new Rectangle((rcElement.Left + rcElement.Right - size.Width) / 2, rcElement.Y, size.Width, rcElement.Height);
			}
			else
			{
				rect = new Rectangle(rcElement.X, (rcElement.Top + rcElement.Bottom - size.Height) / 2, rcElement.Width, size.Height);
			}

			gx.CurrentObject = this;

			// During a hit-detection pass the strip is filled with the detection brush instead of
			// being drawn, and m_rect is not updated.
			if (paint.m_bDetecting)
			{
				paint.m_gx.FillRectangle(paint.m_brushFill, rect);
			}
			else
			{
				Color c, cb;
				c = TextColor;
				cb = BackColor;

				if (hls == HighlightState.Dimmed)
				{
					cb = paint.DimmedColor(cb);
					c = paint.DimmedColor(c);
				}

				// In monochrome, an opaque background becomes black with white text, and a
				// transparent one gets black text.
				if (paint.IsStyle(ChartStyles.Monochrome))
				{
					if (cb != Color.Transparent)
					{
						cb = Color.Black;
						c = Color.White;
					}
					else
					{
						c = Color.Black;
					}
				}

				if (cb != Color.Transparent)
				{
					Brush b = new SolidBrush(cb);
					gx.FillRectangle(b, rect);
					b.Dispose();
				}

				// Recorded for AddEditor, so the in-place box lands where the text was drawn.
				m_rect = rect;
				DrawText(paint, rect, bVert, c);
			}
			gx.CurrentObject = null;
		}

		private void DrawText(SeriesPaintMark paint, Rectangle rect, bool fVert, Color clrText)
		{
			if (string.IsNullOrEmpty(m_strText))
				return;
			// The indentation is converted to physical units through the paint scale, or through
			// the frame ambient when there is no scale. It trims only the Near or Far end, and
			// Center is unaffected. Example: horizontal Near, sep 5, X=10, width 200 gives X=15,
			// width 195.
			int sep = m_iIndent;
			int iBase;

			if (paint.m_scaleInfo != null)
				sep = paint.m_scaleInfo.LogicalToPhysical(sep);
			else if (m_frameAmbient != null)
				sep = m_frameAmbient.LogicalToPhysical(sep);

			if (fVert)
			{
				if (m_alignment == StringAlignment.Near)
				{
					rect.Y += sep;
					rect.Height -= sep;
				}
				else if (m_alignment == StringAlignment.Far)
				{
					rect.Height -= sep;
				}
			}
			else
			{
				if (m_alignment == StringAlignment.Near)
				{
					rect.X += sep;
					rect.Width -= sep;
				}
				else if (m_alignment == StringAlignment.Far)
				{
					rect.Width -= sep;
				}
			}

			// A vertical rectangle is rotated into the text's own axes before drawing at the
			// dock's base angle.
			if (fVert)
				AdornmentPainter.Rotate(ref rect);

			if (m_dock == DockArea.Left)
				iBase = 900;
			else if (m_dock == DockArea.Right)
				iBase = 2700;
			else
				iBase = 0;

			DrawText dt = new DrawText(clrText, m_alignment, m_lineAlignment,
				RichText ? DrawTextStyles.RichText : DrawTextStyles.None,
				iBase, true);

			dt.DrawString(paint.m_gx, Font, m_strText, ref rect);
			dt.Dispose();
		}

		/// <summary>
		/// The text size is padded by the indentation on width and the separation on height, both
		/// converted to physical units only when a frame ambient exists. With bRotate, vertical
		/// titles swap the result so it matches the screen axes.
		/// </summary>
		private Size MeasureTitle(IGraphicsEx gx, bool bRotate)
		{
			if (string.IsNullOrEmpty(m_strText))
				return Size.Empty;
			Size size;

			size = gx.MeasureString(m_strText, Font).ToSize();

			if (m_frameAmbient != null)
			{
				size.Width += m_frameAmbient.LogicalToPhysical(m_iIndent);
				size.Height += m_frameAmbient.LogicalToPhysical(m_iSeparation);
			}

			if (bRotate && IsVertical)
			{
				AdornmentPainter.Rotate(ref size);
			}
			return size;
		}

		internal int GetHeight(IGraphicsEx gx)
		{
			return MeasureTitle(gx, false).Height;
		}

		/// <summary>
		/// This runs only when rf includes this title's dock bit, and a title hidden by Option2 or
		/// Option6 reserves nothing. width keeps the widest title, and the height is added as
		/// margin on the dock side.
		/// </summary>
		internal void UpdateLayout(IGraphicsEx gx, RepaintFlags rf, ref Rectangle rect, ref int width)
		{
			RepaintFlags dock = Title.GetDockFlags(m_dock);
			if ((dock & rf) != 0)
			{
				if ((m_flags & (RenderFlags.Option2 | RenderFlags.Option6)) != 0)
					return;

				Size size = MeasureTitle(gx, false);
				width = Math.Max(width, size.Width);
				AdornmentPainter.AddMargin(ref rect, dock & rf, size.Height);
			}
		}

		internal static RepaintFlags GetDockFlags(DockArea dock)
		{
			// The dock value is used as a bit index; for example, dock value 2 gives flag 4.
			return (RepaintFlags)(1 << (int)dock);
		}

		#region Helper methods

		protected void UpdateMargin()
		{
			if (m_frameAmbient != null)
				m_frameAmbient.UpdateMargin(Title.GetDockFlags(m_dock));
		}

		protected void Repaint()
		{
			if (m_frameAmbient != null)
				m_frameAmbient.Repaint();
		}
		#endregion
		#region Miscellaneous

		internal RenderFlags Flags
		{
			get { return m_flags; }
			set { m_flags = value; }
		}

		internal StringAlignment LineAlignmentDefault
		{
			get { return m_lineAlignmentDefault; }
			set { m_lineAlignmentDefault = value; }
		}

		internal StringAlignment AlignmentDefault
		{
			get { return m_alignmentDefault; }
			set { m_alignmentDefault = value; }
		}

		/// <summary>
		/// Subclasses can override this to give a fixed default for serialization.
		/// </summary>
		protected virtual DockArea DefaultDock
		{
			get { return m_dock; }
		}

		bool IsVertical
		{
			get
			{
				return AdornmentPainter.IsVertical(m_dock);
			}
		}

		#endregion
		#region Properties

		internal DockArea Dock
		{
			get { return m_dock; }
			set
			{
				// Option4 locks the dock side, and assignments are ignored while it is set.
				if ((m_flags & RenderFlags.Option4) != 0)
					return;
				m_dock = value;
			}
		}

		public override string ToString()
		{
			if (!String.IsNullOrEmpty(m_strText))
				return m_strText;
			return "<empty>";
		}

		/// <summary>
		/// The color for title text.
		/// </summary>
		[NotifyParentProperty(true),
 SfxDescription("Title.TextColor")]
		public Color TextColor
		{
			// The color comes from m_colorText itself or from the frame ambient. IsFromAmbient
			// decides ShouldSerializeTextColor.
			get { return m_colorText.Get(m_frameAmbient); }
			set
			{
				m_colorText.Set(value);
				Repaint();
			}
		}

		/// <summary>
		/// The color of title background.
		/// </summary>
		[NotifyParentProperty(true),
 SfxDescription("Title.BackColor")]
		public Color BackColor
		{
			get { return m_colorBack.Get(m_frameAmbient); }
			set
			{
				m_colorBack.Set(value);
				Repaint();
			}
		}

		/// <summary>
		/// The text in title.
		/// </summary>
		[NotifyParentProperty(true),
 DefaultValue(null), SfxDescription("Title.Text")]
		public string Text
		{
			get { return m_strText; }
			set
			{
				m_strText = value;
				UpdateMargin();
			}
		}

		/// <summary>
		/// Returns the alignment of title. 
		/// When Left or Right <see cref="DockArea"/> is set, this property works vice versa.
		/// </summary>
		[NotifyParentProperty(true), SfxDescription("Title.Alignment")]
		public StringAlignment Alignment
		{
			get { return m_alignment; }
			set
			{
				m_alignment = value;
				Repaint();
			}
		}

		/// <summary>
		/// Returns the line alignment of title. 
		/// When Left or Right <see cref="DockArea"/> is set, this property works vice versa.
		/// </summary>
		[NotifyParentProperty(true),
 SfxDescription("Title.LineAlignment")]
		public StringAlignment LineAlignment
		{
			get { return m_lineAlignment; }
			set
			{
				m_lineAlignment = value;
				Repaint();
			}
		}

		/// <summary>
		/// Returns the font.
		/// </summary>
		[NotifyParentProperty(true), SfxDescription("Title.Font")]
		public Font Font
		{
			get { return m_fontEx.Get(m_frameAmbient); }
			set
			{
				m_fontEx.Set(value);
				UpdateMargin();
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Link Link
		{
			get
			{
				// The link is created on first access with the current m_ambient, which may still
				// be null. SetAmbient re-initializes a link that already exists.
				if (m_link == null)
					m_link = new Link(this, m_ambient, false);
				return m_link;
			}
		}

		/// <summary>
		/// Returns the separation from parti.
		/// </summary>
		[DefaultValue(2), NotifyParentProperty(true), SfxDescription("Title.Separation")]
		public int Separation
		{
			get { return m_iSeparation; }
			set
			{
				m_iSeparation = value;
				UpdateMargin();
			}
		}

		/// <summary>
		/// Returns the indentation from plot area or parti.
		/// </summary>
		[DefaultValue(0), NotifyParentProperty(true),
 SfxDescription("Title.Indentation")]
		public int Indentation
		{
			get { return m_iIndent; }
			set
			{
				m_iIndent = value;
				UpdateMargin();
			}
		}

		/// <summary>
		/// Determines if title format is plain or rich text.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(false)]
		[SfxDescription("Title.RichText")]
		public bool RichText
		{
			// RichText is stored as the Option5 bit, so it persists together with the flags.
			get { return (Flags & RenderFlags.Option5) != 0; }
			set
			{
				if (value)
					Flags |= RenderFlags.Option5;
				else
					Flags &= ~RenderFlags.Option5;

				Repaint();
			}
		}
		#endregion

		#region "Should Methods"

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			// Designer serialization writes only colors and fonts that are not inherited from the
			// ambient.
			return !m_colorText.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			return !m_colorBack.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			return !m_fontEx.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAlignment()
		{
			return m_alignment != m_alignmentDefault;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLineAlignment()
		{
			return m_lineAlignment != m_lineAlignmentDefault;
		}
		#endregion

		private const int DefaultSeparation = 2;
		private const int DefaultIndentation = 0;

		StringAlignment m_alignment = StringAlignment.Center;
		StringAlignment m_alignmentDefault = StringAlignment.Center;
		AmbientColor m_colorBack = new AmbientColor(ElementColor.Title_Back);
		AmbientColor m_colorText = new AmbientColor(ElementColor.Title_Text);
		StringAlignment m_lineAlignment = StringAlignment.Center;
		StringAlignment m_lineAlignmentDefault = StringAlignment.Center;
		DockArea m_dock = DockArea.Top;
		AmbientFont m_fontEx = new AmbientFont();
		/// <summary>
		/// Option1 (PlotAreaOnly) is on by default, matching the serialization default.
		/// </summary>
		RenderFlags m_flags = RenderFlags.Option1;
		int m_iSeparation = DefaultSeparation;
		int m_iIndent = DefaultIndentation;
		string m_strText;
		Link m_link;
		Rectangle m_rect;
		/// <summary>
		/// Stays -1 until SetIndex is called, and it appears in the Identity string.
		/// </summary>
		int m_iIndex = -1;

		EventHandler m_Event;
		KeyEventHandler m_KeyEvent;
		/// <summary>
		/// Set when an edit or inserted default text differs from the stored text, and cleared
		/// after AfterUserChange.
		/// </summary>
		bool m_Modified;

		IUIObject m_owner = null;
		IAmbient m_ambient;
		IFrameAmbient m_frameAmbient;
	}
}
