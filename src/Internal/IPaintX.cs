/*
 * Declares paint hooks for background, before, after and recalculation stages, each returning
 * bool. IPaintXMethod numbers them 0 to 3 in declaration order. Only PaintRecalc takes no logX and
 * logY.
 */
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	public interface IPaintX
	{
    bool PaintBackground(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY);
    bool PaintBefore(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY);
    bool PaintAfter(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY);
    bool PaintRecalc(IGraphicsEx gx, Rectangle r, bool printing);
  }

  public enum IPaintXMethod
  {
    PaintBackground =0,
    PaintBefore =1,
    PaintAfter =2,
    PaintRecalc =3,
  }
}
