/*
 * Two Windows Forms pieces for a chart's settings. The first is a prompt dialog with two radio
 * choices. Its OK button stays disabled until a choice is clicked, and it reports the choice
 * through ShowMoreInfo. The second is an options tab page that edits view settings: axes style,
 * stacking, antialiasing, palette, background and plot colors, 3D, and rotation. The page builds
 * its controls the first time it becomes visible, copies chart state into them in InitDialog, and
 * writes them back in RefreshContent. The rotation angles live in the angleX/angleY fields, which
 * the up-down controls and a draggable ball keep in sync; UpdateDiagram maps angles to the ball
 * position and MouseMove maps a position back to angles.
 */
using System;
using System.CodeDom.Compiler;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;

namespace DravoTec.NetIEClient.Internal.UI
{
    internal sealed class DevStudioPromptForm : Form
    {
        RadioButton rbShowChart;
        RadioButton rbMoreInfo;
        Button button;
        /// <summary>
        /// Set only when OK is clicked, so it stays false if the dialog closes any other way.
        /// </summary>
        public bool ShowMoreInfo;

        public DevStudioPromptForm(Chart chart)
        {
            // Resources come from the chart's resource set. The form properties applied from them
            // are then partly overridden by the fixed-dialog settings below.
            ResourceSet rs = chart.LoadResourceSet("UI.DevStudioPrompt", typeof(ResourceSetOptimized));
            ResourceLookup rm = new ResourceLookup(rs, typeof(DevStudioPromptForm));
            OptionsDialog.ApplyFormProperties(rm, this);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            SuspendLayout();
            // Builds four message labels with keys lbMsg1 to lbMsg4. Invariant formatting keeps
            // each key the same under every culture.
            for (int i = 1; i <= 4; i ++)
                Controls.Add(OptionsDialog.CreateLabel(rm, string.Format(CultureInfo.InvariantCulture, "lbMsg{0}", i)));
            rbShowChart = OptionsDialog.CreateRadioButton(rm, "rbShowChart");
            rbMoreInfo = OptionsDialog.CreateRadioButton(rm, "rbMoreInfo");
            button = OptionsDialog.CreateButton(rm, string.Empty);
            // The button starts disabled so the user must click one of the radio buttons before
            // confirming.
            button.Enabled = false;
            // One handler serves both radio buttons because either click only needs to enable the
            // button.
            EventHandler onClick = new EventHandler(rb_OnClick);
            rbShowChart.Click += onClick;
            rbMoreInfo.Click += onClick;
            button.Click += new EventHandler(btnOkay_OnClick);
            Controls.AddRange(new Control[] {rbShowChart, rbMoreInfo, button});
            ResumeLayout();
        }

        void rb_OnClick(object sender, EventArgs e)
        {
            button.Enabled = true;
        }

        void btnOkay_OnClick(object sender, EventArgs e)
        {
            // Only rbMoreInfo is read, so a checked rbShowChart yields false.
            ShowMoreInfo = rbMoreInfo.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }

        void InitializeComponent()
        {
            // 
            // DevStudioPrompt
            // 
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DevStudioPrompt";
            this.Opacity = 0.75;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }

    internal sealed class ViewOptionsPage : CommandTabPage
    {
        ResourceSet m_rs;
        private Chart m_chart;
        /// <summary>
        /// Holds the same object as m_chart, typed as IAmbient, and is used for table strings and
        /// palette colors.
        /// </summary>
        private IAmbient m_container;
        
        GroupBox groupAxesStacked;
        GroupBox groupColors;
        
        Label lbAxes;
        
        CommandComboBox cbAxes;
        Label lbStacked;
        CommandComboBox cbStacked;
        CheckBox checkCluster;
        CheckBox check3D;
        CheckBox checkRotated;
        Label lbInsideColor;
        Label lbBackColor;
        Label lbPalette;
        CommandDropButton cbBackColor;
        CommandDropButton cbInsideColor;
        
        ComboBox cbPalette;
        PictureBox pictureRotate;
        GroupBox group3D;
        Bitmap imgDiagram;
        Label lbXAngle;
        NumericUpDown udXAngle;
        Label lbYAngle;
        NumericUpDown udYAngle;
        CheckBox checkSmooth;
        
        // diagram dimensions
        int diagramSize, ballSize;
        // rotation angles
        int angleX, angleY;
        // center of diagram
        Point center;
        /// <summary>
        /// True from a mouse-down on the ball until the next mouse-up. MouseMove ignores input
        /// while it is false.
        /// </summary>
        bool diagramCaptured;

