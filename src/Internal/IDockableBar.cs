/*
 * Declares a bar that docks inside an IFrame, with its control, dock area, size, border, z-order,
 * visibility, layout and paint hooks. Mouse callbacks are split into IDockableBarMouse.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;

namespace DravoTec.NetIEClient.Internal
{
  public interface IDockableBar : IHitTest
  {
    object Control
    {
      get;
    }
    DockArea Dock
    {
      get;
      set;
    }
    bool Visible
    {
      get;
      set;
    }
    int Width
    {
      get;
      set;
    }
    int Height
    {
      get;
      set;
    }
    DockBorder Border
    {
      get;
      set;
    }
    int ExternalGap
    {
      get;
    }
    int ZOrder
    {
      get;
      set;
    }
    IFrame Frame
    {
      get;
    }
    int BarEvent(BarEvent eventId, Object eventParam);
    void RecalcLayout(BarLayoutEventArgs layoutArgs);
    bool PaintTest(PaintBar paintBar);
    /// <summary>
    /// Paint takes PaintInfo by ref so the bar can return information to the caller; PaintTest
    /// takes the same PaintBar without it.
    /// </summary>
    bool Paint(PaintBar paintBar, ref PaintInfo paintInfo);
    void AddToFrame(IFrame frame);
  }

  /// <summary>
  /// Separate from IDockableBar, so a bar need not handle the mouse. The down, up and move handlers
  /// return bool, and the other four return nothing.
  /// </summary>
  public interface IDockableBarMouse
  {
    bool OnMouseDown(MouseEventArgs mouseArgs);
    bool OnMouseUp(MouseEventArgs mouseArgs);
    bool OnMouseMove(MouseEventArgs mouseArgs);
    void OnMouseEnter();
    void OnMouseLeave();
    void OnMouseHover();
    void OnCancel();
  }
}
