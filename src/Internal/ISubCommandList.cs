/*
 * Declares an enumerable, editable list of command IDs with a settable selected index and a
 * VirtualCount kept separate from Count.
 */
using System.Collections;

namespace DravoTec.NetIEClient.Internal
{
  public interface ISubCommandList : IEnumerable
  {
    int IndexOf(int commandId);
    void Insert(int index, int commandId);
    void Add(int commandId);
    void RemoveAt(int index);

    int Count
    {
      get;
    }
    int this[int n]
    {
      get;
      set;
    }
    int SelectedIndex
    {
      get;
      set;
    }
    int VirtualCount
    {
      get;
    }
  }
}
