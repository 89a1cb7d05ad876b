/*
 * Paints and measures toolbar buttons, menu items, combo items and separators for command
 * collections, and sizes them around one horizontal strip of equally sized images. SetImage fixes
 * the image size, and from it the item size and the image column width that Paint, OnMeasureItem
 * and ListGapText use. Paint draws in a fixed order: list background, then separators (which
 * return early), then the hot, pushed or checked background, then owner-drawn content, image or
 * check mark, then text, and last the interactive hit region. Brushes, pens, image attributes and
 * bitmaps are cached lazily and released by Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal {
  /// <summary>
  /// Windows XP style paint &amp; layout manager.
  /// </summary>
  public sealed partial class PaintXP: ICommandPaint, IUIPaint {
    private const int SIMGGAP = 11;
    private const int IMAGEGAP = 2;
    private const int MENUIMAGEGAP = 4;
    private const int NOIMAGESIZE = 22;
    private const int MENUGAPTEXT = 12;
    private const int MENUSEPHEIGHT = 3;
    /// <summary>
    /// Screen-scaled gap around an image inside a button. It is used by CalcSize, image placement
    /// and SizeGap.
    /// </summary>
    private readonly int imageGap;
    /// <summary>
    /// Screen-scaled gap that SeparatorGap returns; separators are centred on half of it.
    /// </summary>
    private readonly int menuImageGap;
    /// <summary>
    /// Cached image attributes indexed by (int)ImageStyle. Only the Normal, Faded and Grayscale
    /// slots exist, and each is filled on first use in the image Paint.
    /// </summary>
    private readonly ImageAttributes[] imgAttrs = new ImageAttributes[3];
    private readonly ToggleState visualStyle;

    /// <summary>
    /// Full item size in screen pixels. It starts from NOIMAGESIZE and is recomputed by SetImage
    /// through CalcSize.
    /// </summary>
    private int fullWidth;
    private int fullHeight;
    /// <summary>
    /// Width of the left image column in lists: fullWidth plus the unscaled IMAGEGAP. List
    /// backgrounds, text offsets and measured widths start from it.
    /// </summary>
    private int imageColumn;
    private int imageWidth;
    private int imageHeight;
    /// <summary>
    /// Copy of image whose colours between black and (255, 255, 248) are keyed transparent. It is
    /// built on the first Faded draw and released by SetImage and Dispose.
    /// </summary>
    private Bitmap keyedImage;
    private System.Drawing.Image image;
    internal Bitmap checkBitmap;
    private Font font;
    private CommandPaintStyle paintStyle = CommandPaintStyle.XP;
    private Brush brushHot;
    private Brush brushPushed;
    private Brush brushNormal;
    private Color colorBack;
    private Color colorHotBegin;
    private Color colorHotMiddle;
    private Color colorHotEnd;
    private Color colorPushedBegin;
    private Color colorPushedMiddle;
    private Color colorPushedEnd;
    private Color colorBarBegin;
    private Color colorBarMiddle;
    private Color colorBarEnd;
    private Color colorChecked;
    private Pen penBorder;
    private bool systemSynced;
    private static StringFormat formatCenter;
    private static StringFormat formatVertical;
    private static StringFormat formatLeft;
    /// <summary>
    /// Shared paint state that OnDrawItem passes by ref to Paint, so separator pens created there
    /// stay with it.
    /// </summary>
    private static CommandPaint menuPaint;
    private static int sideBarWidth;
    internal static ICommandUI commandUI;

    /// <summary>
    /// Sets a default square item size from NOIMAGESIZE until SetImage supplies real image
    /// dimensions.
    /// </summary>
    public PaintXP () {
      imageGap = ScaleInfoBase.LogicalToScreen(IMAGEGAP);
      menuImageGap = ScaleInfoBase.LogicalToScreen(MENUIMAGEGAP);

      fullWidth = fullHeight = ScaleInfoBase.LogicalToScreen(NOIMAGESIZE);
      imageColumn = fullWidth + IMAGEGAP;

      this.visualStyle = ToggleState.On;
    }

    /// <summary>
    /// Releases the keyed image, the check mark bitmap, the cached image attributes, and the
    /// brushes and pen.
    /// </summary>
    public void Dispose() {
      DisposeBitmap();
      if (checkBitmap != null) {
        checkBitmap.Dispose();
        checkBitmap = null;
      }
      DisposeGradientBrushes();
    }

    private void DisposeBitmap() {
      if (keyedImage != null) {
        keyedImage.Dispose();
        keyedImage = null;
      }
    }

    /// <summary>
    /// Disposes and clears all three cached ImageAttributes slots, then disposes whichever brushes
    /// and border pen exist.
    /// </summary>
    private void DisposeGradientBrushes() {
      for (int i = 0; i < 3; i++) {
        if (imgAttrs[i] != null) {
          imgAttrs[i].Dispose();
          imgAttrs[i] = null;
        }
      }
      if (brushHot != null)
        brushHot.Dispose();
      if (brushPushed != null)
        brushPushed.Dispose();
      if (brushNormal != null)
        brushNormal.Dispose();
      if (penBorder != null)
        penBorder.Dispose();
    }

    #region ICommandPaint members

    Font ICommandPaint.Font {
      get {
        return font;
      }
      set {
        font = value;
      }
    }

    CommandPaintStyle ICommandPaint.Style {
      get {
        return paintStyle;
      }
      set {
        paintStyle = value;
      }
    }

    #endregion

    #region IUIPaint

    /// <summary>
    /// Draws one image button. A hot or checked state gets the gradient background and border. An
    /// Off highlight repaints the normal background one pixel larger on each axis, so the border
    /// line at the right and bottom edges is covered too. The rectangle is restored afterwards
    /// because it is passed by ref. An image index of -1 draws only the background. The source x is
    /// nImage times imageWidth: with 16 pixel images, index 3 starts at x = 48 in the strip.
    /// </summary>
    void IUIPaint.PaintImage(IGraphicsEx gx, int nImage, HiliteFlags hiliteFlags, CommandStates state, ref Rectangle r, ref CommandPaint cmdPaint) {
      bool on = (hiliteFlags & HiliteFlags.On) != 0;
      bool pushed = (hiliteFlags & HiliteFlags.Pushed) != 0;
      bool check = (state & CommandStates.Checked) != 0;
      bool disabled = (state & CommandStates.Disabled) != 0;
      if (on || check) {
        if (!this.systemSynced)
          SyncSystem(false, CommandStyles.None);
        DrawBackground(gx, r.X, r.Y, r.Width, r.Height, on, pushed, false);
      }
      else if ((hiliteFlags & HiliteFlags.Off) != 0) {
        r.Width += 1;
        r.Height += 1;
        cmdPaint.DrawBackground(gx, r);
        r.Width -= 1;
        r.Height -= 1;
      }
      if (nImage == -1)
        return;
      // A negative gap in the paint state means none was given, so this painter's own imageGap is
      // used.
      int offset = cmdPaint.imageGap;
      if (offset < 0)
        offset = imageGap;
      Rectangle rimg = new Rectangle(r.X + offset + 1, r.Y + offset + 1,
        this.imageWidth, this.imageHeight);
      int x = nImage * this.imageWidth;
      ImageStyle back;
      if (disabled)
        back = ImageStyle.Grayscale;
      else
        back = ImageStyle.Normal;
      Paint(gx, ref rimg, x, back);
      // Drop-down commands also get the arrow strip at the right edge.
      if ((state & CommandStates.DropDown) != 0)
        DrawMenuSidebar(gx, r.X, r.Y, r.Width, r.Height, on, disabled);
    }

    /// <summary>
    /// Negative gap selects this painter's default gap, which is already in screen pixels; any
    /// other value is treated as logical and scaled.
    /// </summary>
    Size IUIPaint.CalcSize(int gap) {
      int offset = (gap < 0) ? imageGap : ScaleInfoBase.LogicalToScreen(gap);
      return CalcSize(offset);
    }

    /// <summary>
    /// Adds the gap on both sides plus one pixel for each border. If LogicalToScreen leaves values
    /// unchanged, a 16 × 16 image with gap 2 gives 16 + 4 + 2 = 22, the same as NOIMAGESIZE.
    /// </summary>
    private Size CalcSize(int gap) {
      return new Size(ScaleInfoBase.LogicalToScreen(imageWidth) + 2 * gap + 2, ScaleInfoBase.LogicalToScreen(imageHeight) + 2 * gap + 2);
    }

    /// <summary>
    /// Sets image and calculates sizes.
    /// </summary>
    /// <param name="img">Image</param>
    /// <param name="wImg">Image width</param>
    /// <param name="hImg">Image height</param>
    public void SetImage(System.Drawing.Image img, int wImg, int hImg) {
      // Recomputes fullWidth, fullHeight and imageColumn from the new image size. The keyed copy
      // is dropped so the next Faded draw rebuilds it from the new image.
      this.image = img;
      this.imageWidth = wImg;
      this.imageHeight = hImg;
      Size r = CalcSize(imageGap);
      this.fullWidth = r.Width;
      this.fullHeight = r.Height;
      this.imageColumn = this.fullWidth + IMAGEGAP;
      DisposeBitmap();
    }

    #endregion

    /// <summary>
    /// Draws a SIMGGAP wide strip at the right edge holding the compact glyph from the check
    /// bitmap. When hot, a border line separates the strip from the rest of the item.
    /// </summary>
    private void DrawMenuSidebar(IGraphicsEx gx, int x, int y, int w, int h, bool on, bool disabled) {
      int left = x + w - SIMGGAP;
      Paint(gx, ViewMode.Compact, left, y, SIMGGAP, h, disabled);
      if (on)
        gx.DrawLine(penBorder, left, y, left, y + h);
    }

    /// <summary>
    /// Draws a dark line and, with visual styles on, a light line one pixel lower and to the right,
    /// which gives an etched separator.
    /// </summary>
    private void DrawLine(IGraphicsEx gx, int x1, int y1, int x2, int y2, ref CommandPaint cmdPaint) {
      gx.DrawLine(cmdPaint.penSeparatorDark, x1, y1, x2, y2);
      if (visualStyle == ToggleState.On) {
        x1++;
        x2++;
        y1++;
        y2++;
        gx.DrawLine(cmdPaint.penSeparatorLight, x1, y1, x2, y2);
      }
    }

    public void Paint(ICommandCollection cmds, IGraphicsEx gx, ref Rectangle r,
      CommandPaintFlags flags, ICommand cmd, HiliteFlags hiliteFlags,
      ref CommandPaint cmdPaint, int nCmd, int nExtra) {
      int x = r.X; int y = r.Y;
      int w = r.Width; int h = r.Height;

      bool bList = (flags & CommandPaintFlags.List) != 0;
      bool bCombo = (flags & CommandPaintFlags.Combo) != 0;
      bool bComboEdit = (flags & CommandPaintFlags.ComboEdit) != 0;
      // Background
      if (bList) {
        // The MenuBar gradient normally covers only the image column. MenuFixes widens the item
        // four pixels to the left and fills the whole row (w + 1).
        int wOffset = this.imageColumn;
        if ((flags & CommandPaintFlags.MenuFixes) != 0) {
          x -= 4;
          w += 4;
          wOffset = w + 1;
        }
        bool disposeBrush = false;
        Brush brush;
        if ((flags & CommandPaintFlags.MenuBar) == 0) {
          brush = cmdPaint.brushBack;
        }
        else if (this.visualStyle == ToggleState.Off) {
          brush = SystemBrushes.Control;
        }
        else {
          // Only the gradient brush is created here, so only it is disposed; the shared and system
          // brushes are not.
          disposeBrush = true;
          brush = Fill(false, x, y, wOffset, h, colorBarBegin, colorBarMiddle, colorBarEnd);
        }
        gx.FillRectangle(brush, x, y, wOffset, h);
        if (disposeBrush)
          brush.Dispose();
      }
      if (cmd == null) {  // Separators
        // Separator pens are created once and kept in the caller's CommandPaint, which makes later
        // calls reuse them.
        if (cmdPaint.penSeparatorDark == null) {
          if (visualStyle == ToggleState.Off) {
            cmdPaint.penSeparatorDark = new Pen(SystemColors.ControlDark);
          }
          else {
            cmdPaint.penSeparatorDark = new Pen(ProfessionalColors.SeparatorDark);
            cmdPaint.penSeparatorLight = new Pen(ProfessionalColors.SeparatorLight);
          }
        }
        if (bList) {
          int x1 = x + this.imageColumn;
          // Clears the text area right of the image column. In a Text list a line is then drawn
          // starting at the text offset, so the line does not cross the image column.
          Rectangle rx = new Rectangle(x1, y, w - x1 + 1, h + 1);
          gx.FillRectangle(cmdPaint.brushBack, rx);
          if ((flags & CommandPaintFlags.Text) != 0)
            gx.DrawLine(cmdPaint.penSeparatorDark, x + cmdPaint.xGapText, y, r.Right, y);
        }
        else if ((flags & CommandPaintFlags.Horz) != 0) {
          // Toolbar separators in a horizontal bar are vertical lines centred in the separator
          // gap, inset 3 pixels at the top and 5 at the bottom. Other separators are horizontal
          // lines across fullWidth.
          int x1 = x + SeparatorGap / 2;
          DrawLine(gx, x1, y + 3, x1, y + this.fullHeight - 5, ref cmdPaint);
        }
        else {
          int y1 = y + SeparatorGap / 2;
          DrawLine(gx, x, y1, x + this.fullWidth, y1, ref cmdPaint);
        }
        return;
      }
      // Non-combo items lose two pixels of height, leaving a gap between stacked highlights.
      if (!bCombo)
        h -= 2;
      CommandStyles style = cmd.Style;
      CommandStates state = cmd.State;
      ISubCommandList subCmds = cmd.SubCommands;
      bool check = (state & CommandStates.Checked) != 0 && (flags & CommandPaintFlags.NoCheck) == 0;
      bool disabled = (state & CommandStates.Disabled) != 0 || (flags & CommandPaintFlags.ForceDisabled) != 0;
      bool on = (hiliteFlags & HiliteFlags.On) != 0;
      bool push = (hiliteFlags & HiliteFlags.Pushed) != 0;
      bool selector = (style & CommandStyles.Selector) != 0 && (flags & CommandPaintFlags.NoSelector) == 0;
      // Disabled items never show hot tracking, although they can still show as checked.
      if (disabled)
        on = false;
      if (on || check) {
        // Colours and brushes are synced on first use, detected by brushPushed still being null.
        if (this.brushPushed == null)
          SyncSystem(false, CommandStyles.None);
        // A checked list item either gets a full hot background or has its text area cleared. A
        // square of side min(w, h) at the left then frames the check mark: for w = 150 and h = 22
        // it is a 22 × 22 box.
        if (check && bList) {
          if (on)
            DrawBackground(gx, x, y, w, h, true, false, bCombo);
          else
            gx.FillRectangle(cmdPaint.brushBack, x + this.imageColumn, y, w + 1 - this.imageColumn, h + 1);
          DrawBackground(gx, x, y, Math.Min(w, h), h, on, false, bCombo);
        }
        else {
          cmdPaint.DrawBackground(gx, r);
          DrawBackground(gx, x, y, w, h, on, push, bCombo);
        }
      }
      else if ((hiliteFlags & HiliteFlags.Off) != 0) {
        // Un-highlighting a list item repaints only the part right of the image column, so the
        // column's own background stays.
        Rectangle rback = new Rectangle(x, y, r.Width + 1, r.Height);
        if (bList) {
          rback.X += this.imageColumn;
          rback.Width -= this.imageColumn;
        }
        cmdPaint.DrawBackground(gx, rback);
      }
      // Content
      bool hasText = (flags & CommandPaintFlags.Text) != 0;
      // ShowTextOnly, on the item or on the painter style, skips owner drawing, images and check
      // marks.
      if (((cmdPaint.cmdStyle | style) & CommandStyles.ShowTextOnly) != 0) {
        hasText = true;
      }
      else {
        if ((style & CommandStyles.OwnerDraw) != 0 || (flags & CommandPaintFlags.ForceOwnerDraw) != 0) {
          // The index passed to owner drawing is normally the item position. ChildImage passes the
          // value stored at the selected sub-command. A virtual-list combo edit passes the
          // selected index itself unless NoListSel is set.
          int index = nCmd;
          DrawItemCmdState detail = DrawItemCmdState.Default;
          if (on)
            detail |= DrawItemCmdState.Selected;
          if ((flags & CommandPaintFlags.Toolbar) != 0)
            detail |= DrawItemCmdState.Toolbar;
          if ((style & CommandStyles.ChildImage) != 0) {
            index = subCmds[subCmds.SelectedIndex];
          }
          else if ((style & CommandStyles.VirtualList) != 0 && bComboEdit) {
            if ((flags & CommandPaintFlags.NoListSel) == 0)
              index = subCmds.SelectedIndex;
            detail |= DrawItemCmdState.ComboBoxEdit;
          }
          if (disabled)
            detail |= DrawItemCmdState.Disabled;
          // Owner-drawn content is narrowed by the selector strip so it stays clear of the strip;
          // the width is restored right after.
          if (selector)
            w -= SelectorBox;
          cmds.OnDrawItem(gx.Graphics, cmdPaint.fontText, cmd.ID, index, x, y, w, h, detail, nExtra);
          if (selector)
            w += SelectorBox;
        }
        // Image
        int imageIndex = cmd.ImageIndex;
        if ((flags & CommandPaintFlags.NoImage) != 0)
          imageIndex = -1;
        if (imageIndex != -1) {
          int xImage = imageIndex * this.imageWidth;
          int xGap, yGap;
          // Image offsets: 1 pixel in a combo edit field, 3 in a combo list, and imageGap + 1 on
          // both axes elsewhere.
          if (bCombo) {
            xGap = bComboEdit ? 1 : 3;
            yGap = 0;
          }
          else {
            xGap = imageGap + 1;
            yGap = imageGap + 1;
          }
          Rectangle rimg = new Rectangle(x + xGap, y + yGap, this.imageWidth, this.imageHeight);
          Paint(gx, ref rimg, xImage, disabled ? ImageStyle.Grayscale : ImageStyle.Normal);
        }
        else {
          // An item without an image shows a check mark if it is a checked list item. Unless it is
          // owner-drawn, it always shows its text.
          if (bList && check)
            Paint(gx, ViewMode.Normal, x, y, this.fullWidth, this.fullHeight, disabled);
          if ((style & CommandStyles.OwnerDraw) == 0)
            hasText = true;
        }
        if (selector)
          DrawMenuSidebar(gx, x, y, w, h, on, disabled);
      }
      if (hasText) {
        string s = cmd.Text;
        // Grey text is used only for Disabled without Bold. For example, Disabled | Bold masks to
        // both flags, which is not equal to Disabled alone, so normal text is drawn.
        bool textDisabled = (state & (CommandStates.Disabled | CommandStates.Bold)) == CommandStates.Disabled;
        if (bList) {
          // Shared StringFormats are created lazily and kept for all instances. HotkeyPrefix.Show
          // underlines the mnemonic character.
          if (formatLeft == null) {
            formatLeft = new StringFormat();
            formatLeft.LineAlignment = StringAlignment.Center;
            formatLeft.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
          }
          int wGapText;
          // Text offset: a fixed 20 or 21 pixels in combos, the painter's xGapText on menu bars,
          // and otherwise the image column. IndentText adds an unscaled MENUGAPTEXT of 12.
          if (bCombo)
            wGapText = bComboEdit ? 20 : 21;
          else if ((flags & CommandPaintFlags.MenuBar) != 0)
            wGapText = cmdPaint.xGapText;
          else
            wGapText = this.imageColumn;
          if ((flags & CommandPaintFlags.IndentText) != 0)
            wGapText += MENUGAPTEXT;
          Font f = cmdPaint.fontText;
          // Bold items get a temporary bold copy of the font, which is disposed after drawing; the
          // shared font is left alone.
          if ((state & CommandStates.Bold) != 0)
            f = new Font(f, FontStyle.Bold);
          gx.DrawString(s, f, textDisabled ? cmdPaint.brushTextDisabled : cmdPaint.brushText, x + wGapText, y + r.Height / 2, formatLeft);
          if ((state & CommandStates.Bold) != 0)
            f.Dispose();
        }
        else {
          if (formatCenter == null) {
            formatCenter = new StringFormat();
            formatCenter.LineAlignment = StringAlignment.Center;
            formatCenter.Alignment = StringAlignment.Center;
            formatCenter.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            // formatVertical is created together with formatCenter, so it exists whenever
            // formatCenter does. It is chosen for items that are not in a horizontal bar.
            formatVertical = new StringFormat(formatCenter);
            formatVertical.FormatFlags |= StringFormatFlags.DirectionVertical;
          }
          gx.DrawString(s, cmdPaint.fontText, textDisabled ? cmdPaint.brushTextDisabled : cmdPaint.brushText, r, ((flags & CommandPaintFlags.Horz) != 0) ? formatCenter : formatVertical);
          if (selector)
            DrawMenuSidebar(gx, x, y, w, h, on, disabled);
        }
      }
      DrawSelectorMaybe(cmds, gx, cmd, r, selector);
    }

    /// <summary>
    /// Only for interactive collections, this calls RenderToolBarCommand with the item rectangle,
    /// minus the selector strip when present. It then fills that rectangle transparently and resets
    /// gx.CurrentObject to null.
    /// </summary>
    private void DrawSelectorMaybe(ICommandCollection cmds, IGraphicsEx gx, ICommand cmd, Rectangle r, bool selector) {
      if (!cmds.Interactive)
        return;
      if (selector)
        r.Width -= SelectorBox;
      gx.RenderToolBarCommand(cmd.ID, (IUIObject) null, r);
      gx.FillRectangle(Brushes.Transparent, r);
      gx.CurrentObject = null;
    }

    public void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags,
      ICommand cmd, int nCmd) {
      // Uses the painter's own font, or the menu font of the shared commandUI when none was set.
      e.font = this.font == null ? commandUI.MenuFont : this.font;
      if (cmd == null) {
        // Separators
        e.ItemHeight = e.ItemWidth = ScaleInfoBase.LogicalToScreen(MENUSEPHEIGHT);
        return;
      }
      if ((flags & CommandPaintFlags.Text) == 0) {
        Size r;
        // Without text, owner-drawn items are sized by the collection and others by fullWidth ×
        // fullHeight. The width is then reduced by sideBarWidth plus 4.
        if ((cmd.Style & CommandStyles.OwnerDraw) != 0) {
          cmds.OnMeasureItem(e);
          r = new Size(e.ItemWidth, e.ItemHeight);
        }
        else
          r = new Size(this.fullWidth, this.fullHeight);
        e.ItemWidth = r.Width - sideBarWidth - 4;
        e.ItemHeight = r.Height;
      }
      else {
        // Content
        e.ItemHeight = this.fullHeight + 1;
        if ((flags & CommandPaintFlags.MenuBar) == 0)
          e.ItemWidth = this.imageColumn;
        else {
          e.ItemWidth = ListGapText;
          e.ItemWidth += ScaleInfoBase.LogicalToScreen(MENUGAPTEXT);
        }
        SizeF textSize = e.Graphics.MeasureString(cmd.Text, e.Font);
        e.ItemWidth += (int) textSize.Width;
      }
    }

    public void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags,
      ICommand cmd, int nCmd) {
      Rectangle r = e.Bounds;
      // Background
      HiliteFlags hiliteFlags;
      // Maps the draw state to a highlight: selected is On, anything else is Off.
      if ((e.State & DrawItemCmdState.Selected) != 0)
        hiliteFlags = HiliteFlags.On;
      else
        hiliteFlags = HiliteFlags.Off;
      if ((flags & CommandPaintFlags.Combo) == 0)
        r.Width -= 1;
      // The shared menu paint state is synced on first use, detected by its back brush being null.
      if (menuPaint.brushBack == null)
        SyncSystem(true, CommandStyles.None);
      // Wraps the event's Graphics for the shared Paint routine and disposes the wrapper when
      // drawing is done.
      using (GraphicsEx gx = new GraphicsEx(e.Graphics, false)) {
        Paint(cmds, gx, ref r, flags, cmd, hiliteFlags, ref menuPaint, nCmd, 0);
      }
    }

    /// <summary>
    /// Gap between text item in list and menu and the next item in the same group.
    /// </summary>
    public int ListGapText {
      // Example: imageColumn 24 and imageWidth 16 give 24 + 8 = 32.
      get {
        return this.imageColumn + this.imageWidth / 2;
      }
    }

    public Size SizeFull {
      get {
        return new Size(this.fullWidth, this.fullHeight);
      }
    }

    public Size SizeGap {
      get {
        return new Size(this.imageGap, this.imageGap);
      }
    }

    public int SeparatorGap {
      get {
        return menuImageGap;
      }
    }

    public int SelectorBox {
      get {
        return SIMGGAP;
      }
    }

    /// <summary>
    /// Draws one 7 × 6 cell of the check bitmap, centred in the given box. The cell's source x is 7
    /// times the integer value of mode.
    /// </summary>
    private void Paint(IGraphicsEx gx, ViewMode mode, int x, int y, int w, int h, bool disabled) {
      if (checkBitmap == null) {
        checkBitmap = new Bitmap(typeof(Chart), "Res.Check.png");
      }
      if (!disabled) {
        gx.DrawImage(checkBitmap, x + (w - 7) / 2, y + (h - 6) / 2, new Rectangle(7 * (int) mode, 0, 7, 6));
      }
      else {
        // For disabled items, the translation row of the colour matrix adds GrayText's red, green
        // and blue (each scaled to 0–1) to every pixel. This lifts dark strokes toward that
        // colour.
        ImageAttributes attrs = new ImageAttributes();
        ColorMatrix matrix = new ColorMatrix();
        Color color = SystemColors.GrayText;
        matrix.Matrix40 = color.R / 255f;
        matrix.Matrix41 = color.G / 255f;
        matrix.Matrix42 = color.B / 255f;
        attrs.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        gx.DrawImage(checkBitmap, new Rectangle(x + (w - 7) / 2, y + (h - 6) / 2, 7, 6), 7 * (int) mode, 0, 7, 6, GraphicsUnit.Pixel, attrs);
        attrs.Dispose();
      }
    }

    /// <summary>
    /// Builds a two-colour linear gradient from c1 to c3. When c2 is not empty it becomes a
    /// three-stop blend with c2 at the midpoint. The caller owns and disposes the brush.
    /// </summary>
    private static Brush Fill(bool vertical, int x, int y, int w, int h, Color c1, Color c2, Color c3) {
      Rectangle r = new Rectangle(x, y, w, h);
      LinearGradientBrush brush = new LinearGradientBrush(r, c1, c3, vertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal);
      if (!c2.IsEmpty) {
        ColorBlend cb = new ColorBlend(3);
        cb.Colors = new Color[] { c1, c2, c3 };
        cb.Positions = new float[] { 0f, 0.5f, 1f };
        brush.InterpolationColors = cb;
      }
      return brush;
    }

    /// <summary>
    /// Chooses the pushed, hot or checked colours, with pushed taking priority over hot. A colour
    /// set whose end colour is empty is filled solid with its first colour; otherwise a vertical
    /// gradient is used. The border is skipped for combos via noBorder.
    /// </summary>
    private void DrawBackground(IGraphicsEx gx, int x, int y, int w, int h, bool on, bool pushed, bool noBorder) {
      Brush brush;
      bool disposeBrush = false;
      if (visualStyle == ToggleState.Off) {
        if (!on)
          brush = brushNormal;
        else if (!pushed)
          brush = brushHot;
        else
          brush = brushPushed;
      }
      else {
        Color c1, c2, c3;
        if (pushed) {
          c1 = colorPushedBegin;
          c2 = colorPushedMiddle;
          c3 = colorPushedEnd;
        }
        else if (on) {
          c1 = colorHotBegin;
          c2 = colorHotMiddle;
          c3 = colorHotEnd;
        }
        else {
          c1 = colorChecked;
          c2 = Color.Empty;
          c3 = Color.Empty;
        }
        disposeBrush = true;
        if (!c3.IsEmpty)
          brush = Fill(true, x, y, w, h, c1, c2, c3);
        else
          brush = new SolidBrush(c1);
      }
      gx.FillRectangle(brush, x, y, w, h);
      if (!noBorder)
        gx.DrawRectangle(penBorder, x, y, w, h);
      if (disposeBrush)
        brush.Dispose();
    }

    /// <summary>
    /// Copies the full width of the image strip at imageHeight into a new bitmap, applying attrs
    /// while copying. The caller owns the result.
    /// </summary>
    private Bitmap Bitmapify(Image source, ImageAttributes attrs) {
      int _imgLength = image.Size.Width;
      Rectangle rc = new Rectangle(0, 0, _imgLength, imageHeight);
      var _img = new Bitmap(_imgLength, imageHeight);
      using (var gx = Graphics.FromImage(_img)) {
        gx.DrawImage(source, rc, 0, 0, _imgLength, imageHeight, GraphicsUnit.Pixel, attrs);
      }
      return _img;
    }

    /// <summary>
    /// Sets a single-entry remap table on attrs that replaces oldColor with newColor.
    /// </summary>
    private static void Oldify(ImageAttributes attrs, Color oldColor, Color newColor) {
      var olds = new ColorMap[1];
      olds[0] = new ColorMap();
      olds[0].OldColor = oldColor;
      olds[0].NewColor = newColor;
      attrs.SetRemapTable(olds);
    }

    private void Paint(IGraphicsEx gx, ref Rectangle r, int xImage, ImageStyle style) {
      // Faded is drawn only when the XP flag is in paintStyle; otherwise it falls back to Normal.
      if (style == ImageStyle.Faded && (paintStyle & CommandPaintStyle.XP) == 0)
        style = ImageStyle.Normal;
      ImageAttributes attrs = imgAttrs[(int) style];
      if (attrs == null) {
        ColorMatrix matrix = null;
        attrs = new ImageAttributes();
        switch (style) {
          case ImageStyle.Faded:
            // Faded keeps the colours and scales alpha to 0.75. Grayscale maps each channel to 0.3
            // R + 0.59 G + 0.11 B and halves alpha.
            matrix = new ColorMatrix();
            matrix.Matrix00 = 1f;
            matrix.Matrix11 = 1f;
            matrix.Matrix22 = 1f;
            matrix.Matrix33 = 0.75f;
            matrix.Matrix44 = 1f;
            break;
          case ImageStyle.Grayscale:
            matrix = new ColorMatrix(new float[][] {
              new float[] {0.3f, 0.3f, 0.3f, 0, 0},
              new float[] {0.59f, 0.59f, 0.59f, 0, 0},
              new float[] {0.11f, 0.11f, 0.11f, 0, 0},
              new float[] {0, 0, 0, 1, 0, 0},
              new float[] {0, 0, 0, 0, 1, 0},
              new float[] {0, 0, 0, 0, 0, 1}
            });
            matrix.Matrix33 = 0.5f;
            break;
        }
        if (matrix != null) {
          attrs.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
          // Styles with a matrix also make sure a plain Normal attribute exists, because the Faded
          // overlay below draws with it.
          if (imgAttrs[(int) ImageStyle.Normal] == null)
            imgAttrs[(int) ImageStyle.Normal] = new ImageAttributes();
        }
        imgAttrs[(int) style] = attrs;
      }
      Rectangle rc = r;
      // The destination size is scaled to the screen while the source cell stays imageWidth ×
      // imageHeight pixels at xImage.
      rc.Width = ScaleInfoBase.LogicalToScreen(r.Width);
      rc.Height = ScaleInfoBase.LogicalToScreen(r.Height);
      gx.DrawImage(image, rc, xImage, 0, imageWidth, imageHeight, GraphicsUnit.Pixel, attrs);
      // Faded images get a second, unfaded pass with the colour-keyed copy, so only pixels outside
      // the keyed range are drawn at full strength.
      if (style == ImageStyle.Faded) {
        if (keyedImage == null) {
          using (var _attrs = new ImageAttributes()) {
            _attrs.SetColorKey(Color.Black, Color.FromArgb(255, 255, 248));
            keyedImage = Bitmapify(image, _attrs);
          }
        }
        gx.DrawImage(keyedImage, rc, xImage, 0, imageWidth, imageHeight, GraphicsUnit.Pixel, imgAttrs[(int) ImageStyle.Normal]);
      }
    }

    /// <summary>
    /// Blends a colour toward white by alpha. For a channel value of 0 with alpha 128, the result
    /// is 0 + 127 = 127; for 255, it is 128 + 127 = 255.
    /// </summary>
    private static Color Scale(Color color, int alpha) {
      return Color.FromArgb((color.R * alpha) / 255 + (255 - alpha), (color.G * alpha) / 255 + (255 - alpha),
          (color.B * alpha) / 255 + (255 - alpha));
    }

    /// <summary>
    /// Returns a new brush in the Scale colour; the caller must dispose it.
    /// </summary>
    private static SolidBrush Shade(Color color, int alpha) {
      return new SolidBrush(Scale(color, alpha));
    }

    /// <summary>
    /// Rebuilds the colour from its red, green and blue, which drops the alpha channel so the
    /// result is fully opaque.
    /// </summary>
    private static Color Blacken(Color color) {
      byte R = color.R, G = color.G, B = color.B;
      return Color.FromArgb(R, G, B);
    }

    /// <summary>
    /// The integer values double as indexes into imgAttrs.
    /// </summary>
    private enum ImageStyle : int {
        Normal = 0,
        Faded = 1,
        Grayscale = 2,
        Disabled = 3,
    }
  }
}