        public
        ViewOptionsPage(ResourceSet rs)
        {
            // Only the resource set is stored here. Controls are created later, once HandleAction
            // has supplied the chart.
            this.m_rs = rs;
        }

        public override
        void HandleAction(Object host, IUIObject nextToolbar, OptionsDialog dialog)
        {
            // The host must be a Chart, or the cast throws. This must run before the page is first
            // shown, because InitComponents reads m_chart.
            m_chart = (Chart)host;
            m_container = m_chart;
            Text = m_container.GetStringFromTable("General");
        }

        public
        override bool IsValid()
        {
            return(true);
        }

        protected override
        void OnVisibleChanged(EventArgs ev)
        {
            // Checking for an empty Controls collection makes control creation happen once, on the
            // first time the page is visible.
            if(Visible && Controls.Count == 0)
                InitComponents();
        }

        void InitComponents()
        {
            SuspendLayout();
            
            ResourceLookup rm = new ResourceLookup(m_rs, typeof(ViewOptionsPage));
            CommandCollection cmds = m_chart.Commands;
            
            // first group contains Axes
            cbAxes = OptionsDialog.CreateCommandComboBox(rm, "cbAxes", cmds, -1, 64, -1);
            lbAxes = OptionsDialog.CreateLabel(rm, "lbAxes");
            cbStacked = OptionsDialog.CreateCommandComboBox(rm, "cbStacked", cmds, -1, 61, -1);
            lbStacked = OptionsDialog.CreateLabel(rm, "lbStacked");
            checkCluster = OptionsDialog.CreateCheckBox(rm, "checkCluster");
            check3D = OptionsDialog.CreateCheckBox(rm, "check3D");
            checkRotated = OptionsDialog.CreateCheckBox(rm, "checkRotated");

            lbInsideColor = OptionsDialog.CreateLabel(rm, "lbInsideColor");
            // Each color list is seeded with the chart's current color as an ARGB integer.
            cbBackColor = OptionsDialog.CreateCommandListBox(rm, "cbBackColor", cmds, 19, m_chart.BackColor.ToArgb());
            lbBackColor = OptionsDialog.CreateLabel(rm, "lbBackColor");
            cbInsideColor = OptionsDialog.CreateCommandListBox(rm, "cbInsideColor", cmds, 19, m_chart.PlotAreaColor.ToArgb());
            
            lbPalette = OptionsDialog.CreateLabel(rm, "lbPalette");
            
            cbPalette = OptionsDialog.CreateComboBox(rm, "cbPalette");
            
            lbXAngle = OptionsDialog.CreateLabel(rm, "lbXAngle");
            udXAngle = OptionsDialog.CreateNumericUpDown(rm, "udXAngle");
            lbYAngle = OptionsDialog.CreateLabel(rm, "lbYAngle");
            udYAngle = OptionsDialog.CreateNumericUpDown(rm, "udYAngle");
            
            pictureRotate = OptionsDialog.CreatePictureBox(rm, "pictureRotate");
            checkSmooth = OptionsDialog.CreateCheckBox(rm, "checkSmooth");

            // X steps in fives within -90..90 and Y within -180..180. These match the ranges
            // produced by the angle normalisation and by mouse dragging.
            udXAngle.Increment = 5;
            udXAngle.Maximum = 90;
            udXAngle.Minimum = -90;
            udYAngle.Increment = 5;
            udYAngle.Maximum = 180;
            udYAngle.Minimum = -180;

            pictureRotate.Image = (Image)Chart.GetResourceObject("Rotate.png", true);
            ((Bitmap)pictureRotate.Image).MakeTransparent(Color.Magenta);
            imgDiagram = (Bitmap)Chart.GetResourceObject("RotateBalls.png", true);
            imgDiagram.MakeTransparent(Color.Magenta);
            // Paint cuts square frames of this height out of imgDiagram: the front frame at x = 0
            // and the back frame at x = ballSize.
            ballSize = imgDiagram.Height;
            pictureRotate.SizeMode = PictureBoxSizeMode.StretchImage;
            // Radius of the ball's travel circle in screen pixels. Both MouseMove and
            // UpdateDiagram use it as the radius.
            diagramSize = ScaleInfoBase.LogicalToScreen(55);

            groupAxesStacked = OptionsDialog.CreateGroupBox(rm, "groupEffects", new Control[] {cbAxes, lbAxes, cbStacked, lbStacked, checkSmooth});
            groupColors = OptionsDialog.CreateGroupBox(rm, "groupColors", new Control[] {lbBackColor, cbBackColor, lbInsideColor, cbInsideColor, lbPalette, cbPalette});
            group3D = OptionsDialog.CreateGroupBox(rm, "group3D", new Control[] {checkCluster, check3D, checkRotated, lbXAngle, udXAngle, lbYAngle, udYAngle, pictureRotate});

            cbPalette.DrawMode = DrawMode.OwnerDrawFixed;
            cbPalette.DrawItem += new DrawItemEventHandler(cbPalette_DrawItem);
            udXAngle.ValueChanged += new EventHandler(udXAngle_ValueChanged);
            // The same handler also runs on LostFocus, so the field re-reads the control's current
            // Value when focus leaves it.
            udXAngle.LostFocus += new EventHandler(udXAngle_ValueChanged);
            udYAngle.ValueChanged += new EventHandler(udYAngle_ValueChanged);
            udYAngle.LostFocus += new EventHandler(udYAngle_ValueChanged);
            pictureRotate.MouseDown += new MouseEventHandler(pictureRotate_MouseDown);
            pictureRotate.MouseUp += new MouseEventHandler(pictureRotate_MouseUp);
            pictureRotate.MouseMove += new MouseEventHandler(pictureRotate_MouseMove);
            pictureRotate.Paint += new PaintEventHandler(pictureRotate_Paint);
            check3D.CheckedChanged += new EventHandler(check3D_CheckedChanged);
            // Both check boxes only change which 3D and rotation controls are enabled, so they
            // share UpdateUI.
            checkRotated.CheckedChanged += new EventHandler(check3D_CheckedChanged);

            Controls.AddRange(new Control[] {groupColors, groupAxesStacked, group3D});
            Size = new Size(376, 222);
            TabIndex = 0;
            // Handlers are already attached, so the values InitDialog assigns fire them. Setting
            // the up-down values reruns UpdateDiagram, and setting check3D runs UpdateUI.
            InitDialog();
            ResumeLayout(false);
        }

