/*
 * Paints the text of data grid cells, styling each cell according to its highlight state. A
 * CellPaintContext is built once from the grid, a paint mark and a graphics surface. It captures
 * the grid font, pixel insets and, when highlighting is on, a highlight paint state. SetTextStyle
 * must run before PaintCellText draws any non-null text, because both text drawers start as null.
 * Each PaintCellText call lets highlight or grid styling change the shared font and colour through
 * ref, draws the text, then restores the defaults. Release disposes the highlight state and the
 * text drawers.
 */
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
  /// <summary>
  /// Represents a grid of data containing encapsulated data.
  /// </summary>
  public sealed partial class DataGrid : DockableBar, 
    IRequiresAmbient, IPersistable, IUIObject, IScrollBarContainer,
    IDockableBarMouse, IHitTest, IHighlightSource, IHighlightListener
  {
    /// <summary>
    /// Carries paint state across many cells; font and textColor act as per-cell scratch values
    /// that styling overwrites and PaintCellText resets.
    /// </summary>
    private struct CellPaintContext {
      private SeriesPaintMark mark;
      private IGraphicsEx graphics;
      private Font font;
      private Font defaultFont;
      private Color textColor;
      private DataGrid grid;
      private bool monochrome;
      private int insetY;
      private int insetX;
      private HighlightPaintState highlightState;
      private SeriesPointInfo pointInfo;
      private DrawText normalText;
      private DrawText styledText;
      private HighlightType highlightType;

      public CellPaintContext(DataGrid grid, SeriesPaintMark mark, IGraphicsEx graphics) {
        this.mark = mark;
        this.graphics = graphics;
        font = grid.Font;
        defaultFont = font;
        textColor = Color.Empty;
        this.grid = grid;
        monochrome = mark.IsStyle(ChartStyles.Monochrome);
        // Logical insets of 2 vertically and 1 horizontally are converted to physical pixels at
        // the mark's scale.
        insetY = mark.m_scaleInfo.LogicalToPhysical(2);
        insetX = mark.m_scaleInfo.LogicalToPhysical(1);
        HighlightModes mode = HighlightModes.None;
        if (grid.highlight != null) { 
          if (grid.highlight.HighlightManager != null) { 
            mode = grid.highlight.HighlightManager.Mode; 
          }
        }
        highlightState = null;
        // The highlight paint state exists only when the manager's mode has the On flag; otherwise
        // it stays null and every cell reports Normal.
        if ((mode & HighlightModes.On) != 0) {
          highlightState = new HighlightPaintState(grid.highlight.HighlightManager);
          highlightState.TextFont = font;
          grid.highlight.ApplyPaintState(highlightState);
        }
        // One point info object is reused for every highlight lookup, with only Series and Point
        // changed per cell.
        pointInfo = new SeriesPointInfo();
        pointInfo.ForcePoint = true;
        DrawText noText = null;
        styledText = null;
        normalText = noText;
        highlightType = HighlightType.SeriesPoint;
      }

      internal HighlightState PaintCellText(bool showMarker, int series, int point, int column, int row, ref Rectangle bounds, string text, ref CellLayout layout, bool useStyledText, bool selected) {
        bool styled = false, dimmed = false;
        HighlightState state = HighlightState.Normal;

        if (highlightState != null) {
          pointInfo.Series = series;
          pointInfo.Point = point;
          state = highlightState.Manager.GetState(highlightType, pointInfo);
          // Highlighted cells take the highlight style and skip the grid's own PaintCell styling
          // below.
          if (state == HighlightState.Highlighted) {
            styled = true;
            DataGrid.PaintCellStyle(graphics, bounds, ref this.font, ref this.textColor, highlightState);
          } else if (state == HighlightState.Dimmed && highlightState.ShouldDimText) {
            styled = true;
            dimmed = true;
          }
        }

        // The result is ORed into styled, so any font or colour change made by the grid is undone
        // at the end.
        if (state != HighlightState.Highlighted)
          styled |= grid.PaintCell(graphics, column, row, bounds, ref this.font, ref this.textColor);

        if (text != null) {
          // The rectangle is shrunk only for drawing text and is restored afterwards, so the
          // caller and the marker get the original cell bounds.
          Rectangle saved = bounds;
          bounds.Inflate(-insetX, -insetY);

          if (showMarker) {
            // With a Padding of 10, X moves right by 9 and Width shrinks by 10, so the text starts
            // past the marker area.
            bounds.X += layout.Padding - 1;
            bounds.Width -= layout.Padding;
          }

          if (useStyledText) {
            if (dimmed)
              textColor = mark.DimmedColor(styledText.Color);
            styledText.DrawString(graphics, font, text, ref bounds, textColor);
          } else {
            if (dimmed)
              textColor = mark.DimmedColor(normalText.Color);
            normalText.DrawString(graphics, font, text, ref bounds, textColor);
          }

          bounds = saved;

          if (showMarker) {
            // The marker is painted only when the layout reserved padding for it, but the current
            // object is cleared either way.
            if (layout.Padding != 0)
              grid.PaintMarker(mark, bounds, insetX, selected);
            mark.m_gx.CurrentObject = null;
          }
        }

        if (styled) {
          textColor = Color.Empty;
          font = defaultFont;
        }

        return state;
      }

      internal bool IsMonochrome {
        get { return monochrome; }
      }

      /// <summary>
      /// Sets the highlight type tested for the next cells and their text styles: the normal
      /// text, and the styled (alternate) text, which is the normal one when no alternate colour
      /// is given or the chart is monochrome.
      /// </summary>
      internal void SetTextStyle(HighlightType type, Color text, Color alternate, StringAlignment alignment) {
        ReleaseTextResources();
        highlightType = type;
        // A monochrome chart draws black text, and its styled text is the same drawer as the
        // normal text.
        if (monochrome)
          text = Color.Black;
        normalText = new DrawText(text, alignment, StringAlignment.Center);
        styledText = (alternate.IsEmpty || monochrome) ? normalText : new DrawText(alternate, alignment, StringAlignment.Center);
      }

      private void ReleaseTextResources () {
        if (normalText!=null) { normalText.Dispose(); normalText = null; }
        if (styledText!=null) { if (styledText!=normalText) styledText.Dispose(); styledText = null; } 
      }
      public void Release() {
        if (highlightState!=null) highlightState.Dispose();
        ReleaseTextResources();
      }
    }
  }
}
