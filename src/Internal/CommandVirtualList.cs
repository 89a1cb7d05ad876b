using System.Collections;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Enumerates the indexes 0 to count-1 of a virtual command list, starting before the first
	/// so the first MoveNext lands on 0.
	/// </summary>
	internal sealed class CommandVirtualList : IEnumerator
	{
		private int index;
		private int count;

		public CommandVirtualList(int count)
		{
			this.count = count;
			index = -1;
		}

		object IEnumerator.Current
		{
			get
			{
				return index;
			}
		}

		public bool MoveNext()
		{
			index++;
			return index < count;
		}

		public void Reset()
		{
			index = -1;
		}
	}
}