        public override void RefreshContent()
        {
            // Requires InitComponents to have run, since every control read here is created there.
            bool enabled = check3D.Checked;
            // The combo index is used directly as the enum value, the same numbering InitDialog
            // uses when it selects an item.
            Stacked stacked = (Stacked)cbStacked.SelectedIndex;
            // Stacked is assigned only when it actually changes. AxesStyle and the 3D attributes
            // are always assigned.
            if (stacked != m_chart.AllSeries.Stacked)
                m_chart.AllSeries.Stacked = stacked;
            m_chart.AxesStyle = (AxesStyle)cbAxes.SelectedIndex;
            Attributes3D view3D = m_chart.View3D;
            view3D.Cluster = checkCluster.Checked;
            // The angles come from the fields, which track both the up-down controls and mouse
            // dragging.
            view3D.AngleX = angleX;
            view3D.AngleY = angleY;
            view3D.Rotated = checkRotated.Checked;
            view3D.Enabled = enabled;
            // An indeterminate check state leaves the chart's antialiasing setting unchanged.
            if(checkSmooth.CheckState != CheckState.Indeterminate)
                m_chart.Antialiasing = checkSmooth.Checked;
            int selIdx = cbPalette.SelectedIndex;
            if(selIdx != -1)
                m_chart.Palette = ((IContainerX)m_chart).PaletteNames[cbPalette.SelectedIndex];
            // A SelectedId of -1 means no color was chosen. Any other id is turned into a color
            // through the container's palette.
            int color = cbBackColor.SelectedId;
            if(color != -1)
                m_chart.BackColor = m_container.GetPaletteColor(color);
            color = cbInsideColor.SelectedId;
            if(color != -1)
                m_chart.PlotAreaColor = m_container.GetPaletteColor(color);
            m_chart.RequestRepaint(RepaintFlags.RepaintAll);
        }

