/*
 * Declares the frame that holds dockable bars around a client area. It covers border and
 * background adornments, inside and outside rectangles, gaps, layout recalculation, bar events,
 * adding and removing bars, and painting to a graphics, bitmap or metafile. BeginPaint returns two
 * LayoutFlag values through out parameters named layoutPaint and layoutReset, which DoPaint and
 * EndPaint take back under the same names. IFrameClient lays out and paints the client side and
 * extends IFrameAmbient.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms.Design.Behavior;

namespace DravoTec.NetIEClient.Internal
{
  public interface IFrame : IDisposable
  {
    IAdornment Border
    {
      get;
      set;
    }
    IAdornment Background
    {
      get;
      set;
    }
    bool FullBorder
    {
      get;
    }
    IFrameAmbient Ambient
    {
      get;
    }
    Point Origin
    {
      get;
    }
    System.Collections.IEnumerable Bars
    {
      get;
    }
    int IgnoreLayout
    {
      get;
      set;
    }
    bool     HasSize { get; set;}
    Rectangle InsideRectangle
    {
      get;
    }
    Rectangle OutsideRectangle
    {
      get;
      set;
    }
    RECT Gaps
    {
      get;
    }

    void RecalcLayout(IGraphicsEx gx, LayoutFlag flags);
    PaintBar Paint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase);
    IAdornment GetAdornmentInfo(ref AdornmentInfo info);
    void SendBarEvent(BarEvent barEvent, Object objParam);
    void Add(IDockableBar bar, bool designMode);
    void PostAdd(IDockableBar bar);
    void RemoveBar(IDockableBar barImpl);
    void DeleteAll(bool disposing, object controlMain);
    Bitmap PaintToBitmap(Size size, PaintBar paintBar);
    void PaintToGraphics(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar);
    void PaintToMetafile(Metafile mf, Size size);
    /// <summary>
    /// Both out values come back from here: layoutPaint goes to DoPaint and layoutReset goes to
    /// EndPaint.
    /// </summary>
    void BeginPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset);
    void DoPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint);
    void EndPaint(IGraphicsEx gx, LayoutFlag layoutReset);

    void AddObjectToShow(Object objToShow);
    PaintBar PaintInClient(IGraphicsEx gx, ref System.Drawing.Rectangle r, PaintBar paint);
  }

  public interface IFrameClient : IFrameAmbient
  {
    void LayoutClient(BarLayoutEventArgs args, LayoutClientState layoutState);
    void GetAdornmentInfo(ref AdornmentInfo info);
    void PaintClient(PaintBar paint, IGraphicsEx gx, ref Rectangle r);
  }

  /// <summary>
  /// Values run 0 to 3 and are passed to IFrameClient.LayoutClient.
  /// </summary>
  public enum LayoutClientState
  {
    PreLayout = 0,
    Layout = 1,
    PreLayoutPaint = 2,
    LayoutPaint = 3,
  }

  /// <summary>
  /// Every member is a single bit: five use the low values 1 to 16 and three sit at 4096, 8192 and
  /// 16384. So FullLayout | Print is 4097.
  /// </summary>
  [Flags]
  public enum LayoutFlag
  {
    None = 0,
    FullLayout = 1,
    NoVisible = 2,
    ClientImage = 4,
    BuiltinBorder = 8,
    IgnoreBars = 16,
    Print = 4096,
    PrintLike = 8192,
    Interactive = 16384,
  }
}
