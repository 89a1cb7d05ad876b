/*
 * Declares a data source read through a cursor (MoveNext, Current, a settable Position), with item
 * properties, a count, flags and a DataChanged event.
 */
using System;
using System.ComponentModel;

namespace DravoTec.NetIEClient.Internal
{
	public interface IDataProvider
	{
		PropertyDescriptorCollection GetItemProperties();
		bool MoveNext();
		object Current{get;}
		int Position{get;set;}
		DataProviderFlags Flags{get;}
		int Count{get;}
		event DataChangedEventHandler DataChanged;
	}
}
