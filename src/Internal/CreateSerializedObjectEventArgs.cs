/*
 * Event data carrying a requested Type and main Assembly, fixed at construction, to a handler that
 * can return a created instance through the settable Object property.
 */
using System;
using System.Reflection;

namespace DravoTec.NetIEClient.Internal
{
	public class CreateSerializedObjectEventArgs : EventArgs
	{
		private Type type;
		private Assembly mainAssembly;
		private object obj;
		
		public CreateSerializedObjectEventArgs (Type type, Assembly mainAssembly)
		{
			this.type = type;
			this.mainAssembly = mainAssembly;
		}

		public Type Type
		{
			get { return type; }
		}

		public Assembly MainAssembly
		{
			get { return mainAssembly; }
		}

		public object Object
		{
			get { return obj; }
			set { obj = value; }
		}
	}
}
