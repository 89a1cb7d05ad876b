/*
 * Walks a CommandCollection by position: the index starts at -1, MoveNext advances it and compares
 * it with Count, and Current fetches the command through GetCommandAt.
 */
using System.Collections;

namespace DravoTec.NetIEClient 
{
	internal sealed class CommandCollectionEnumerator : IEnumerator 
    {
		private int index;
		private CommandCollection col;

		public CommandCollectionEnumerator(CommandCollection collec) 
        {
			col = collec;    
			index = -1;
		}

		object IEnumerator.Current 
        {
			get 
            {
				return col.GetCommandAt(index);
			}
		}

		public bool MoveNext() 
        {
			index++;
			return index < col.Count;
		}

		public void Reset() 
        {
			index = -1;
		}
	}
}
