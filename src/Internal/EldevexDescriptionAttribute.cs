using System;
using System.ComponentModel;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// A description whose text is looked up by key in the chart's string resources the first
	/// time it is read. A key with no resource string is shown as is.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class EldevexDescriptionAttribute : DescriptionAttribute
	{
		private bool localized;

		public EldevexDescriptionAttribute(string key) : base(key)
		{
		}

		public override string Description
		{
			get
			{
				if (!localized)
				{
					localized = true;
					DescriptionValue = Chart.GetResourceString(base.Description) ?? base.Description;
				}
				return base.Description;
			}
		}
	}
}
