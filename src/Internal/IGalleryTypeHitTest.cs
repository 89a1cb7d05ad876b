/*
 * Declares a gallery hit test that maps mouse coordinates to a UI object returned through an out
 * parameter.
 */
namespace DravoTec.NetIEClient.Internal
{
  public interface IGalleryTypeHitTest
  {
    bool HitTest(int nGallery, PaintMarkBase pms, int xMouse, int yMouse, out IUIObject objHit);
  }	
}
