using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The same localized description under the name the other half of the sources uses.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class SfxDescriptionAttribute : EldevexDescriptionAttribute
	{
		public SfxDescriptionAttribute(string key) : base(key)
		{
		}
	}
}
