/*
 * Builds and runs a modal options dialog whose tab pages come from an IElementSource and whose
 * controls are built from resource entries. Show creates the dialog, runs it modally, disposes it
 * and returns true only when OK succeeded. The constructor asks the source for its pages and
 * tracks in a parallel bool array which pages have been opened, and OnCreatePage marks and handles
 * each further page when it is first selected. OnOK validates and then refreshes only the opened
 * pages before sending an Apply command to a Chart target. The static Create* factories share one
 * pattern: select a control name on the ResourceLookup, apply the common properties through
 * ApplyControlProperties, then copy type-specific values, skipping each one the lookup returns as
 * null.
 */
namespace DravoTec.NetIEClient.Internal.UI
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Resources;
    using System.Text;

    /// <summary>
    /// Dialog.
    /// </summary>
    internal sealed class OptionsDialog : Form
    {
        /// <summary>
        /// The three buttons and the tab control are built in InitializeComponent from resource
        /// entries named after these fields.
        /// </summary>
        private Button btnOk;
        private Button btnCancel;
        private Button btnApply;
        private TabControl tabPages;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Parallel to pages: entry i is true once page i has been opened. OnOK validates and
        /// refreshes only pages whose entry is true, so a tab the user never visited is neither
        /// checked nor refreshed.
        /// </summary>
        private bool[] page_created;

        /// <summary>
        /// Target object passed by the caller. Each page receives it in HandleAction, and OnOK
        /// sends the Apply command to it when it is a Chart.
        /// </summary>
        private Object obj;
        /// <summary>
        /// Pages returned by the element source, in the order they are added as tabs. Index i here
        /// matches tab index i and page_created[i].
        /// </summary>
        private CommandTabPage[] pages;

        /// <summary>
        /// Must be set before InitializeComponent runs, because the ResourceLookup built there
        /// reads from it.
        /// </summary>
        private System.Resources.ResourceSet resources;

        /// <summary>
        /// Passed to every page in HandleAction, and cast to IHitTestElement as the element of the
        /// Apply command in OnOK.
        /// </summary>
        private IUIObject uiobj;

        /// <summary>
        /// Holds the index passed to the constructor as the starting tab.
        /// </summary>
        private int last_selected;

        /// <summary>
        /// selected_index must be a valid index into the returned pages:
        /// page_created[selected_index] throws otherwise, and it throws for any index when the
        /// source returns no pages.
        /// </summary>
        public OptionsDialog(Object sender, IUIObject uiobj, IElementSource loader, System.Resources.ResourceSet resources, int selected_index) 
        {
            this.resources = resources;
            InitializeComponent();
            // Set after InitializeComponent, so these values replace any AutoScaleDimensions that
            // ApplyFormProperties read from the resources. ApplyControlProperties already scales
            // every control to the screen DPI, so the form does no scaling of its own.
            this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            // The pages receive this dialog as their owner.
            pages = loader.GetElements(this);
            page_created = new bool[pages.Length];
            obj = sender;
            this.uiobj = uiobj;
            // Every page is added as a tab and handed the target, the UI object and this dialog
            // before the dialog is shown.
            foreach (CommandTabPage page in pages) {
                this.tabPages.Controls.Add((Control)page);
                page.HandleAction(obj, this.uiobj, this);
            }
            // Marking the starting page before assigning SelectedIndex means that, if the
            // SelectedIndexChanged handler fires, OnCreatePage sees the page as already handled
            // and does not call HandleAction a second time.
            this.page_created[selected_index] = true;
            this.last_selected = selected_index;
            this.tabPages.SelectedIndex = this.last_selected;

            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        }

        /// <summary>
        /// Releases the designer container when disposing explicitly. The base class then disposes
        /// the form and its child controls.
        /// </summary>
        override protected void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the buttons and the tab control from resources under the names btnOk, btnCancel,
        /// btnApply and tabPages, then applies the form's own entries. Layout is suspended so that
        /// the controls are positioned once, when ResumeLayout runs.
        /// </summary>
        private void InitializeComponent() {

            ResourceLookup root = new ResourceLookup(this.resources, typeof(OptionsDialog));
            this.SuspendLayout();

            this.btnOk = CreateButton(root, "btnOk");
            this.btnCancel = CreateButton(root, "btnCancel");
            this.btnApply = CreateButton(root, "btnApply");
            this.tabPages = ControlFactory(root, "tabPages");

            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            this.tabPages.SelectedIndexChanged += new System.EventHandler(this.OnCreatePage);

            ApplyFormProperties(root, this);
            this.Controls.AddRange(new Control[] {
                                                     this.btnCancel,
                                                     this.btnOk,
                                                     this.btnApply,
                                                     this.tabPages
                                                 });
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns false without showing anything when sender is not an IElementSource. sender also
        /// serves as the dialog owner, and the owner is null when sender is not a Control. The
        /// result is true only if btnOk_Click set DialogResult.OK. After Apply followed by Cancel,
        /// the result is false even though the changes were already applied.
        /// </summary>
        internal static bool Show(object sender, object obj, IUIObject uiobj, int selected_index, System.Resources.ResourceSet resources) {
            IElementSource loader = sender as IElementSource;
            if (loader == null) return false;
            OptionsDialog dlg = new
                OptionsDialog(obj, uiobj, loader, resources, selected_index);
            // ShowDialog blocks until the dialog closes. A form shown modally is not disposed on
            // close, so it is disposed explicitly on the next line.
            bool result = (dlg.ShowDialog((Control)(sender as Control)) == DialogResult.OK);
            dlg.Dispose();
            return result;
        }

        /// <summary>
        /// Runs the first-open check for whichever tab is selected when the form loads. Normally
        /// that is the constructor's starting tab, which is already marked, so the call does
        /// nothing.
        /// </summary>
        protected override void OnLoad(System.EventArgs e) {
            OnCreatePage(null, null);
        }

        /// <summary>
        /// Handler for the tab control's SelectedIndexChanged event. The first time a tab is
        /// selected, it is marked as opened and its page's HandleAction is called. Later selections
        /// of the same tab do nothing.
        /// </summary>
        private void OnCreatePage(object sender, System.EventArgs e) {
            int index = this.tabPages.SelectedIndex;
            if (this.page_created[index] == false) {
                this.page_created[index] = true;
                this.pages[index].HandleAction(this.obj, this.uiobj, this);
            }
        }

        /// <summary>
        /// Reads the form's own entries under the name "$this". ApplyControlProperties runs first,
        /// so the form gets the common properties and DPI scaling. The form-specific values follow,
        /// and ClientSize among them is assigned after that scaling.
        /// </summary>
        internal static void ApplyFormProperties(ResourceLookup root, Form form) {
            object value;
            root.BeginControl("$this");
            ApplyControlProperties(root, (Control)form);

            value = root.GetObject("AutoScaleBaseSize");
            if (value != null) {
                // The stored value is unboxed as a Size, then converted implicitly to the SizeF
                // that AutoScaleDimensions expects. The dialog's constructor later overwrites this
                // value.
                form.AutoScaleDimensions = (System.Drawing.Size)value;
            }
            value = root.GetObject("AutoScroll");
            if (value != null) {
                form.AutoScroll = (bool)value;
            }
            value = root.GetObject("AutoScrollMargin");
            if (value != null) {
                form.AutoScrollMargin = (System.Drawing.Size)value;
            }
            value = root.GetObject("AutoScrollMinSize");
            if (value != null) {
                form.AutoScrollMinSize = (System.Drawing.Size)value;
            }
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                form.BackgroundImage = (System.Drawing.Image)value;
            }
            value = root.GetObject("ClientSize");
            if (value != null) {
                form.ClientSize = (System.Drawing.Size)value;
            }
            value = root.GetObject("Icon");
            if (value != null) {
                form.Icon = (System.Drawing.Icon)value;
            }
            value = root.GetObject("MaximumSize");
            if (value != null) {
                form.MaximumSize = (System.Drawing.Size)value;
            }
            value = root.GetObject("MinimumSize");
            if (value != null) {
                form.MinimumSize = (System.Drawing.Size)value;
            }
            value = root.GetObject("StartPosition");
            if (value != null) {
                form.StartPosition = (System.Windows.Forms.FormStartPosition)value;
            }
        }

        /// <summary>
        /// Copies the properties common to every control from the entries of the name most recently
        /// passed to BeginControl, so each caller must call BeginControl first. A null lookup
        /// result leaves the control's default in place. The two accessibility strings are the
        /// exception: they are always assigned, including null.
        /// </summary>
        internal static void ApplyControlProperties(ResourceLookup root, Control ctrl) {
            object value;

            value = root.GetObject("Location");
            if (value != null) {
                ctrl.Location = (System.Drawing.Point)value;
            }
            value = root.GetObject("Size");
            if (value != null) {
                ctrl.Size = (System.Drawing.Size)value;
            }
            value = root.GetObject("TabIndex");
            if (value != null) {
                ctrl.TabIndex = (int)value;
            }
            ctrl.AccessibleDescription = root.GetString("AccessibleDescription");
            ctrl.AccessibleName = root.GetString("AccessibleName");
            value = root.GetString("Text");
            if (value != null) {
                ctrl.Text = (string)value;
            }
            value = root.GetObject("Anchor");
            if (value != null) {
                ctrl.Anchor = (System.Windows.Forms.AnchorStyles)value;
            }
            value = root.GetObject("Cursor");
            if (value != null) {
                ctrl.Cursor = (System.Windows.Forms.Cursor)value;
            }
            value = root.GetObject("Dock");
            if (value != null) {
                ctrl.Dock = (System.Windows.Forms.DockStyle)value;
            }
            value = root.GetObject("Enabled");
            if (value != null) {
                ctrl.Enabled = (bool)value;
            }
            value = root.GetObject("Font");
            if (value != null) {
                ctrl.Font = (System.Drawing.Font)value;
            }
            value = root.GetObject("ImeMode");
            if (value != null) {
                ctrl.ImeMode = (System.Windows.Forms.ImeMode)value;
            }
            value = root.GetObject("RightToLeft");
            if (value != null) {
                ctrl.RightToLeft = (System.Windows.Forms.RightToLeft)value;
            }
            value = root.GetObject("Visible");
            if (value != null) {
                ctrl.Visible = (bool)value;
            }
            // The control's Name is taken from the lookup's current name rather than from a
            // resource entry.
            ctrl.Name = root.CurrentName;

            // default scaling
            if (ScaleInfoBase.ScreenDpi != 96) {
                // Example: at 144 DPI the factor is 144 / 96 = 1.5, so a control at (10, 20) with
                // size 80 x 24 becomes (15, 30) with size 120 x 36. At 96 DPI nothing is scaled.
                float scale = (float)((double)ScaleInfoBase.ScreenDpi / 96.0);
                ctrl.Scale(new System.Drawing.SizeF(scale, scale));
            }
        }

        /// <summary>
        /// The child controls are added after this box has been read from resources and scaled.
        /// Adding them between SuspendLayout and ResumeLayout makes the box lay them out once.
        /// </summary>
        internal static GroupBox CreateGroupBox(ResourceLookup root, string name, Control[] controls) {
            GroupBox ctrl;
            object value;
            ctrl = new GroupBox();

            root.BeginControl(name);
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                ctrl.BackgroundImage = (System.Drawing.Image)value;
            }
            // A group box only holds other controls, so Tab moves past it to its children.
            ctrl.TabStop = false;
            ctrl.SuspendLayout();
            ctrl.Controls.AddRange(controls);
            ctrl.ResumeLayout();
            return ctrl;
        }

        /// <summary>
        /// AutoSize is read before ApplyControlProperties, so the Size and Font from resources are
        /// applied to a label whose auto-size mode is already set.
        /// </summary>
        internal static Label CreateLabel(ResourceLookup root, string name) {
            Label ctrl;
            object value;
            ctrl = new Label();
            root.BeginControl(name);
            value = root.GetObject("AutoSize");
            if (value != null) {
                ctrl.AutoSize = (bool)value;
            }
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("Image");
            if (value != null) {
                ctrl.Image = (System.Drawing.Image)value;
            }
            value = root.GetObject("ImageAlign");
            if (value != null) {
                ctrl.ImageAlign = (System.Drawing.ContentAlignment)value;
            }
            value = root.GetObject("ImageIndex");
            if (value != null) {
                ctrl.ImageIndex = (int)value;
            }
            value = root.GetObject("TextAlign");
            if (value != null) {
                ctrl.TextAlign = (System.Drawing.ContentAlignment)value;
            }
            return ctrl;
        }

        /// <summary>
        /// Used by InitializeComponent for the three dialog buttons and available to pages for
        /// their own buttons.
        /// </summary>
        internal static Button CreateButton(ResourceLookup root, string name) {
            Button ctrl;
            object value;
            ctrl = new Button();
            root.BeginControl(name);
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                ctrl.BackgroundImage = (System.Drawing.Image)value;
            }
            value = root.GetObject("FlatStyle");
            if (value != null) {
                ctrl.FlatStyle = (System.Windows.Forms.FlatStyle)value;
            }
            value = root.GetObject("Image");
            if (value != null) {
                ctrl.Image = (System.Drawing.Image)value;
            }
            value = root.GetObject("ImageAlign");
            if (value != null) {
                ctrl.ImageAlign = (System.Drawing.ContentAlignment)value;
            }
            value = root.GetObject("ImageIndex");
            if (value != null) {
                ctrl.ImageIndex = (int)value;
            }
            value = root.GetObject("TextAlign");
            if (value != null) {
                ctrl.TextAlign = (System.Drawing.ContentAlignment)value;
            }
            return ctrl;
        }

        /// <summary>
        /// Builds the dialog's tab control. A SelectedIndex entry in resources is applied here,
        /// before OnCreatePage is attached to SelectedIndexChanged and before any page exists, so
        /// that assignment cannot reach the not yet allocated page_created array.
        /// </summary>
        private static TabControl ControlFactory(ResourceLookup root, string name)
        {
            TabControl ctrl;
            object value;

            ctrl = new TabControl();
            root.BeginControl(name);
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("Alignment");
            if (value != null) {
                ctrl.Alignment = (System.Windows.Forms.TabAlignment)value;
            }
            value = root.GetObject("Appearance");
            if (value != null) {
                ctrl.Appearance = (System.Windows.Forms.TabAppearance)value;
            }
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                ctrl.BackgroundImage = (System.Drawing.Image)value;
            }
            value = root.GetObject("ItemSize");
            if (value != null) {
                ctrl.ItemSize = (System.Drawing.Size)value;
            }
            value = root.GetObject("Padding");
            if (value != null) {
                ctrl.Padding = (System.Drawing.Point)value;
            }
            value = root.GetObject("SelectedIndex");
            if (value != null) {
                ctrl.SelectedIndex = (int)value;
            }
            value = root.GetObject("ShowToolTips");
            if (value != null) {
                ctrl.ShowToolTips = (bool)value;
            }
            return ctrl;
        }

        /// <param name="_ctrl">ComboBox </param>
        private static void ComboBoxFactory(ComboBox _ctrl,
            ResourceLookup root, string name)
        {
            object value;
            root.BeginControl(name);
            ApplyControlProperties(root, (Control)_ctrl);
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                _ctrl.BackgroundImage = (System.Drawing.Image)value;
            }
            value = root.GetObject("IntegralHeight");
            if (value != null) {
                _ctrl.IntegralHeight = (bool)value;
            }
            value = root.GetObject("MaxLength");
            if (value != null) {
                _ctrl.MaxLength = (int)value;
            }
            value = root.GetObject("ItemHeight");
            if (value != null) {
                // ItemHeight is the only integer here converted with
                // ScaleInfoBase.LogicalToScreen. The other integer properties are used as stored.
                _ctrl.ItemHeight = ScaleInfoBase.LogicalToScreen((int)value);
            }
            value = root.GetObject("MaxDropDownItems");
            if (value != null) {
                _ctrl.MaxDropDownItems = (int)value;
            }
            // Forced regardless of resources, so the user can only pick an item from the list and
            // cannot type free text.
            _ctrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        }

        internal static ComboBox CreateComboBox(ResourceLookup root, string name)
        {
            ComboBox ctrl = new ComboBox();
            ComboBoxFactory(ctrl, root, name);
            return ctrl;
        }

        internal static CommandComboBox CreateCommandComboBox(ResourceLookup root,
             string name, CommandCollection cmds,
            int cmd_start, int cmd_end, int last_selected)
        {
            CommandComboBox ctrl = new CommandComboBox(cmds);
            ComboBoxFactory(ctrl, root, name);
            // Commands are selected only after the box has its properties, using the range and
            // last selection from the caller.
            ctrl.SelectCommands(cmd_start, cmd_end, last_selected);
            return ctrl;
        }

        internal static CommandDropButton CreateCommandListBox(ResourceLookup root,
            string name, CommandCollection cmds,
            int cmd_start, int cmd_end)
        {
            // Gets only the common properties. The command range is handed to the constructor
            // instead of being read from resources.
            CommandDropButton ctrl = new CommandDropButton(cmds, cmd_start, cmd_end);
            root.BeginControl(name);
            ApplyControlProperties(root, (Control)ctrl);
            return ctrl;
        }

        /// <summary>
        /// Items are loaded from translate with keys formed from base_name followed by 0, 1, 2 and
        /// so on. Loading stops at the first missing key. ResourceSet.GetString returns null for a
        /// missing key, so a gap at "X2" hides "X3" and later keys, and a missing "X0" leaves the
        /// list empty.
        /// </summary>
        internal static ComboBox CreateItemsComboBox(ResourceLookup root,
            string name, System.Resources.ResourceSet  translate, 
                string base_name)
        {
            ComboBox ctrl = CreateComboBox(root, name);
            System.Windows.Forms.ComboBox.ObjectCollection items = 
                    ctrl.Items;

            System.Text.StringBuilder sb =
                new System.Text.StringBuilder(base_name);
            int length = base_name.Length;
            for (int i = 0; ; i++) {
                // Truncating back to base_name drops the previous number, so "X9" is followed by
                // "X10" and not by "X910".
                sb.Length = length;
                sb.Append(i);
                string cmd = translate.GetString(sb.ToString());
                if (cmd == null) {
                    break;
                }
                items.Add(cmd);
            }
            return ctrl;
        }

        /// <summary>
        /// Reads the common properties, then the check-box-specific appearance and image values.
        /// Checked state is not read from resources.
        /// </summary>
        internal static CheckBox CreateCheckBox(ResourceLookup root, string name) { 
            CheckBox ctrl; 
            object value;

            ctrl = new CheckBox();
            root.BeginControl(name);
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("Appearance");
            if (value != null) {
                ctrl.Appearance = (System.Windows.Forms.Appearance)value;
            }
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                ctrl.BackgroundImage = (System.Drawing.Image)value;
            }
            value = root.GetObject("CheckAlign");
            if (value != null) {
                ctrl.CheckAlign = (System.Drawing.ContentAlignment)value;
            }
            value = root.GetObject("FlatStyle");
            if (value != null) {
                ctrl.FlatStyle = (System.Windows.Forms.FlatStyle)value;
            }
            value = root.GetObject("Image");
            if (value != null) {
                ctrl.Image = (System.Drawing.Image)value;
            }
            value = root.GetObject("ImageAlign");
            if (value != null) {
                ctrl.ImageAlign = (System.Drawing.ContentAlignment)value;
            }
            value = root.GetObject("ImageIndex");
            if (value != null) {
                ctrl.ImageIndex = (int)value;
            }
            value = root.GetObject("TextAlign");
            if (value != null) {
                ctrl.TextAlign = (System.Drawing.ContentAlignment)value;
            }

            return ctrl;

        } 

        /// <summary>
        /// Same property set as CreateCheckBox, applied to a RadioButton. Grouping of radio buttons
        /// follows from whichever container the caller adds them to.
        /// </summary>
        internal static RadioButton CreateRadioButton(ResourceLookup root, string name) { 
            RadioButton ctrl; 
            object value;

            ctrl = new RadioButton();
            root.BeginControl(name);
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("Appearance");
            if (value != null) {
                ctrl.Appearance = (System.Windows.Forms.Appearance)value;
            }
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                ctrl.BackgroundImage = (System.Drawing.Image)value;
            }
            value = root.GetObject("CheckAlign");
            if (value != null) {
                ctrl.CheckAlign = (System.Drawing.ContentAlignment)value;
            }
            value = root.GetObject("FlatStyle");
            if (value != null) {
                ctrl.FlatStyle = (System.Windows.Forms.FlatStyle)value;
            }
            value = root.GetObject("Image");
            if (value != null) {
                ctrl.Image = (System.Drawing.Image)value;
            }
            value = root.GetObject("ImageAlign");
            if (value != null) {
                ctrl.ImageAlign = (System.Drawing.ContentAlignment)value;
            }
            value = root.GetObject("ImageIndex");
            if (value != null) {
                ctrl.ImageIndex = (int)value;
            }
            value = root.GetObject("TextAlign");
            if (value != null) {
                ctrl.TextAlign = (System.Drawing.ContentAlignment)value;
            }

            return ctrl;

        } 

        /// <summary>
        /// AutoSize is set before ApplyControlProperties, as in CreateLabel, so Size from resources
        /// is applied after the auto-size mode is in place.
        /// </summary>
        internal static TextBox CreateTextBox(ResourceLookup root, string name) {
            TextBox ctrl; 
            object value;

            ctrl = new TextBox();
            root.BeginControl(name);
            value = root.GetObject("AutoSize");
            if (value != null) {
                ctrl.AutoSize = (bool)value;
            }
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                ctrl.BackgroundImage = (System.Drawing.Image)value;
            }
            value = root.GetObject("TextAlign");
            if (value != null) {
                ctrl.TextAlign = (System.Windows.Forms.HorizontalAlignment)value;
            }
            value = root.GetObject("MaxLength");
            if (value != null) {
                ctrl.MaxLength = (int)value;
            }
            value = root.GetObject("Multiline");
            if (value != null) {
                ctrl.Multiline = (bool)value;
            }
            value = root.GetObject("PasswordChar");
            if (value != null) {
                // The stored value must be a boxed char; a string entry would fail this cast.
                ctrl.PasswordChar = (char)value;
            }
            value = root.GetObject("ScrollBars");
            if (value != null) {
                ctrl.ScrollBars = (System.Windows.Forms.ScrollBars)value;
            }
            value = root.GetObject("WordWrap");
            if (value != null) {
                ctrl.WordWrap = (bool)value;
            }

            return ctrl;
        } 

        /// <summary>
        /// Scroll settings are read after ApplyControlProperties, so the panel has its scaled size
        /// when AutoScroll takes effect.
        /// </summary>
        internal static Panel CreatePanel(ResourceLookup root, string name) {
            Panel ctrl; 
            object value;

            ctrl = new Panel();
            root.BeginControl(name);
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("AutoScroll");
            if (value != null) {
                ctrl.AutoScroll = (bool)value;
            }
            value = root.GetObject("AutoScrollMargin");
            if (value != null) {
                ctrl.AutoScrollMargin = (System.Drawing.Size)value;
            }
            value = root.GetObject("AutoScrollMinSize");
            if (value != null) {
                ctrl.AutoScrollMinSize = (System.Drawing.Size)value;
            }
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                ctrl.BackgroundImage = (System.Drawing.Image)value;
            }
            return ctrl;
        } 

        /// <summary>
        /// Reads only alignment and separator settings. Range, increment and value are not taken
        /// from resources.
        /// </summary>
        internal static NumericUpDown CreateNumericUpDown(ResourceLookup root, 
            string name) {
            NumericUpDown ctrl; 
            object value;

            ctrl = new NumericUpDown();
            root.BeginControl(name);
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("TextAlign");
            if (value != null) {
                ctrl.TextAlign = (System.Windows.Forms.HorizontalAlignment)value;
            }
            value = root.GetObject("ThousandsSeparator");
            if (value != null) {
                ctrl.ThousandsSeparator = (bool)value;
            }
            value = root.GetObject("UpDownAlign");
            if (value != null) {
                ctrl.UpDownAlign = (System.Windows.Forms.LeftRightAlignment)value;
            }
            return ctrl;
        } 

        /// <summary>
        /// TabStop is cleared because a picture box holds no input.
        /// </summary>
        internal static PictureBox CreatePictureBox(ResourceLookup root, string name) {
            PictureBox ctrl; 
            object value;

            ctrl = new PictureBox();
            root.BeginControl(name);
            ApplyControlProperties(root, (Control)ctrl);
            value = root.GetObject("BackgroundImage");
            if (value != null) {
                ctrl.BackgroundImage = (System.Drawing.Image)value;
            }
            value = root.GetObject("Image");
            if (value != null) {
                ctrl.Image = (System.Drawing.Image)value;
            }
            value = root.GetObject("SizeMode");
            if (value != null) {
                ctrl.SizeMode = (System.Windows.Forms.PictureBoxSizeMode)value;
            }

            ctrl.TabStop = false;
            return ctrl;
        } 

        /// <summary>
        /// Shared by OK and Apply. Pass one asks every opened page whether it is valid and stops at
        /// the first failure before anything is written. Pass two refreshes every opened page only
        /// after all of them passed, so an invalid page leaves all pages untouched. Returns false,
        /// which keeps the dialog open, when a page is invalid or when the chart reports the Apply
        /// command as handled.
        /// </summary>
        private bool OnOK() {

            int length = this.pages.Length;
            int i;

            for (i = 0; i < length; i++) {
                if (this.page_created[i]) {
                    if (this.pages[i].IsValid() == false) {
                        return false;
                    }
                }
            }

            for (i = 0; i < length; i++) {
                if (this.page_created[i]) {
                    this.pages[i].RefreshContent();
                }
            }

            CommandUIEventArgs up;
                
            Chart chart = obj as Chart;
            if (chart != null) {
                // The command carries the Apply id and the UI object as its element. uiobj must
                // therefore implement IHitTestElement whenever the target is a Chart.
                up = new CommandUIEventArgs((int)CommandId.Apply, (IHitTestElement)uiobj);
                chart.OnInternalCommand(up);
                // A handler that marks the command as handled stops the chart's change
                // notification, and OK then leaves the dialog open.
                if (up.Handled) {
                    return false;
                }
                chart.NotifyUserChanged();
            }
            // A target that is not a Chart gets no command. Success then depends only on page
            // validation.
            return true;
        }

        /// <summary>
        /// Closes with DialogResult.OK only when OnOK succeeds, which is the only path by which
        /// Show returns true.
        /// </summary>
        private void btnOk_Click(object sender, System.EventArgs e) {
            if (OnOK()) {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Runs the same validation, refresh and command as OK but keeps the dialog open whatever
        /// the outcome.
        /// </summary>
        private void btnApply_Click(object sender, System.EventArgs e) {
            OnOK();
        }

        /// <summary>
        /// Closing a modal form without setting DialogResult leaves it as Cancel, so Show returns
        /// false. Changes applied earlier through Apply stay in effect.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e) {
            Close();
        }
    }
}
