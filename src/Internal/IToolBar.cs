/*
 * Declares a toolbar initialized from an int array, bound to a settable command collection, with a
 * dirty flag and item access.
 */
using System.Collections;

namespace DravoTec.NetIEClient.Internal
{
  public interface IToolBar
  {
    void Init(int[] nItems);
    ICommandCollection Commands
    {
      get;
      set;
    }
    bool Dirty
    {
      get;
      set;
    }
    bool HasItems
    {
      get;
    }
    ICollection Items
    {
      get;
    }
  }
}
