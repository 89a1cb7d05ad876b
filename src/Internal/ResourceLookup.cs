using System;
using System.Resources;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Reads a layout resource the way the forms designer writes it: the value of property P of
	/// control C is stored under "C.P", and "$this" stands for the form or page itself.
	/// </summary>
	internal sealed class ResourceLookup
	{
		private readonly ResourceSet resources;
		private readonly Type type;
		private string name;

		public ResourceLookup(ResourceSet resources, Type type)
		{
			this.resources = resources;
			this.type = type;
		}

		/// <summary>
		/// Selects the control whose values the following GetObject and GetString calls read.
		/// </summary>
		public void BeginControl(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The name of the selected control; for "$this", the name of the type being laid out.
		/// </summary>
		public string CurrentName
		{
			get { return name == "$this" ? type.Name : name; }
		}

		/// <summary>
		/// The value of a property of the selected control, or null when the resource has none.
		/// </summary>
		public object GetObject(string property)
		{
			return resources.GetObject(name + "." + property);
		}

		public string GetString(string property)
		{
			return resources.GetString(name + "." + property);
		}
	}
}
