/*
 * Presents a BindingManagerBase as a forward-moving row cursor for IDataProvider. It adds a
 * before-first state that the manager itself lacks, and reports that state as position -1. The
 * constructor finds the data source's IBindingList, if it has one, and subscribes to its
 * ListChanged event. Every ListChanged notification is then raised again as DataChanged to whoever
 * subscribed through the interface.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.DataProviders
{
	internal class BindingManagerProvider: IDataProvider
	{
		private BindingManagerBase bindingManager;
		/// <summary>
		/// True until MoveNext reaches a row or Position is set to zero or more. While it is true,
		/// the manager still sits on a real row, but the Position getter reports -1.
		/// </summary>
		private bool beforeFirst;
		private object dataSource;
		private ListChangedEventHandler listChangedHandler;
		private event DataChangedEventHandler dataChanged;

		public BindingManagerProvider(BindingManagerBase list, object dataSource)
		{
			this.bindingManager = list;
			this.beforeFirst = true;
			this.dataSource = dataSource;
			this.listChangedHandler = new ListChangedEventHandler(this.OnListChanged);
			IBindingList dataListSource = GetBindingList();
			if (dataListSource != null)
			{
				dataListSource.ListChanged += this.listChangedHandler;
			}
		}

		/// <summary>
		/// Returns the source itself when it is an IBindingList, otherwise the list from an
		/// IListSource when that list is an IBindingList. A null result means the constructor
		/// subscribes to no change events.
		/// </summary>
		private IBindingList GetBindingList()
		{
			if (this.dataSource == null)
			{
				return null;
			}
			IBindingList result = this.dataSource as IBindingList;
			if (result != null)
			{
				return result;
			}
			IListSource source = this.dataSource as IListSource;
			if (source == null)
			{
				return null;
			}
			IList list = source.GetList();
			if (list == null)
			{
				return null;
			}
			return (list as IBindingList);
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			PropertyDescriptorCollection properties = this.bindingManager.GetItemProperties();
			// When the manager exposes no properties, one "this" descriptor is built, typed by the
			// current item; TypedDescriptor.GetValue returns the item itself. Current must be
			// non-null here.
			if (properties.Count <= 0)
			{
				PropertyDescriptor[] list = new PropertyDescriptor[]
				{
					new TypedDescriptor("this", this.bindingManager.Current.GetType())
				};
				return new PropertyDescriptorCollection(list);
			}
			return properties;
		}

		object IDataProvider.Current
		{
			get
			{
				return this.bindingManager.Current;
			}
		}

		int IDataProvider.Position
		{
			get
			{
				if (!this.beforeFirst)
				{
					return this.bindingManager.Position;
				}
				return -1;
			}
			set
			{
				// Setting -1 parks the manager on row 0 and marks before-first, so the getter
				// returns -1; setting 3 moves to row 3 and clears the flag.
				this.bindingManager.Position = Math.Max(value, 0);
				this.beforeFirst = (value < 0);
			}
		}

		int IDataProvider.Count
		{
			get
			{
				return this.bindingManager.Count;
			}
		}

		bool IDataProvider.MoveNext()
		{
			// The first MoveNext leaves the before-first state and moves the manager to row 0, so
			// the cursor lands on row 0; on an empty list it stays before-first and returns false.
			if (this.beforeFirst)
			{
				this.beforeFirst = (this.bindingManager.Count == 0);
				if (!this.beforeFirst)
				{
					this.bindingManager.Position = 0;
				}
				return !this.beforeFirst;
			}
			// With Count 5 the last row is Position 4, so MoveNext returns false there without
			// moving.
			if (this.bindingManager.Position == this.bindingManager.Count - 1)
			{
				return false;
			}
			this.bindingManager.Position++;
			return true;
		}

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
				return DataProviderFlags.ColumnNames | DataProviderFlags.DelayReadToBind | DataProviderFlags.ChangedEvent;
			}
		}

		/// <summary>
		/// Every kind of list change is passed on as the same argument-less DataChanged.
		/// </summary>
		private void OnListChanged(object sender, ListChangedEventArgs e)
		{
			this.OnDataChanged(new DataChangedEventArgs());
		}

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add
			{
				this.dataChanged += value;
			}
			remove
			{
				this.dataChanged -= value;
			}
		}

		private void OnDataChanged(DataChangedEventArgs e)
		{
			if (this.dataChanged != null)
			{
				this.dataChanged(this, e);
			}
		}
	}
}
