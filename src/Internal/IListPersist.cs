namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// A collection whose items are persisted under a set of named int indexes instead of their
	/// position.
	/// </summary>
	public interface IListPersist
	{
		/// <summary>Returns the number of indexes and their names.</summary>
		int		GetIndexes(out string[] names);
		object	ItemFromIndex(int[] indexes);
		void	SetItem(int[] indexes, object item);
		void	EnumeratedItemToIndex(object item, out int[] indexes, out object subItem);
		void	Clear();
	}
}