        void InitDialog()
        {
            // init 3D rect
            checkCluster.Enabled = (m_chart.AllSeries.TypeProp & (GalleryProp.MustCluster|GalleryProp.NoCluster)) == 0;
            Attributes3D view3D = m_chart.View3D;
            check3D.Checked = view3D.Enabled;
            checkCluster.Checked = view3D.Cluster;
            checkRotated.Checked = view3D.Rotated;
            angleX = view3D.AngleX;
            angleY = view3D.AngleY;

            // init stacked group
            cbStacked.SelectedIndex = (int)m_chart.AllSeries.Stacked;

            // init axes group
            cbAxes.SelectedIndex = (int)m_chart.AxesStyle;

            // antialias
            checkSmooth.Checked = m_chart.Antialiasing;

            // Angles above 180 are mapped to their negative equivalents before they reach the
            // up-down controls, e.g. 350 becomes -10.
            if (angleX > 180)
                angleX -= 360;
            if (angleY > 180)
                angleY -= 360;
            udXAngle.Value = angleX;
            udYAngle.Value = angleY;
            UpdateDiagram();
            ComboBox.ObjectCollection items = cbPalette.Items;
            string[] palIDs = ((IContainerX)m_chart).PaletteNames;
            string curPal = m_chart.Palette;
            if(palIDs != null) {
                foreach(string palette in palIDs) {
                    // The shown name is the text after the last dot, e.g. "A.B" shows as "B". A
                    // name with no dot is shown whole.
                    int dot = palette.LastIndexOf('.');
                    int index;
                    if(dot != -1) {
                        index = items.Add(palette.Substring(dot+1));
                    }else{
                        index = items.Add(palette);
                    }
                    // If no name equals the current palette, nothing is selected, and
                    // RefreshContent then leaves the palette unchanged.
                    if(palette == curPal) {
                        cbPalette.SelectedIndex = index;
                    }
                }
            }else{
                // With no palette list there is nothing to index, so the box is disabled.
                cbPalette.Enabled = false;
            }

            UpdateUI();
        }

        void UpdateUI()
        {
            // The checked state is read first, so the rotation controls follow the check box even
            // when check3D itself gets disabled here.
            bool enabled = check3D.Checked;
            check3D.Enabled = m_chart.IsChangeAllowed(AllowChanges.View3D) && (m_chart.AllSeries.TypeProp & GalleryProp.No3D) == 0;
            bool canRotate = m_chart.IsChangeAllowed(AllowChanges.Rotate) && (m_chart.AllSeries.TypeProp & (GalleryProp.No3D|GalleryProp.No3DView)) == 0;
            checkRotated.Enabled = enabled && canRotate;
            // Angle editing needs all three: rotation allowed, 3D checked, and Rotated checked.
            bool nowRotate = canRotate && enabled && checkRotated.Checked;
            pictureRotate.Enabled = nowRotate;
            udXAngle.Enabled = nowRotate;
            udYAngle.Enabled = nowRotate;
        }

        void cbPalette_DrawItem(Object sender, DrawItemEventArgs ev)
        {
            string palID;
            // An Index of -1, for the edit area when no item applies, falls back to the chart's
            // current palette. A null id draws nothing.
            if(ev.Index >= 0) {
                palID = ((IContainerX)m_chart).PaletteNames[ev.Index];
            }else{
                palID = m_chart.Palette;
            }
            if(palID == null)
                return;
            AdornmentPainter.DrawPaletteItem(ev.Graphics, ev.Bounds, palID, (ev.State & DrawItemState.Selected) != 0);
        }

        void udXAngle_ValueChanged(Object sender, EventArgs ev)
        {
            angleX = Convert.ToInt16(udXAngle.Value, CultureInfo.CurrentCulture);
            // Moves the ball for the new angle, then invalidates so Paint redraws it at the new
            // center.
            UpdateDiagram();
            pictureRotate.Invalidate();
        }

        void udYAngle_ValueChanged(Object sender, EventArgs ev)
        {
            angleY = Convert.ToInt16(udYAngle.Value, CultureInfo.CurrentCulture);
            UpdateDiagram();
            pictureRotate.Invalidate();
        }

        void check3D_CheckedChanged(Object sender, EventArgs ev)
        {
            UpdateUI();
        }

        void pictureRotate_MouseDown(Object sender, MouseEventArgs ev)
        {
            // Only a press inside the ball's square, centered on center, starts a drag.
            if(new Rectangle(center.X - ballSize / 2, center.Y - ballSize / 2, ballSize, ballSize).Contains(ev.X, ev.Y)) {
                diagramCaptured = true;
                // Mouse capture can throw a SecurityException. It is ignored, and the drag flag
                // stays set, so dragging still works while the pointer stays over the control.
                try {
                    pictureRotate.Capture = true;
                } catch(System.Security.SecurityException) {}
            }
        }

        void pictureRotate_MouseUp(Object sender, MouseEventArgs ev)
        {
            // The drag ends on any mouse-up, whether or not it began on the ball.
            diagramCaptured = false;
            try {
                pictureRotate.Capture = false;
            } catch(System.Security.SecurityException) {}
        }

