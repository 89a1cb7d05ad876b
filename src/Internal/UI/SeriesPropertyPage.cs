/*
 * Provides the Series tab of the chart options dialog, which edits either one series or all series
 * at once. HandleAction picks what to edit and must run first. The controls are built only when
 * the page is first shown, and UpdateData then copies the series values into the controls and into
 * pending fields such as m_color, m_gallery and m_fillMode. Event handlers change those fields,
 * switch dependent controls on or off, and redraw the owner-drawn previews. RefreshContent writes
 * everything back to the chart. For a single series, SetAttribute then drops any attribute that
 * only repeats the all-series value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;

namespace DravoTec.NetIEClient.Internal.UI
{
	/// <summary>
	/// HandleAction must be called before the page first becomes visible, because UpdateDialog
	/// reads m_chart and m_series, which only HandleAction assigns.
	/// </summary>
	internal sealed class SeriesPropertyPage : CommandTabPage
	{
		/// <summary>
		/// Gallery values up to this limit are built-in types, resolved through AllSeries and
		/// listed in cbGallery as items 41 to 60. Higher values are extension galleries, found
		/// through the chart's command collection and extensions.
		/// </summary>
		private const int LastBaseGallery = 20;
		/// <summary>
		/// Asked of IsChangeAllowed when the page edits all series (m_serIndex is -1);
		/// ChangeSingleSeries is asked otherwise.
		/// </summary>
		private const AllowChanges ChangeAllSeries = AllowChanges.GlobalGallery;
		private const AllowChanges ChangeSingleSeries = AllowChanges.SeriesGallery;
		private const RepaintFlags RepaintAllLayers = (RepaintFlags)0x1F0020;

		private GroupBox groupBorder;
		private GroupBox groupMarker;
		private CheckBox checkPointLabels;
		private Label lbMarkerShape;
		private GroupBox groupFill;
		private Label lbFillColor;
		private CheckBox checkUseBorderForLines;
		private Label lbSeries;
		private ComboBox cbBorderStyle;
		private Label lbBorderWeight;
		private ComboBox cbBorderWeight;
		private Label lbMarkerSize;
		private Label lbBorderStyle;
		private Label lbBorderColor;
		private Label lbGallery;
		private Label lbScheme;
		private Label lbPattern;
		private Label lbAlternateColor;
		private Label lbBorderEffect;
		private ComboBox cbMarkerShape;
		private ComboBox cbPattern;
		private ComboBox cbBorderEffect;
		private NumericUpDown udMarkerSize;
		private CheckBox checkBorder;
		private RadioButton radioSquare;
		private RadioButton radioCylinder;
		private RadioButton radioCone;
		private Label lbGapWidth;
		private NumericUpDown udGapWidth;
		private GroupBox groupBar;
		private CommandDropButton cbAlternateColor;
		private CommandDropButton cbFillColor;
		private CommandDropButton cbBorderColor;
		private CommandComboBox cbGallery;
		private CommandComboBox cbScheme;

		/// <summary>
		/// Resources that ResourceLookup uses to create the localized controls.
		/// </summary>
		private ResourceSet m_resources;
		private Chart m_chart;
		private IAmbient m_ambient;
		/// <summary>
		/// Seeds the controls in UpdateData. When m_serIndex is 0 or more, RefreshContent writes to
		/// m_chart.Series[m_serIndex] rather than to this object.
		/// </summary>
		private SeriesAttributes m_series;
		/// <summary>
		/// -1 means every series (AllSeries) is edited. Several enable rules and the attribute
		/// pruning depend on this value.
		/// </summary>
		private int m_serIndex;
		/// <summary>
		/// Translucent highlight for selected rows in the owner-drawn combo boxes. It is created
		/// lazily and disposed when the handle is destroyed.
		/// </summary>
		private Brush m_hiBrush;
		private Gallery m_gallery;
		private bool m_oneSeries;
		private BarShape m_barShape;
		/// <summary>
		/// Flags from the gallery type for m_gallery. UpdateGalleryProperties recomputes them
		/// whenever the gallery may have changed.
		/// </summary>
		private GalleryProp m_galleryProperties;
		/// <summary>
		/// Pending edits that are held here until RefreshContent applies them. The previews also
		/// draw with them.
		/// </summary>
		private FillMode m_fillMode;
		private Color m_color, m_altColor, m_lineColor;
		private BorderEffect m_borderEffect;

		public SeriesPropertyPage(ResourceSet resources)
		{
			m_resources = resources;
		}

		override public void HandleAction(object parent, IUIObject menuObj, OptionsDialog dialog)
		{
			m_chart = (Chart)parent;
			m_ambient = m_chart;
			Text = m_ambient.GetStringFromTable("Series");

			PointInteraction point;
			if ((point = menuObj as PointInteraction) != null)
			{
				// With HasMultiFlag the chart's own series object supplies the initial values;
				// otherwise a new SeriesAttributes is built for the clicked point's series number.
				m_series = m_chart.HasMultiFlag() ? m_chart.Series[point.SeriesNumber()] : new SeriesAttributes(m_ambient, point.SeriesNumber());
				m_serIndex = point.SeriesNumber();
			}
			else if ((m_series = menuObj as SeriesAttributes) != null)
			{
				m_serIndex = m_series.Series;
			}
			else
			{
				// No point or series was given, so the page edits the shared AllSeries attributes
				// in all-series mode.
				m_series = m_chart.AllSeries;
				m_serIndex = -1;
			}
		}

		override public bool IsValid() { return true; }

		protected override void OnVisibleChanged(EventArgs ev)
		{
			// Builds the controls once, on the first time the page is shown while it still has no
			// children.
			if (Visible && this.Controls.Count == 0)
				UpdateDialog();
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);
			if (m_hiBrush != null)
				m_hiBrush.Dispose();
		}

		private void UpdateDialog()
		{
			// Alpha 64 over the system highlight color gives a light selection tint that keeps the
			// preview drawn on top of it visible.
			if (m_hiBrush == null)
				m_hiBrush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight.R, SystemColors.Highlight.G, SystemColors.Highlight.B));

			SuspendLayout();

			ResourceLookup resourceManager = new ResourceLookup(m_resources, typeof(SeriesPropertyPage));

			CommandCollection commands = m_chart.Commands;

			lbBorderColor = OptionsDialog.CreateLabel(resourceManager, "lbBorderColor");
			checkUseBorderForLines = OptionsDialog.CreateCheckBox(resourceManager, "checkUseBorderForLines");
			lbFillColor = OptionsDialog.CreateLabel(resourceManager, "lbFillColor");
			// The color drop buttons start on the series' current colors, passed as ARGB values.
			cbFillColor = OptionsDialog.CreateCommandListBox(resourceManager, "cbFillColor", commands, 19, m_series.Color.ToArgb());
			checkPointLabels = OptionsDialog.CreateCheckBox(resourceManager, "checkPointLabels");
			this.udMarkerSize = OptionsDialog.CreateNumericUpDown(resourceManager, "udMarkerSize");
			this.lbMarkerSize = OptionsDialog.CreateLabel(resourceManager, "lbMarkerSize");
			this.cbMarkerShape = OptionsDialog.CreateComboBox(resourceManager, "cbMarkerShape");
			lbMarkerShape = OptionsDialog.CreateLabel(resourceManager, "lbMarkerShape");
			this.lbGallery = OptionsDialog.CreateLabel(resourceManager, "lbGallery");
			// cbGallery items are integers: 41 to 60 stand for built-in galleries, and other
			// values are command indices of extension galleries.
			cbGallery = OptionsDialog.CreateCommandComboBox(resourceManager, "cbGallery", commands, 27, 41, -1);
			this.cbBorderStyle = OptionsDialog.CreateComboBox(resourceManager, "cbBorderStyle");
			this.cbBorderColor = OptionsDialog.CreateCommandListBox(resourceManager, "cbBorderColor", commands, 19, m_series.Border.Color.ToArgb());
			this.lbBorderWeight = OptionsDialog.CreateLabel(resourceManager, "lbBorderWeight");
			this.lbBorderStyle = OptionsDialog.CreateLabel(resourceManager, "lbBorderStyle");
			this.cbBorderWeight = OptionsDialog.CreateComboBox(resourceManager, "cbBorderWeight");
			this.lbSeries = OptionsDialog.CreateLabel(resourceManager, "lbSeries");
			this.lbBorderEffect = OptionsDialog.CreateLabel(resourceManager, "lbBorderEffect");
			this.cbBorderEffect = OptionsDialog.CreateComboBox(resourceManager, "cbBorderEffect");
			this.lbScheme = OptionsDialog.CreateLabel(resourceManager, "lbScheme");
			this.cbScheme = OptionsDialog.CreateCommandComboBox(resourceManager, "cbScheme", commands, -1, 68, -1);
			this.lbPattern = OptionsDialog.CreateLabel(resourceManager, "lbPattern");
			this.cbPattern = OptionsDialog.CreateComboBox(resourceManager, "cbPattern");
			this.lbAlternateColor = OptionsDialog.CreateLabel(resourceManager, "lbAlternateColor");
			this.cbAlternateColor = OptionsDialog.CreateCommandListBox(resourceManager, "cbAlternateColor", commands, 19, m_series.AlternateColor.ToArgb());
			this.checkBorder = OptionsDialog.CreateCheckBox(resourceManager, "checkBorder");
			this.lbGapWidth = OptionsDialog.CreateLabel(resourceManager, "lbGapWidth");
			this.udGapWidth = OptionsDialog.CreateNumericUpDown(resourceManager, "udGapWidth");
			this.radioSquare = OptionsDialog.CreateRadioButton(resourceManager, "radioSquare");
			this.radioCylinder = OptionsDialog.CreateRadioButton(resourceManager, "radioCylinder");
			this.radioCone = OptionsDialog.CreateRadioButton(resourceManager, "radioCone");

			// The lower bound of 1 can be lowered later by UpdateData if the series already has a
			// smaller marker size.
			udMarkerSize.Minimum = 1;
			udGapWidth.Increment = 10;

			groupFill = OptionsDialog.CreateGroupBox(resourceManager, "groupFill", new Control[] { lbFillColor, cbFillColor, lbScheme, cbScheme, lbPattern, cbPattern, lbAlternateColor, cbAlternateColor });
			groupMarker = OptionsDialog.CreateGroupBox(resourceManager, "groupMarker", new Control[] { udMarkerSize, lbMarkerSize, cbMarkerShape, lbMarkerShape, checkUseBorderForLines });
			groupBar = OptionsDialog.CreateGroupBox(resourceManager, "groupBar", new Control[] { lbGapWidth, udGapWidth, radioSquare, radioCylinder, radioCone });
			groupBorder = OptionsDialog.CreateGroupBox(resourceManager, "groupBorder", new Control[] { cbBorderStyle, cbBorderColor, lbBorderWeight, lbBorderStyle, lbBorderColor, cbBorderWeight, lbBorderEffect, cbBorderEffect, checkBorder });

			// ComboBox Setup.
			AdornmentPainter.FillWithEnum(cbMarkerShape, typeof(MarkerShape));
			AdornmentPainter.FillWithEnum(cbPattern, typeof(HatchStyle));
			AdornmentPainter.FillWithEnum(cbBorderStyle, typeof(DashStyle));
			// Removes the trailing DashStyle.Custom entry, so each remaining index equals its
			// DashStyle value and can be cast straight back.
			cbBorderStyle.Items.RemoveAt(cbBorderStyle.Items.Count - 1);
			// Weights 1 to 5, so a width is always the selected index plus one. For example, index
			// 2 gives width 3.
			AdornmentPainter.Fill(cbBorderWeight, 1, 5);
			AdornmentPainter.FillWithEnum(cbBorderEffect, typeof(BorderEffect));

			// The combo boxes are owner-drawn so that each item shows a preview (shape, hatch,
			// line or effect) in the pending colors.
			cbMarkerShape.DrawMode = DrawMode.OwnerDrawFixed;
			cbPattern.DrawMode = DrawMode.OwnerDrawFixed;
			cbBorderStyle.DrawMode = DrawMode.OwnerDrawFixed;
			cbBorderWeight.DrawMode = DrawMode.OwnerDrawFixed;
			cbBorderEffect.DrawMode = DrawMode.OwnerDrawFixed;

			cbMarkerShape.DrawItem += new DrawItemEventHandler(cbMarkerShape_DrawItem);
			cbPattern.DrawItem += new DrawItemEventHandler(cbPattern_DrawItem);
			cbBorderStyle.DrawItem += new DrawItemEventHandler(cbBorderStyle_DrawItem);
			cbBorderWeight.DrawItem += new DrawItemEventHandler(cbBorderWeight_DrawItem);
			cbBorderEffect.DrawItem += new DrawItemEventHandler(cbBorderEffect_DrawItem);
			cbBorderEffect.SelectionChangeCommitted += new EventHandler(cbBorderEffect_SelectionChangeCommitted);
			cbScheme.SelectionChangeCommitted += new EventHandler(cbScheme_SelectionChangeCommitted);
			cbGallery.SelectionChangeCommitted += new EventHandler(cbGallery_SelectionChangeCommitted);

			cbAlternateColor.SelectionChanged += new EventHandler(cbAlternateColor_SelectedIndexChanged);
			cbFillColor.SelectionChanged += new EventHandler(cbFillColor_SelectedIndexChanged);
			cbBorderColor.SelectionChanged += new EventHandler(cbBorderColor_SelectedIndexChanged);

			checkBorder.CheckedChanged += new EventHandler(checkBorder_CheckedChanged);


			Controls.AddRange(new Control[] {
				this.checkPointLabels,
				this.groupMarker,
				this.groupBar,
				this.groupBorder,
				this.groupFill,
				this. lbSeries,
				this.lbGallery,
				this.cbGallery });

			// The checkUseBorderForLines handler is attached only after this call, so setting its
			// initial Checked value does not fire EnableGroup_Update.
			UpdateData();

			checkUseBorderForLines.CheckedChanged += new EventHandler(checkMarkers_CheckedChanged);
			ResumeLayout(false);
		}

		override public void RefreshContent()
		{
			// In all-series mode AllSeries is edited; otherwise the live series at m_serIndex is
			// fetched again from the chart.
			SeriesAttributes series = (m_serIndex < 0) ? m_series : m_chart.Series[m_serIndex];

			CultureInfo ci = CultureInfo.CurrentCulture;

			// The gallery goes through the chart rather than the series property. In all-series
			// mode it is called with index -1.
			if (series.Gallery != m_gallery)
				m_chart.ApplyGalleryValue(m_serIndex, (int)m_gallery);

			// Fill and alternate colors are written only for a single series. cbFillMode_Update
			// already disables those controls in all-series mode.
			if (m_serIndex >= 0)
			{
				if (series.Color != m_color)
					series.Color = m_color;
				if (series.AlternateColor != m_altColor)
					series.AlternateColor = m_altColor;
			}

			int markerShape = cbMarkerShape.SelectedIndex;
			// A selected index of -1 (nothing chosen) leaves the marker shape unchanged.
			if (markerShape >= 0)
				series.MarkerShape = (MarkerShape)markerShape;

			series.FillMode = m_fillMode;
			// The selected index is taken as the HatchStyle value itself.
			HatchStyle pattern = (HatchStyle)cbPattern.SelectedIndex;
			if (series.Pattern != pattern)
				series.Pattern = pattern;

			UpdateGalleryProperties();
			// For line galleries, weight and style go to Line, and also to Border when UseForLines
			// is checked; other galleries write them only to Border.
			bool needPen = (m_galleryProperties & GalleryProp.NeedPen) != 0;
			if (needPen)
			{
				series.Line.Width = (short)(cbBorderWeight.SelectedIndex + 1);
				series.Line.Style = (DashStyle)cbBorderStyle.SelectedIndex;
			}
			if (!needPen || checkUseBorderForLines.Checked)
			{
				series.Border.Width = (short)(cbBorderWeight.SelectedIndex + 1);
				series.Border.Style = (DashStyle)cbBorderStyle.SelectedIndex;
			}
			if (series.Border.Color != m_lineColor)
				series.Border.Color = m_lineColor;

			series.Border.Effect = m_borderEffect;
			series.Border.Visible = checkBorder.Checked;
			series.Border.UseForLines = checkUseBorderForLines.Checked;
			series.PointLabels.Visible = checkPointLabels.Checked;
			series.MarkerSize = Convert.ToInt16(udMarkerSize.Value, ci);
			// The gap width is stored inversely as Volume. For example, a gap of 30 becomes Volume
			// 70.
			series.Volume = (short)(100 - Convert.ToInt16(udGapWidth.Value, ci));
			// The radio buttons map to 0 (square), 1 (cylinder) and 2 (cone), checked in that
			// order.
			series.BarShape = (DravoTec.NetIEClient.BarShape)(radioSquare.Checked ? 0 : radioCylinder.Checked ? 1 : 2);

			if (m_serIndex != -1)
				SetAttribute(series);

			m_chart.RequestRepaint(RepaintAllLayers);
		}

		/// <summary>
		/// Covers each AttributeCode ordinal from BarShape up to the enum's count minus one.
		/// Wherever the series and AllSeries both hold a value and the two are equal, the series'
		/// own copy is removed so that it inherits again. DelayedMultiMask is reset on the chart
		/// afterwards.
		/// </summary>
		private void SetAttribute(SeriesAttributes series)
		{
			int index = (int)AttributeCode.BarShape, last = Enum.GetValues(typeof(AttributeCode)).Length - 1;
			SeriesAttributes allSeries = m_chart.AllSeries;

			for (; index <= last; ++index)
			{
				object val = allSeries.GetAttribute((AttributeCode)index, false);
				object tmp = series.GetAttribute((AttributeCode)index, false);

				if (tmp != null && val != null && val.Equals(tmp))
					series.RemoveAttribute((AttributeCode)index);
			}
			m_chart.ResetAttribute(AttributeCode.DelayedMultiMask);
		}


		#region private methods

		void UpdateData()
		{
			// In single-series mode the label shows the series' own text; otherwise it shows the
			// localized "AllSeries" string.
			if (m_serIndex >= 0)
				lbSeries.Text = m_series.ToString();
			else
				lbSeries.Text = m_ambient.GetStringFromTable("AllSeries");

			m_fillMode = m_series.FillMode;
			m_color = m_series.Color;
			// An empty series color falls back to default series color 0, so the previews and the
			// pattern brush always have a color.
			if (m_color.IsEmpty)
				m_color = m_ambient.GetDefaultSeriesColor(0);

			m_altColor = m_series.AlternateColor;
			m_gallery = m_series.Gallery;
			UpdateGalleryProperties();

			bool needPen = (m_galleryProperties & GalleryProp.NeedPen) != 0;
			checkUseBorderForLines.Checked = m_series.Border.UseForLines;
			// Shows Line values only for a line gallery that does not use the border for lines;
			// otherwise it shows Border values. For example, a width of 2 selects index 1.
			if (needPen && !m_series.Border.UseForLines)
			{
				cbBorderWeight.SelectedIndex = m_series.Line.Width - 1;
				cbBorderStyle.SelectedIndex = (int)m_series.Line.Style;
			}
			else
			{
				cbBorderWeight.SelectedIndex = m_series.Border.Width - 1;
				cbBorderStyle.SelectedIndex = (int)m_series.Border.Style;
			}

			m_borderEffect = m_series.Border.Effect;
			m_lineColor = m_series.Border.Color;
			checkBorder.Checked = m_series.Border.Visible;
			cbScheme.SelectedIndex = (int)m_fillMode;
			cbPattern.SelectedIndex = (int)m_series.Pattern;
			cbBorderEffect.SelectedIndex = (int)m_borderEffect;

			int galleryID;
			// Maps the gallery to its cbGallery item. Built-in gallery 1 becomes 41 and gallery 20
			// becomes 60; an extension gallery becomes its command index. If no item matches,
			// IndexOf gives -1 and nothing is selected.
			if ((int)m_gallery > LastBaseGallery)
			{
				ICommandCollection commands = m_chart.Commands;
				galleryID = commands.GetCommandIndexFromID((int)m_gallery);
			}
			else
			{
				galleryID = (int)m_gallery - 1 + 41;
			}
			cbGallery.SelectedIndex = cbGallery.Items.IndexOf(galleryID);
			checkPointLabels.Checked = m_series.PointLabels.Visible;

			int markerShape = (int)m_series.MarkerShape;
			if (markerShape >= 0)
				cbMarkerShape.SelectedIndex = markerShape;

			int markerSize = m_series.MarkerSize;
			// Widens the range to fit the stored size first, because setting NumericUpDown.Value
			// outside Minimum and Maximum throws.
			if (markerSize < udMarkerSize.Minimum)
				udMarkerSize.Minimum = markerSize;
			else if (markerSize > udMarkerSize.Maximum)
				udMarkerSize.Maximum = markerSize;
			udMarkerSize.Value = markerSize;
			udGapWidth.Value = 100 - m_series.Volume;

			m_barShape = m_series.BarShape;
			// Value 0 selects square and Cone selects cone; any other value selects cylinder.
			if (m_barShape == 0)
				radioSquare.Checked = true;
			else if (m_barShape != BarShape.Cone)
				radioCylinder.Checked = true;
			else
				radioCone.Checked = true;

			cbGallery.Enabled = m_chart.IsChangeAllowed(m_serIndex == -1 ? ChangeAllSeries : ChangeSingleSeries);
			EnableGroup_Update();
			cbFillMode_Update();
			cbBorderEffect_DrawItem();
		}

		/// <summary>
		/// Recomputes the gallery flags and shows or hides the groups to match. The marker group
		/// takes precedence, and the bar group is shown only for cylinder galleries without
		/// markers. It also sets m_oneSeries, which cbFillMode_Update reads.
		/// </summary>
		private void EnableGroup_Update()
		{
			UpdateGalleryProperties();
			m_oneSeries = (m_galleryProperties & GalleryProp.OneSeries) != 0;
			bool enableMarkers = (m_galleryProperties & GalleryProp.Marker) != 0;
			bool enableCylinder = (m_galleryProperties & GalleryProp.Cylinder) != 0;
			bool enablePen = (m_galleryProperties & GalleryProp.NeedPen) != 0;
			groupMarker.Visible = enableMarkers;
			groupBar.Visible = enableMarkers ? false : enableCylinder;
			checkUseBorderForLines.Visible = enablePen;

			// Line galleries lock the border checkbox and title the group "Border" or "Line",
			// depending on whether the border is used for lines.
			if (enablePen)
			{
				checkBorder.Enabled = false;
				groupBorder.Text = m_ambient.GetStringFromTable(checkUseBorderForLines.Checked ? "Border" : "Line");
			}
			else
			{
				checkBorder.Enabled = true;
				groupBorder.Text = m_ambient.GetStringFromTable("Border");
			}
			cbBorderEffect_DrawItem();
		}

		/// <summary>
		/// Built-in galleries are resolved through AllSeries with their own ID. Extension galleries
		/// are looked up through the chart's extensions, which also return the ID to pass to
		/// GetProperties.
		/// </summary>
		private void UpdateGalleryProperties()
		{
			IGalleryType gallery;
			int galleryID;
			if ((int)m_gallery <= LastBaseGallery)
			{
				IGalleryTypeEx galleryEx;
				m_chart.AllSeries.ResolveGalleryType(m_gallery, out gallery, out galleryEx);
				galleryID = (int)m_gallery;
			}
			else
			{
				gallery = m_chart.Extensions.FindGalleryType((int)m_gallery, out galleryID);
			}
			m_galleryProperties = gallery.GetProperties(galleryID);
		}


		/// <summary>
		/// Fill controls are enabled only for a single series whose gallery is not a one-series
		/// type. Pattern is enabled for Monochrome or Pattern fill, fill color for anything but
		/// Monochrome, and alternate color for Pattern or Gradient.
		/// </summary>
		private void cbFillMode_Update()
		{
			cbPattern.Enabled = m_serIndex >= 0 && (m_fillMode == FillMode.Monochrome || m_fillMode == FillMode.Pattern) && !m_oneSeries;
			cbFillColor.Enabled = m_serIndex >= 0 && m_fillMode != FillMode.Monochrome && !m_oneSeries;
			cbAlternateColor.Enabled = m_serIndex >= 0 && (m_fillMode == FillMode.Pattern || m_fillMode == FillMode.Gradient) && !m_oneSeries;
		}

		/// <summary>
		/// Sets the enabled state of the border controls only. Effect and color are disabled for a
		/// line gallery that does not use the border for lines, and color also requires the effect
		/// to be None.
		/// </summary>
		private void cbBorderEffect_DrawItem()
		{
			bool borderEnabled = checkBorder.Checked;
			bool needPen = (m_galleryProperties & GalleryProp.NeedPen) != 0;
			bool useBorder = !checkUseBorderForLines.Checked;
			cbBorderEffect.Enabled = borderEnabled && !(needPen && useBorder);
			cbBorderColor.Enabled = borderEnabled && !(needPen && useBorder) && (m_borderEffect == BorderEffect.None);
			cbBorderWeight.Enabled = borderEnabled;
			cbBorderStyle.Enabled = borderEnabled;
		}

		#endregion

		/// <summary>
		/// Paints the item background. Disabled controls get the Control color, selected items the
		/// translucent highlight, and all others the Window color.
		/// </summary>
		private void DrawItem(object cb, DrawItemEventArgs e)
		{
			Brush b = ((Control)cb).Enabled ?
				((e.State & DrawItemState.Selected) != 0 ? m_hiBrush : SystemBrushes.Window) :
				SystemBrushes.Control;
			e.Graphics.FillRectangle(b, e.Bounds);
		}
		private void cbBorderEffect_DrawItem(object sender, DrawItemEventArgs e)
		{
			DrawItem(sender, e);
			if (e.Index < 0)
				return;
			StringFormat format = new StringFormat();
			format.LineAlignment = StringAlignment.Center;
			// Each item's text is a key into the chart's string table, so the displayed name is
			// localized.
			e.Graphics.DrawString(m_ambient.GetStringFromTable(cbBorderEffect.Items[e.Index].ToString()), e.Font, SystemBrushes.WindowText, e.Bounds, format);
		}

		private void cbPattern_DrawItem(object sender, DrawItemEventArgs e)
		{
			DrawItem(sender, e);
			if (e.Index < 0)
				return;
			HatchStyle hatch = (HatchStyle)(e.Index % 53);

			// Monochrome previews are black on white; other fill modes use the pending fill and
			// alternate colors.
			Brush b = new HatchBrush(hatch, m_fillMode == FillMode.Monochrome ? Color.Black : m_color, m_fillMode == FillMode.Monochrome ? Color.White : m_altColor);
			Rectangle rect = e.Bounds;
			rect.Inflate(-3, -3);
			e.Graphics.FillRectangle(b, rect);
			e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, rect);
			b.Dispose();
		}

		/// <summary>
		/// With no border effect the pen uses the pending border color. Otherwise the color is
		/// derived from the fill color (black if that is empty) through GetBorderEffectColor.
		/// </summary>
		Pen DrawingLinePen(int width, DashStyle dash)
		{
			Color color = m_color.IsEmpty ? Color.Black : m_color;
			if (m_borderEffect == 0)
				color = m_lineColor;
			else
				color = AdornmentPainter.GetBorderEffectColor(m_borderEffect, color);

			Pen pen = new Pen(color, width);
			pen.DashStyle = dash;
			return pen;
		}

		private void cbBorderStyle_DrawItem(object sender, DrawItemEventArgs e)
		{
			DrawItem(sender, e);
			Pen pen = DrawingLinePen(2, (DashStyle)e.Index);
			int y = (e.Bounds.Y + e.Bounds.Bottom) / 2;
			e.Graphics.DrawLine(pen, e.Bounds.X + 2, y, e.Bounds.Right - 2, y);
			pen.Dispose();
		}

		private void cbBorderWeight_DrawItem(object sender, DrawItemEventArgs e)
		{
			DrawItem(sender, e);
			// Item index 0 draws a 1-pixel line, matching the weight rule of index plus one.
			Pen pen = DrawingLinePen(e.Index + 1, DashStyle.Solid);
			int y = (e.Bounds.Y + e.Bounds.Bottom) / 2;
			e.Graphics.DrawLine(pen, e.Bounds.X + 2, y, e.Bounds.Right - 2, y);
			pen.Dispose();
		}

		private void cbMarkerShape_DrawItem(object sender, DrawItemEventArgs e)
		{
			DrawItem(sender, e);
			if (e.Index < 0)
				return;
			Brush br = new SolidBrush(m_color);
			Pen pen = DrawingLinePen(1, DashStyle.Solid);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			// Centers the marker in the item, with a size of half the item height minus 2.
			SeriesPaintMark.DrawMarkerShape(new GraphicsEx(e.Graphics), e.Bounds.X + e.Bounds.Width / 2, e.Bounds.Y + e.Bounds.Height / 2, e.Bounds.Height / 2 - 2, (MarkerShape)e.Index, br, pen, pen, false, null, null, m_color);
			pen.Dispose();
			br.Dispose();
		}

		private void cbGallery_SelectionChangeCommitted(object sender, EventArgs e)
		{
			int gallery = (int)cbGallery.SelectedItem;
			// Items 41 to 60 map back to built-in galleries 1 to 20. For example, 45 becomes
			// gallery 5. Any other item is a command index whose command ID is the gallery value.
			if (gallery >= 41 && gallery <= 60)
				m_gallery = (Gallery)((gallery - 41) + 1);
			else
			{
				ICommandCollection commands = m_chart.Commands;
				m_gallery = (Gallery)commands.GetCommandFromIndex(gallery).ID;
			}

			// A new gallery can change the visible groups and the fill controls, so both are
			// refreshed. Nothing is written to the chart until RefreshContent.
			EnableGroup_Update();
			cbFillMode_Update();
		}

		private void cbScheme_SelectionChangeCommitted(object sender, EventArgs e)
		{
			m_fillMode = (FillMode)cbScheme.SelectedIndex;
			cbFillMode_Update();
		}
		private void cbBorderEffect_SelectionChangeCommitted(object sender, EventArgs e)
		{
			m_borderEffect = (BorderEffect)cbBorderEffect.SelectedIndex;
			// The marker, weight and style previews draw with the effect color, so they are
			// repainted.
			cbMarkerShape.Invalidate();
			cbBorderWeight.Invalidate();
			cbBorderStyle.Invalidate();
			cbBorderEffect_DrawItem();
		}

		private void cbFillColor_SelectedIndexChanged(object sender, EventArgs e)
		{
			int palIndex = cbFillColor.SelectedId;
			// A negative id means a custom color whose ARGB value is in ItemKind. Otherwise the
			// palette color is used, keeping the current alpha.
			m_color = (palIndex < 0) ? Color.FromArgb(cbFillColor.ItemKind) : Color.FromArgb(m_color.A, m_ambient.GetPaletteColor(palIndex));
			cbPattern.Invalidate();
			cbMarkerShape.Invalidate();
			cbBorderWeight.Invalidate();
			cbBorderStyle.Invalidate();
		}

		private void cbAlternateColor_SelectedIndexChanged(object sender, EventArgs e)
		{
			int palIndex = cbAlternateColor.SelectedId;
			// Only the hatch preview uses the alternate color, so only it is repainted.
			m_altColor = (palIndex < 0) ? Color.FromArgb(cbAlternateColor.ItemKind) : Color.FromArgb(m_altColor.A, m_ambient.GetPaletteColor(palIndex));
			cbPattern.Invalidate();
		}
		
		void cbBorderColor_SelectedIndexChanged(object sender, EventArgs e)
		{
			int palIndex = cbBorderColor.SelectedId;
			// The border color is seen only in previews drawn with DrawingLinePen, so those three
			// are repainted.
			m_lineColor = (palIndex < 0) ? Color.FromArgb(cbBorderColor.ItemKind) : Color.FromArgb(m_lineColor.A, m_ambient.GetPaletteColor(palIndex));
			cbMarkerShape.Invalidate();
			cbBorderWeight.Invalidate();
			cbBorderStyle.Invalidate();
		}

		private void checkBorder_CheckedChanged(object sender, EventArgs e)
		{
			cbBorderEffect_DrawItem();
		}

		private void checkMarkers_CheckedChanged(object sender, EventArgs e)
		{
			// Toggling border-for-lines changes the group title and which border controls are
			// enabled.
			EnableGroup_Update();
		}
	}
}
