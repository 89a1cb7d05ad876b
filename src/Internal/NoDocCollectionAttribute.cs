using System;

namespace DravoTec.NetIEClient.Internal
{
	///
	/// <summary>
	/// Docs: do not generate documentation for the property, because this is just a redundant encapsulation of an existing object.
	/// </summary>
	///
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NoDocCollectionAttribute : Attribute
	{
	}
}
