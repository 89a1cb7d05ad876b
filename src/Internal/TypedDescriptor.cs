/*
 * A descriptor with a fixed name and type whose value is the component itself, which suits items
 * that are plain values; subclasses override GetValue.
 */
using System;

namespace DravoTec.NetIEClient.Internal
{
	public class TypedDescriptor : BasicDescriptor
	{
		protected Type propertyType;

		public TypedDescriptor(string sName, Type type) : base(sName)
		{
			this.propertyType = type;
		}

		public override Type PropertyType
		{
			get
			{
				return this.propertyType;
			}
		}

		public override object GetValue(object component)
		{
			return component;
		}
	}
}
