using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The state of a whole save or load (IPersistBase.Flags). The callers' names for the format
	/// bits are kept as aliases.
	/// </summary>
	[Flags]
	public enum PersFlags
	{
		None				= 0,
		Default				= 0,
		/// <summary>A reader keeps the current value of an entry that is missing.</summary>
		Save				= 0x1,
		/// <summary>The XML format: flag sets are stored as separate named values.</summary>
		XML					= 0x2,
		EncodeTypes			= XML,
		NoDotNet			= XML,
		SaveDefaults		= XML,
		ValueSerialization	= XML,
		LightStorage		= XML,
		ControlContext		= XML,
		/// <summary>A reader adds the bar margins to a stored fixed bar size.</summary>
		Recalc				= 0x1000,
		/// <summary>The command collection is left out.</summary>
		IncludeImpliedDefault	= 0x2000,
		/// <summary>A SerializingPersister keeps strings.</summary>
		Load				= 0x4,
		/// <summary>The binary format; assembly names carry their version.</summary>
		Binary				= 0x8,
		Adornments			= Binary,
		/// <summary>The binary header is tagged 1: types are resolved through ResolveGalleryType.</summary>
		Self				= 0x10,
		/// <summary>Stored by an older writer: one of the InternalFlags bits (0xE0) the chart copies in on load.</summary>
		NotCompatible		= 0x20,
		/// <summary>A template import: the binary reader reads into the chart's existing objects and items.</summary>
		Merge				= 0x100,
		Template			= Merge,
		Reduced				= 0x200,
		FullAssemblyName	= 0x800,
	}
}
