using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// How IPersistBase.Serialize handles one object. Callers spell some bits under several names;
	/// each alias below names the bit whose handling its callers need.
	/// </summary>
	[Flags]
	public enum ObjFlags
	{
		None				= 0,
		/// <summary>The value is the index of an object read before.</summary>
		Reference			= 0x1,
		/// <summary>No element of its own: member names get the object's name as a prefix.</summary>
		CaptionRequired		= 0x2,
		TrackName			= CaptionRequired,
		/// <summary>The items of an enumerable are persisted (walked first by SerializingPersister).</summary>
		List				= 0x4,
		Collection			= List,
		IList				= List,
		Core				= List,
		New					= List,
		CreateOnRead		= List,
		ImplicitCreate		= List,
		DeepCopy			= List,
		/// <summary>An array, persisted item by item with its index.</summary>
		Array				= 0x8,
		ListNeedsIndex		= Array,
		Enumerated			= Array,
		NotNull				= Array,
		SERIALIZE_SPARSE	= Array,
		NoSavingDefaultTag	= Array,
		NoNewObjects		= Array,
		Nullable			= Array,
		Copy				= Array,
		/// <summary>The members are written straight into the parent, with no element.</summary>
		Inline				= 0x10,
		NoElement			= Inline,
		/// <summary>No type is written for the object.</summary>
		OmitType			= 0x20,
		/// <summary>The actual type, and its assembly when foreign, is written; an empty element is kept.</summary>
		SerializeActualType	= 0x40,
		NoEmptyObject		= SerializeActualType,
		/// <summary>The items keep their own type.</summary>
		GenericType			= 0x80,
		XML					= GenericType,
		/// <summary>The items are read without an item type.</summary>
		Untyped				= 0x100,
		/// <summary>The type is given by name, so no type description is stored.</summary>
		Adornments			= 0x200,
		Named				= Adornments,
		/// <summary>New objects are made through CreateObjectDelegate; passed on to the items.</summary>
		Component			= 0x400,
		Propagate			= Component,
		CallbackNeeded		= Component,
		Create				= Component,
		Logged				= Component,
		EditableContent		= Component | SerializeActualType,
		/// <summary>The object read into is the existing one.</summary>
		Existing			= 0x800,
		// Bits that no persister tests.
		Global				= 0x1000,
		NoCreateInstance	= 0x2000,
		Dependent			= 0x4000,
		IgnoreDefaultValue	= 0x8000,
		Empty				= 0x10000,
		Dynamic				= 0x20000,
		Na					= 0x40000,
		Original			= 0x80000,
	}
}
