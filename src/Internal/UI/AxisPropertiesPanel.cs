/*
 * An options-dialog tab that edits one chart axis: grid lines, interlaced bands, scale range and
 * step, label number format, log scale and label angle. HandleAction picks the axis, falling back
 * to the Y axis, and has to run before the tab is first shown, because the first visibility change
 * builds the controls and LoadValues copies the axis state into them. Edits stay in the controls,
 * in a cached grid color and in a cloned ValueFormat until RefreshContent writes them back and
 * asks the chart to repaint. Scale text is read and rewritten through the editing format, so
 * switching format or decimals reformats the min, max and step boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal.UI;

using Internal = DravoTec.NetIEClient.Internal;
using System.Resources;
namespace DravoTec.NetIEClient.Internal.UI
{
	/// <summary>
	/// Axis page of the chart options dialog.
	/// </summary>
	internal sealed class AxisPropertiesPanel : CommandTabPage
	{
		private ResourceSet resourceSet;
		private Chart chart;
		/// <summary>
		/// The chart seen through IAmbient, used for localized strings and palette colors;
		/// HandleAction sets chart and ambient from the same object.
		/// </summary>
		private IAmbient ambient;
		private Axis axis;
				
		private GroupBox groupGridlines;
		private Label lbTickmark, lbGridColor, lbGridStyle, lbGridWeight;
		private CommandDropButton cbGridColor;
		private ComboBox cbTickmark, cbGridStyle, cbGridWeight;
		private CheckBox checkGridlines;
		
		private TextBox textStep;
		private Label lbStep, lbMin;
		private TextBox textMin;
		private Label lbMax;
		private TextBox textMax;
		private Label lbDecimals;
		private NumericUpDown udDecimals;
		private Label lbFormat;
		private ComboBox cbFormat;
		private CheckBox checkInterlaced, check2Levels;
		private ComboBox cbLabelAngle;
		private Label lbLabelAngle;
		private CheckBox checkLog;
		private CommandDropButton cbInterlacedColor;
		private GroupBox groupLabels;
		private Label lbInterlacedColor;

		private GroupBox groupScale;
		
		/// <summary>
		/// Translucent highlight brush (alpha 64) for selected items in the owner-drawn combo
		/// boxes; created once in InitializeControls and disposed with the window handle.
		/// </summary>
		private Brush selectionBrush;
		/// <summary>
		/// Working grid color: loaded from the major grid, changed by the color picker, used for
		/// the style and weight previews, and written back in RefreshContent only when it differs.
		/// </summary>
		private Color gridColor;
		/// <summary>
		/// Editing clone of the axis labels format; decimals and format changes land here first,
		/// and scale text is parsed and shown with it, so the axis format changes only in
		/// RefreshContent.
		/// </summary>
		private ValueFormat editFormat;

		public AxisPropertiesPanel(ResourceSet resourceSet)
		{
			this.resourceSet = resourceSet;
		}

		/// <summary>
		/// Casts obj to Chart without a check. A uiObject that is not an Axis, or null, selects the
		/// chart's Y axis. The caption comes from the string table key YAxis or XAxis.
		/// </summary>
		public override void HandleAction(object obj, IUIObject uiObject, OptionsDialog dialog)
		{
			chart = (Chart) obj;
			ambient = chart;

			axis = uiObject as Axis;
			if ( axis == null )
				axis = chart.AxisY;

			Text = ambient.GetStringFromTable(axis.YAxis ? "YAxis" : "XAxis");
		}

		/// <summary>
		/// No entry on this page is rejected; unreadable scale text is ignored by ParseScale
		/// instead.
		/// </summary>
		public override bool IsValid()
		{
			return true;
		}

		protected override void OnVisibleChanged(EventArgs ev)
		{
			// The Controls.Count test builds the controls only on the first show, so later
			// visibility changes keep the user's edits.
			if ( Visible && Controls.Count == 0 )
				InitializeControls();
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed( e );

			if ( selectionBrush != null )
				selectionBrush.Dispose();
		}

		/// <summary>
		/// Needs HandleAction to have run, since it reads chart.Commands and the axis grid colors
		/// to seed the two color pickers.
		/// </summary>
		private void InitializeControls()
		{
			if ( selectionBrush == null )
				selectionBrush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight.R, SystemColors.Highlight.G,SystemColors.Highlight.B));
			ResourceLookup resources = new ResourceLookup(resourceSet, typeof(AxisPropertiesPanel));
			CommandCollection cmds = chart.Commands;
			// labels
			SuspendLayout();
			lbTickmark = OptionsDialog.CreateLabel(resources, "lbTickmark");
			lbGridColor = OptionsDialog.CreateLabel(resources, "lbGridColor");
			lbGridStyle = OptionsDialog.CreateLabel(resources, "lbGridStyle");
			lbGridWeight = OptionsDialog.CreateLabel(resources, "lbGridWeight");
			// comboboxes
			cbTickmark = OptionsDialog.CreateComboBox(resources, "cbTickmark");
			cbGridColor = OptionsDialog.CreateCommandListBox(resources, "cbGridColor", cmds, 19, this.axis.Grids.Major.Color.ToArgb() );
			cbGridStyle = OptionsDialog.CreateComboBox(resources, "cbGridStyle" );
			cbGridWeight = OptionsDialog.CreateComboBox(resources, "cbGridWeight");
			// checkboxes
			checkGridlines = OptionsDialog.CreateCheckBox(resources, "checkGridlines");
			checkInterlaced = OptionsDialog.CreateCheckBox(resources, "checkInterlaced");
			// label
			lbInterlacedColor = OptionsDialog.CreateLabel(resources, "lbInterlacedColor");
			cbInterlacedColor = OptionsDialog.CreateCommandListBox(resources, "cbInterlacedColor", cmds, 19, this.axis.Grids.InterlacedColor.ToArgb() );
			// groupbox
			groupGridlines = OptionsDialog.CreateGroupBox(resources, "groupGridlines", new Control[] {
				checkGridlines, lbTickmark, cbTickmark, lbGridColor, cbGridColor, lbGridStyle, cbGridStyle, lbGridWeight, cbGridWeight,
				checkInterlaced, lbInterlacedColor, cbInterlacedColor });
			lbStep = OptionsDialog.CreateLabel(resources, "lbStep");
			textStep = OptionsDialog.CreateTextBox(resources, "textStep");
			lbMin = OptionsDialog.CreateLabel(resources, "lbMin");
			textMin = OptionsDialog.CreateTextBox(resources, "textMin");
			lbMax = OptionsDialog.CreateLabel(resources, "lbMax");
			textMax = OptionsDialog.CreateTextBox(resources, "textMax");
			lbFormat = OptionsDialog.CreateLabel(resources, "lbFormat");
			cbFormat = OptionsDialog.CreateComboBox(resources, "cbFormat");
			lbDecimals = OptionsDialog.CreateLabel(resources, "lbDecimals");
			udDecimals = OptionsDialog.CreateNumericUpDown(resources, "udDecimals" );
			checkLog = OptionsDialog.CreateCheckBox(resources, "checkLog");
			groupScale = OptionsDialog.CreateGroupBox(resources, "groupScale", new Control[] {
				lbStep, textStep, lbMin, textMin, lbMax, textMax, lbDecimals, udDecimals, lbFormat, cbFormat, checkLog });
			check2Levels = OptionsDialog.CreateCheckBox(resources, "check2Levels");
			cbLabelAngle = OptionsDialog.CreateComboBox(resources, "cbLabelAngle");
			lbLabelAngle = OptionsDialog.CreateLabel(resources, "lbLabelAngle");
			this.groupLabels = OptionsDialog.CreateGroupBox(resources, "groupLabels", new Control[] { check2Levels, lbLabelAngle, cbLabelAngle });
			// initialize
			AdornmentPainter.FillWithEnum( cbGridStyle, typeof(System.Drawing.Drawing2D.DashStyle));	// exclude DashStyle.Custom
			// Dropping the last entry keeps each remaining index equal to its DashStyle value,
			// which RefreshContent and OnDrawGridStyleItem rely on when they cast the index.
			cbGridStyle.Items.RemoveAt( cbGridStyle.Items.Count - 1 );
			// RefreshContent and LoadValues treat weight index i as line width i + 1.
			AdornmentPainter.Fill( cbGridWeight, 1, 5 );
			AdornmentPainter.FillWithEnum( cbTickmark, typeof(TickMark));
			// The three angle entries are taken in index order 0, 1, 2, which LoadValues and
			// RefreshContent map to 0, 90 and 45 degrees.
			AdornmentPainter.FillWithStrings( cbLabelAngle, (IAmbient) chart, "Label{0}", 3 );

			cbGridStyle.DrawMode = DrawMode.OwnerDrawFixed;
			cbGridWeight.DrawMode = DrawMode.OwnerDrawFixed;
			cbFormat.DrawMode = DrawMode.OwnerDrawFixed;
			cbLabelAngle.DrawMode = DrawMode.OwnerDrawFixed;
			cbTickmark.DrawMode = DrawMode.OwnerDrawFixed;

			cbGridStyle.DrawItem += new DrawItemEventHandler(OnDrawGridStyleItem);
			cbGridWeight.DrawItem += new DrawItemEventHandler(this.OnDrawGridWeightItem);
			cbFormat.DrawItem += new DrawItemEventHandler(this.OnDrawFormatItem);
			// LoadValues detaches this handler while it sets the first selection, so loading does
			// not run ChangeFormat on the still-empty scale boxes.
			cbFormat.SelectedIndexChanged += new EventHandler (this.OnFormatChanged);
			cbLabelAngle.DrawItem += new DrawItemEventHandler (this.OnDrawLabelAngleItem);
			cbTickmark.DrawItem += new DrawItemEventHandler (this.OnDrawTickmarkItem);

			cbGridColor.SelectionChanged += new EventHandler (this.OnGridColorChanged);
			checkInterlaced.CheckedChanged += new EventHandler (this.OnInterlacedChanged);
			udDecimals.ValueChanged += new EventHandler (this.OnDecimalsChanged);

			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.groupGridlines,this.groupScale,this.groupLabels});
			// Loading after the handlers are attached means setting udDecimals may fire
			// OnDecimalsChanged, which reparses and rewrites the scale text just shown.
			LoadValues();
			ResumeLayout(false);
		}

		/// <summary>
		/// Writes the page back to the axis; colors are assigned only when they differ, the other
		/// settings every time. Reads the controls directly, so InitializeControls must have run.
		/// </summary>
		public override void RefreshContent()
		{
			GridLine majorGrid = axis.Grids.Major;

			// set parameters
			if ( gridColor != majorGrid.Color )
				axis.Grids.Major.Color = gridColor;
			// A SelectedId of zero or more is a palette index whose color keeps the current
			// interlaced alpha; a negative id means a custom color whose full ARGB value is held
			// in ItemKind.
			int color = cbInterlacedColor.SelectedId;
			Color interlacedColor;
			if(color>=0)
			{
				interlacedColor=Color.FromArgb((int)axis.Grids.InterlacedColor.A,ambient.GetPaletteColor(color));
			}
			else
				interlacedColor=Color.FromArgb (cbInterlacedColor.ItemKind);
			if ( interlacedColor != axis.Grids.InterlacedColor )
				axis.Grids.InterlacedColor = interlacedColor;

			majorGrid.TickMark = (TickMark) cbTickmark.SelectedIndex;
			majorGrid.Style = (System.Drawing.Drawing2D.DashStyle) cbGridStyle.SelectedIndex;
			majorGrid.Width = (short) (cbGridWeight.SelectedIndex + 1);
			majorGrid.Visible = checkGridlines.Checked;
			axis.Grids.Interlaced = checkInterlaced.Checked;

			axis.Staggered = check2Levels.Checked;

			// The axis format object is updated in place with the edited values, not replaced by
			// editFormat.
			ValueFormat format = axis.LabelsFormat;
			format.Decimals = editFormat.Decimals;
			format.Format = editFormat.Format;

			ApplyScale();

			// Indeterminate arises only when the axis loaded with a base other than 0 or 10, so
			// leaving it keeps that base; checked sets base 10, unchecked sets 0.
			if ( checkLog.CheckState != CheckState.Indeterminate )
			{
				axis.LogBase = (checkLog.CheckState == CheckState.Checked ? 10.0 : 0.0);
			}

			int angle = cbLabelAngle.SelectedIndex; // 0, 90, 45
			axis.LabelAngle = (short) (angle == 0 ? 0 : angle == 1 ? 90 : 45);
			chart.RequestRepaint((RepaintFlags) 2035744);
		}
		
		/// <summary>
		/// Fills the controls from the axis, using the same index mappings that RefreshContent
		/// reverses.
		/// </summary>
		private void LoadValues()
		{
			GridLine majorGrid = axis.Grids.Major;
			this.gridColor = majorGrid.Color;
			this.cbTickmark.SelectedIndex = (int) majorGrid.TickMark;
			this.cbGridStyle.SelectedIndex = (int) majorGrid.Style;
			this.cbGridWeight.SelectedIndex = majorGrid.Width - 1;
			this.checkGridlines.Checked = majorGrid.Visible;
			this.checkInterlaced.Checked = axis.Grids.Interlaced;

			this.check2Levels.Checked = axis.Staggered;

			this.editFormat = axis.LabelsFormat.Clone();
			ValueFormat format = axis.LabelsFormat;
			Boolean isDateTime = format.IsDateTime;
			// Date/time axes get the range 5 to 8 and others 0 to 4, so the selection below
			// subtracts 5 for date/time: a date format with value 6 selects index 1.
			if ( isDateTime )
				AdornmentPainter.Fill( cbFormat, 5, 8 );
			else
				AdornmentPainter.Fill( cbFormat, 0, 4 );
			cbFormat.SelectedIndexChanged -= new EventHandler (this.OnFormatChanged);
			cbFormat.SelectedIndex = isDateTime ? ((int) format.Format) - 5 : (int) format.Format;
			cbFormat.SelectedIndexChanged += new EventHandler (this.OnFormatChanged);
			// Must follow the clone of editFormat, since the scale text is formatted with it.
			ShowScale();
			// Decimals are not offered for date/time labels.
			this.udDecimals.Enabled = ( ! isDateTime );
			this.udDecimals.Value = format.Decimals;

			checkLog.Enabled = chart.IsChangeAllowed(AllowChanges.LogarithmicScale);
			// Base 0 shows unchecked and 10 checked; any other base shows indeterminate, and only
			// then is the three-state cycle on so the user can return to it.
			checkLog.CheckState = ( axis.LogBase == 0.0 ? CheckState.Unchecked : axis.LogBase == 10.0 ? CheckState.Checked : CheckState.Indeterminate );
			checkLog.ThreeState = (checkLog.CheckState == CheckState.Indeterminate);

			int angle = axis.LabelAngle;
			// Any angle other than 0 or 90 selects the 45 entry, so an axis at 30 degrees is saved
			// back as 45 by RefreshContent.
			cbLabelAngle.SelectedIndex = angle == 90 ? 1 : angle == 0 ? 0 : 2;

			this.textStep.Enabled = chart.IsChangeAllowed(AllowChanges.AxisStep);
			Boolean allowRangeScale = chart.IsChangeAllowed(AllowChanges.AxisScale);
			this.textMin.Enabled = allowRangeScale;
			this.textMax.Enabled = allowRangeScale;

			UpdateInterlacedColorEnabled();
		}

		/// <summary>
		/// Min and max start at sentinels and keep them when their text is empty, Auto or
		/// unreadable, and then the axis values are left alone. The step starts at 0.0, so it is
		/// always assigned, as 0.0 in those cases.
		/// </summary>
		private void ApplyScale()
		{
			double min = Double.MaxValue, max = Double.MinValue, step = 0.0;
			ParseScale(ref min, ref max, ref step);
			if ( step != Double.MaxValue )
				axis.Step = step;
			if ( min != Double.MaxValue )
				axis.Min = min;
			if ( max != Double.MinValue )
				axis.Max = max;
		}

		/// <summary>
		/// Reads the three boxes with editFormat and its culture and multiplies each number by
		/// axis.ScaleUnit. Empty text or the localized Auto word, compared ignoring case, counts as
		/// automatic. A FormatException in one box leaves that output at its incoming value and
		/// does not stop the other boxes.
		/// </summary>
		private void ParseScale(ref double min, ref double max, ref double step)
		{
			string strAuto = ambient.GetStringFromTable("Auto");

			// step
			CultureInfo culture = this.editFormat.Culture;
			double unit = axis.ScaleUnit;
			string strNumber;
			try
			{
				strNumber = this.textStep.Text;
				// An empty or Auto step becomes 0.0, which SetScaleText shows as Auto.
				if ( strNumber.Length > 0 && String.Compare( strNumber, strAuto, true, culture ) != 0 )
				{
					if ( editFormat.IsDateTime )
					{
						double nr;
						// A time step is typed as a TimeSpan and turned into days, so 12:00:00
						// gives 0.5; other date formats take a whole number.
						if ( editFormat.IsTime )
						{
							TimeSpan ts = TimeSpan.Parse( strNumber );
							nr = ts.TotalDays;
						}
						else
							nr = Int32.Parse( strNumber, editFormat.Culture );
						step = (nr) * unit;
					}
					else
						step = this.editFormat.Parse( strNumber ) * unit;
				}
				else
					step = 0.0;
			}
			catch ( FormatException )
			{
			}
			// range
			try
			{
				strNumber = this.textMin.Text ;
				if ( strNumber.Length > 0 && String.Compare( strNumber, strAuto, true, culture ) != 0 )
					min = this.editFormat.Parse( strNumber ) * unit;
			}
			catch ( FormatException )
			{
			}
			try
			{
				strNumber = this.textMax.Text;
				if ( strNumber.Length > 0 && String.Compare( strNumber, strAuto, true, culture ) != 0 )
					max = this.editFormat.Parse( strNumber ) * unit;
			}
			catch ( FormatException )
			{
			}
		}

		/// <summary>
		/// An auto-scaling axis has both min and max replaced by their sentinels so they show Auto;
		/// the stored step is passed through.
		/// </summary>
		private void ShowScale()
		{
			double min;
			bool isAutoRange = this.axis.AutoScale;
			bool isAutoMin = isAutoRange;
			min = isAutoMin ? Double.MaxValue : this.axis.Min;
			double max;
			bool isAutoMax = isAutoRange;
			max = isAutoMax ? Double.MinValue : this.axis.Max;
			this.SetScaleText( min, max, this.axis.Step );
		}

		/// <summary>
		/// Display side of ParseScale: a Double.MaxValue min, a Double.MinValue max or a step of
		/// zero or less shows the Auto word.
		/// </summary>
		private void SetScaleText(double min, double max, double step)
		{
			if ( this.editFormat.IsDateTime )
			{
				if ( step > 0 )
				{
					if ( this.editFormat.IsTime )
					{
						// The step is in days and a day is 24*3600*10000000 ticks, so a step of
						// 0.25 shows as 06:00:00.
						TimeSpan ts = new TimeSpan((long)(step*24*3600*10000000));
						textStep.Text = ts.ToString();
					}
					else
						textStep.Text = ((int)step).ToString(chart.Culture);
				}
				else
				{
					// Passing a null format works only because isAuto is true, so FormatScaleValue
					// never touches it.
					textStep.Text = FormatScaleValue( 0, true, null);
				}
			}
			else
				textStep.Text = FormatScaleValue( Math.Abs(step), step <= 0, this.editFormat );

			textMin.Text = FormatScaleValue( min, min == Double.MaxValue, this.editFormat );
			textMax.Text = FormatScaleValue( max, max == Double.MinValue, this.editFormat );
		}
		
		/// <summary>
		/// Reads the boxes with the old format before switching editFormat, then writes them with
		/// the new one, so typed values survive a format or decimals change; unreadable values come
		/// back as Auto.
		/// </summary>
		private void ChangeFormat(AxisFormat newFormat)
		{
			double min = Double.MaxValue, max = Double.MinValue, step = 0.0;
			ParseScale( ref min, ref max, ref step );
			editFormat.Format = newFormat;
			SetScaleText( min, max, step );
		}

		private void UpdateInterlacedColorEnabled()
		{
			cbInterlacedColor.Enabled = checkInterlaced.Checked;
		}

		private string FormatScaleValue(double value, bool isAuto, ValueFormat format)
		{
			// Divides by ScaleUnit, undoing the multiply in ParseScale: with a unit of 1000 an
			// axis value of 5000 is formatted as 5.
			return isAuto ? ambient.GetStringFromTable("Auto") : format.FormatNumberWithFormat(value/axis.ScaleUnit);
		}

		private void DrawItemBackground(object sender, DrawItemEventArgs e)
		{
			// Disabled boxes get the control color, selected items the translucent highlight, and
			// other items the window color.
			e.Graphics.FillRectangle(
				( ((Control) sender).Enabled ? ( (e.State & DrawItemState.Selected) != 0 ? this.selectionBrush : SystemBrushes.Window ) : SystemBrushes.Control ),
				e.Bounds );
		}

		private void OnDrawGridStyleItem(object sender, DrawItemEventArgs e)
		{
			this.DrawItemBackground(sender, e);
			Pen pen = new Pen(gridColor, 2.0f);
			// The index is cast straight to DashStyle, which holds because the Custom entry was
			// removed.
			pen.DashStyle = (System.Drawing.Drawing2D.DashStyle) e.Index;
			Rectangle bounds = e.Bounds;
			// Vertical midpoint of the item, e.g. Y 20 and Bottom 36 give 28.
			int middleY = ( bounds.Y + e.Bounds.Bottom ) / 2;
			e.Graphics.DrawLine(pen, e.Bounds.X+2, middleY, e.Bounds.Right-2, middleY);
			pen.Dispose();
		}

		private void OnDrawGridWeightItem(object sender, DrawItemEventArgs e)
		{
			this.DrawItemBackground(sender, e);
			// Index i previews width i + 1, matching what RefreshContent stores.
			Pen pen = new Pen(gridColor, e.Index + 1.0f);
			Rectangle bounds = e.Bounds;
			int middleY = ( bounds.Y + e.Bounds.Bottom ) / 2;
			e.Graphics.DrawLine(pen, e.Bounds.X+2, middleY, e.Bounds.Right-2, middleY);
			pen.Dispose();
		}

		private void OnGridColorChanged(object sender, System.EventArgs e)
		{
			int color = cbGridColor.SelectedId;
			// A palette pick keeps the current alpha; a custom pick takes its full ARGB from
			// ItemKind. The style and weight lists are then redrawn in the new color.
			this.gridColor = ( color < 0 ? Color.FromArgb(cbGridColor.ItemKind) : Color.FromArgb((int)gridColor.A,ambient.GetPaletteColor(color)) );
			this.cbGridWeight.Invalidate();
			this.cbGridStyle.Invalidate();
		}

		private void OnDrawFormatItem(object sender, DrawItemEventArgs e)
		{
			this.DrawItemBackground(sender, e);
			// Index -1 means the list has no item to draw, so only the background is painted.
			if (e.Index < 0)
				return;
			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			AxisFormat format = (AxisFormat) cbFormat.Items[e.Index];
			// Items hold AxisFormat values, and the text shown is the string table entry keyed by
			// the format's name.
			e.Graphics.DrawString(ambient.GetStringFromTable(((Object) format).ToString()), e.Font, SystemBrushes.WindowText, e.Bounds, sf );
		}

		private void OnDrawLabelAngleItem(object sender, DrawItemEventArgs e)
		{
			this.DrawItemBackground(sender, e);
			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			e.Graphics.DrawString( this.cbLabelAngle.Items[e.Index].ToString(), e.Font, SystemBrushes.WindowText, e.Bounds, sf );
		}

		private void OnDrawTickmarkItem(object sender, DrawItemEventArgs e)
		{
			this.DrawItemBackground(sender, e);
			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			e.Graphics.DrawString(ambient.GetStringFromTable(this.cbTickmark.Items[e.Index].ToString()), e.Font, SystemBrushes.WindowText, e.Bounds, sf );
		}

		private void OnInterlacedChanged(object sender, EventArgs e)
		{
			this.UpdateInterlacedColorEnabled();
		}

		private void OnDecimalsChanged(object sender, EventArgs e)
		{
			// Stores the spinner value as the editing decimals, then reformats the scale boxes
			// with the unchanged format.
			this.editFormat.Decimals = Convert.ToInt16(udDecimals.Value, chart.Culture);
			this.ChangeFormat(this.editFormat.Format);
		}

		private void OnFormatChanged(object sender, EventArgs e)
		{
			// Uses the selected item's AxisFormat rather than the index, since the date/time list
			// is offset by 5.
			this.ChangeFormat((AxisFormat) this.cbFormat.Items[this.cbFormat.SelectedIndex]);
		}
	}
}
