/*
 * Holds the ordered child command ids of one parent command, or a virtual count that replaces
 * them. With virtualCount at -1, items come from the ArrayList; otherwise the indexer returns
 * positions and the count comes from a GetCount event. Mutating members mark the parent with
 * SubDrty through DeleteCommand. For a Selector parent, UpdateCommand also marks the children.
 */
using System;
using System.Collections;

using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient 
{
	public sealed class SubCommandCollection : ISubCommandList, IPersistable, ICollection 
	{
		private ArrayList commands;

		private int selectedIndex;

		/// <summary>
		/// -1 selects list mode; any other value selects virtual mode.
		/// </summary>
		private int virtualCount = -1;

		CommandCollection commands_;
		int parentId;

		public SubCommandCollection() 
		{
			commands = new ArrayList();
			selectedIndex = -1;
		}

		internal SubCommandCollection(int parentId, CommandCollection commands) : this() 
		{
			this.commands_ = commands;
			this.parentId = parentId;
		}

		void IPersistable.Serialize(bool storing, IPersistBase serializer) 
		{
			serializer.Serialize("VirtualCount", ref virtualCount, -1);

			if (storing) 
			{
				// ToArray with typeof(int) needs every element to be a boxed int.
				int []itemLists = (int[])commands.ToArray(typeof(int));
				serializer.Serialize("Items", itemLists, null, ObjFlags.NoSavingDefaultTag);
			} 
			else 
			{
				int []itemLists = (int[])serializer.Serialize("Items", null, null, ObjFlags.NoSavingDefaultTag);
				// Loaded ids are appended after any ids already in the list.
				commands.AddRange(itemLists);
			}
		}

		/// <summary>
		/// Raises a GetCount event carrying the parent id and the cached count. The handler's nID2
		/// is cached and returned, so commands_ must be set.
		/// </summary>
		private int VirtualCount 
		{
			get 
			{
				CommandsEventArgs cea = new CommandsEventArgs(parentId, virtualCount);
				cea.nNotify = CommandEventNotify.GetCount;
				commands_.RaiseCommandEvent(cea);
				return (virtualCount = cea.nID2);
			}
		}

		/// <summary>
		/// Overwrites an existing slot, otherwise inserts. The insert only succeeds when index
		/// equals Count, which sequential loading keeps.
		/// </summary>
		internal void SetItem(int index, int value) 
		{
			if (index < commands.Count)
				commands[index] = value;
			else 
			{
				commands.Insert(index, value);
			}
		}

		internal void ResetVirtual(int value) 
		{
			virtualCount = value;
			commands.Clear();
			selectedIndex = 0;
		}


		internal int CommandId 
		{
			get { return parentId; }
			set { parentId = value; }
		}

		internal CommandCollection Commands 
		{
			set { commands_ = value; }
			get { return commands_; }
		}

		int ISubCommandList.VirtualCount 
		{
			get { return virtualCount; }
		}

		/// <summary>
		/// Marks the parent command with SubDrty; without an owner it does nothing.
		/// </summary>
		private void DeleteCommand() 
		{
			if (commands_ == null) return;
			Command parent = commands_[parentId];
			parent.UpdateState(CommandStates.SubDrty);
		}

		/// <summary>
		/// When the parent is a Selector, every child gets the parent's index and Dirty, and the
		/// new child gains the SelectorChild and Group styles.
		/// </summary>
		private void UpdateCommand(int commandId) 
		{
			if (commandId == -1 || commands_ == null) return;

			Command command = commands_[parentId];
			if ((command.Style & CommandStyles.Selector) != 0) 
			{
				int parentIndex = ((ICommandCollection)commands_).GetCommandIndexFromID(parentId);
				this.SetParentIndex(parentIndex);
				commands_[commandId].Style |= CommandStyles.SelectorChild | CommandStyles.Group;
			}
		}

		internal void SetParentIndex(int index) 
		{
			foreach (int commandId in commands) 
			{
				ICommand command = commands_[commandId];
				command.ParentIndex = index;
				command.State |= CommandStates.Dirty;
			}
		}

		private void CheckCommand(int commandId) 
		{
			if (commands_ == null) 
				throw new InvalidOperationException("The command must be added to the Commands collection");

			// -1 passes without a lookup; any other id must resolve in the owner.
			if (commandId != -1 && commands_[commandId] == null) 
				throw new ArgumentOutOfRangeException("commandId");
		}

		public int this[int n] 
		{
			get 
			{
				// In virtual mode a position is its own value: with virtualCount 3, this[1] is 1
				// and this[5] is -1. In list mode a position past the end also gives -1.
				if (virtualCount != -1) 
				{
					if (n < virtualCount)
						return n;
					else
						return -1;
				}
				else if (commands.Count > n)
					return (int)commands[n];
				else
					return -1;
			}
			set 
			{
				// Unlike Add, the setter skips CheckCommand.
				DeleteCommand();
				SetItem(n, value);
				UpdateCommand(value);
			}
		}

		public int SelectedIndex 
		{
			// Clamped to the range 0 to Count - 1. With Count 4, 9 becomes 3 and -2 becomes 0;
			// with Count 0 the result is 0.
			set { selectedIndex = Math.Max(Math.Min(value, this.Count - 1), 0); }
			get { return selectedIndex; }
		}

		void ICollection.CopyTo(Array array, int index) 
		{
			commands.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized 
		{
			get { return commands.IsSynchronized; }
		}

		object ICollection.SyncRoot 
		{
			get { return commands.SyncRoot; }
		}

		IEnumerator IEnumerable.GetEnumerator() 
		{
			// Virtual mode enumerates a CommandVirtualList sized by a freshly raised count.
			if (virtualCount == -1)
				return commands.GetEnumerator();
			return (new CommandVirtualList(VirtualCount));
		}

		public int Count 
		{
			get 
			{
				if (virtualCount == -1)
					return commands.Count;
				return VirtualCount;
			}
		}

		/// <summary>
		/// Ids are not checked. Each one goes through UpdateCommand, and the parent is marked once
		/// at the end.
		/// </summary>
		public void AddRange(int[] commands) 
		{
			this.commands.AddRange(commands);
			foreach (int command in commands) 
			{
				UpdateCommand(command);
			}
			DeleteCommand();
		}

		public void Add(int commandId) 
		{
			CheckCommand(commandId);

			commands.Add(commandId);
			UpdateCommand(commandId);
			DeleteCommand();
		}

		public void Add(CommandId commandId) 
		{
			Add((int)commandId);
		}

		public void Insert(int index, int commandId) 
		{
			CheckCommand(commandId);

			commands.Insert(index, commandId);
			UpdateCommand(commandId);
			DeleteCommand();
		}

		public void Insert(int index, CommandId commandId) 
		{
			Insert(index, (int)commandId);
		}

		public void CopyTo(int[] items, int index) 
		{
			commands.CopyTo(items, index);
		}

		public void Clear() 
		{
			DeleteCommand();
			commands.Clear();
		}

		public void RemoveAt(int index) 
		{
			DeleteCommand();
			commands.RemoveAt(index);
		}

		/// <summary>
		/// Linear scan of the stored ids that returns the first match; virtual mode is not
		/// considered.
		/// </summary>
		public int IndexOf(int commandId) 
		{
			int iCount, iIndex;
			int iResult = -1;

			for (iIndex = 0, iCount = commands.Count; iIndex < iCount; iIndex++) 
			{
				if (commandId == (int)commands[iIndex]) 
				{
					iResult = iIndex;
					break;
				}
			}
			return iResult;
		}

		public bool Contains(int commandId) 
		{
			return IndexOf(commandId) >= 0;
		}
	}
}
