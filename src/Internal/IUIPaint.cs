/*
 * Declares a disposable image painter: SetImage supplies an image and item size, PaintImage draws
 * one image by index, and CalcSize measures using a gap.
 */
using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
  public interface IUIPaint: IDisposable
  {
    void  SetImage(Image image, int width, int height);
    void  PaintImage(IGraphicsEx gx, int imageIndex, HiliteFlags hiliteFlags, CommandStates commandState, ref Rectangle r, ref CommandPaint cmdPaint);
    Size	CalcSize(int imageGap);
  }
}
