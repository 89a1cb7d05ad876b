/*
 * Base for the read-only column descriptors: subclasses supply GetValue and PropertyType, while
 * writes and resets do nothing and values are never reported as resettable or needing
 * serialization.
 */
using System;
using System.ComponentModel;

namespace DravoTec.NetIEClient.Internal
{
	public abstract class BasicDescriptor : PropertyDescriptor
	{
		protected BasicDescriptor(string sName) : base(sName, null)
		{
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override Type ComponentType
		{
			get
			{
				return null;
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