        // convert mouse movement into rotation angles
        void pictureRotate_MouseMove(Object sender, MouseEventArgs ev)
        {
            if(!diagramCaptured)
                return;
            int middleX = pictureRotate.Width/2;
            int middleY = pictureRotate.Height/2;
            // Offsets are taken from the control's middle, with Y flipped so that up is positive.
            double valX = ev.X - middleX;
            double valY = middleY - ev.Y;
            double valXSquared = valX * valX;
            double valYSquared = valY * valY;
            double ballSetRadiusSquared = diagramSize * diagramSize;
            // Points outside the circle of radius diagramSize are ignored, leaving the angles as
            // they were.
            if(valXSquared + valYSquared > ballSetRadiusSquared)
                return;

            // Treats the point as lying on a sphere of radius diagramSize, and this is its depth.
            // With r = 55 at the center (0,0), depth is 55, giving angleX = acos(1) = 0 and angleY
            // = 90 - 90 = 0.
            double adjacentSide = Math.Sqrt(ballSetRadiusSquared - valXSquared - valYSquared);
            double adjacentSideSquared = adjacentSide * adjacentSide;
            double hypotenuseX = Math.Sqrt(adjacentSideSquared + valYSquared);
            double hypotenuseY = Math.Sqrt(adjacentSideSquared + valXSquared);
            // hypotenuseX is zero only when both depth and valY are zero. At (55,0), angleX
            // becomes 0, and with hypotenuseY = 55 and asin(0) = 0, angleY becomes 90.
            if(hypotenuseX != 0) {
                angleX = (int)Math.Round(GeometryMath.ToDegrees(Math.Acos(adjacentSide / hypotenuseX)));
            }else{
                angleX = 0;
            }
            if(hypotenuseY != 0) {
                angleY = 90 - (int)Math.Round(GeometryMath.ToDegrees(Math.Asin(adjacentSide / hypotenuseY)));
            }else{
                angleY = 0;
            }
            // With Shift held, the ball is taken as being on the back half, e.g. 30 becomes 150.
            // Paint then shows the back frame.
            if((Control.ModifierKeys & Keys.Shift) != 0)
                angleY = 180 - angleY;
            // Below the middle gives a negative X angle, and left of the middle gives a negative Y
            // angle.
            if(valY < 0)
                angleX = -angleX;
            if(valX < 0)
                angleY = -angleY;
            if(angleX > 180)
                angleX -= 360;
            if(angleY > 180)
                angleY -= 360;
            // Setting these values fires ValueChanged, which recomputes center and repaints. That
            // is how the ball follows the drag.
            udXAngle.Value = angleX;
            udYAngle.Value = angleY;
        }

        void pictureRotate_Paint(Object sender, PaintEventArgs ev)
        {
            // When rotation is disabled the ball is not drawn at all.
            if(!pictureRotate.Enabled)
                return;
            Rectangle imgRect;
            // Y angles beyond ±90 select the second frame, since the position alone cannot tell
            // front from back.
            if(angleY < -90 || angleY > 90)
            {
                imgRect = new Rectangle(ballSize, 0, ballSize, ballSize);
            }
            else
            {
                imgRect = new Rectangle(0, 0, ballSize, ballSize);
            }
            ev.Graphics.DrawImage(imgDiagram, center.X - ballSize / 2, center.Y - ballSize / 2, imgRect, GraphicsUnit.Pixel);
        }

        ///
        /// updates the position of the ball drawn on the
        /// angles diagram
        ///
        void UpdateDiagram() {
            // Inverse of the MouseMove mapping: A is the horizontal offset, from the Y angle, and
            // B is the vertical offset, from the X angle. At 0/0 both are zero, and the ball sits
            // in the middle. X = 0 with Y = 90 gives A² = r², at the right edge. X = 90 with Y = 0
            // gives B² = r², at the top.
            double alpha = System.Math.Sin(GeometryMath.ToRadians(angleX));
            double beta = System.Math.Cos(GeometryMath.ToRadians(angleX));
            double gamma = Math.Cos(GeometryMath.ToRadians(90 - angleY));

            double r2 = (double)diagramSize * diagramSize;
            double denominator = 1 - alpha * alpha * gamma * gamma;
            // The denominator is zero only when both sines have magnitude one, i.e. |X| = 90 and
            // |Y| = 90. In that case A² is taken as r².
            double A2 = (denominator == 0) ? r2 : Math.Abs(r2 * gamma * gamma * beta * beta / denominator);
            double B2 = Math.Abs((r2 - A2) * alpha * alpha);
            int A = (int)Math.Sqrt(A2);
            int B = (int)Math.Sqrt(B2);
            // Squares lose the sign, so it is restored from the angles. Negative Y moves the ball
            // left, and negative X moves it down.
            if(angleY < 0)
                A = -A;
            if(angleX < 0)
                B = -B;
            int midX = (pictureRotate.Width / 2);
            int midY = (pictureRotate.Height / 2);
            center.X = midX + A;
            center.Y = midY - B;
        }
    }
}
