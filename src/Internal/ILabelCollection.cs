/*
 * Declares an indexed, settable string collection with counts, an emptiness test, clearing, and a
 * text-extent measurement that reports through its fresh out flag.
 */
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
  public interface ILabelCollection
  {
    string	this[int index]
    {
      get;
      set;
    }
    Size	GetTextExtent(IGraphicsEx gx, Font font, bool setFont, out bool fresh);
    int		Count
    {
      get;
    }
    int		CountNotEmpty
    {
      get;
    }
    bool	IsEmpty
    {
      get;
    }
    void	Clear();
  }
}
