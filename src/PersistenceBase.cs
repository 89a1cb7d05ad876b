/*
 * Reads a tree of named elements back into values and objects, through abstract hooks that a
 * subclass implements over its own storage. The primitive Serialize overloads look up a raw string
 * by name and parse it with the stored culture. When a value is absent while loading, they fall
 * back to a default. SerializeObject opens a child element, resolves and creates the object's type
 * from its attributes, and fills lists or arrays from their child elements. It then lets an
 * IPersistable object pull its own values from this same reader. Elements must be closed in the
 * reverse of the order they were opened, and each finished object is recorded so that later
 * reference entries can point back to it by position.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DravoTec.NetIEClient.Internal;
using System.Reflection;
using System.Globalization;

namespace DravoTec.NetIEClient
{
	internal abstract class PersistenceBase : IPersistBase
	{
		/// <summary>
		/// currentAssembly is used to resolve type names and is switched while an element names its
		/// own assembly; defaultAssembly stays the constructor object's assembly and is passed to
		/// every object creation.
		/// </summary>
		Assembly currentAssembly, defaultAssembly;
		/// <summary>
		/// Namespace of the constructor object's type plus a trailing dot, prefixed to any type
		/// name a caller passes as topname.
		/// </summary>
		System.String typeNamespace;
		/// <summary>
		/// Holds the currentAssembly values saved by elements that named an assembly; each is
		/// restored when its element ends.
		/// </summary>
		Stack assemblyStack;
		PersFlags persFlags;
		/// <summary>
		/// fileContents keeps the FileContents value as an int so it can be handed to
		/// persister.SetFlag.
		/// </summary>
		int fileContents, fileVersion;
		EventHandler createObjectHandler;
		/// <summary>
		/// Created on the first missing element that needs a reset, then reused; Dispose releases
		/// it.
		/// </summary>
		SerializingPersister persister;
		CultureInfo culture = null;
		/// <summary>
		/// Concatenated names of the enclosing TrackName objects, or null outside them.
		/// </summary>
		System.String elementName;
		// stack of open elements
		Stack openElements;
		/// <summary>
		/// Objects finished by SerializeObject in this pass, in completion order, so inner objects
		/// precede the outer one; Reference entries index into this list.
		/// </summary>
		ArrayList objects;
		protected PersistenceBase() : this(null, null) { }

		protected PersistenceBase(object o, CultureInfo culture)
		{
			this.culture = culture != null ? culture : CultureInfo.CurrentCulture;
			// With no object, typeNamespace, both assemblies and assemblyStack stay null.
			if (o != null)
			{
				Type type = o.GetType();
				typeNamespace = type.Namespace;
				typeNamespace += ".";
				currentAssembly = type.Assembly;
				defaultAssembly = currentAssembly;
				assemblyStack = new Stack();
			}
			// Starts in load mode; the Serialize overloads test only the Save bit, which can be
			// changed through Flags.
			persFlags = PersFlags.Load;
			persFlags |= PersFlags.NoDotNet;
			openElements = new Stack();
			objects = new ArrayList();
		}

		// start serialization interface
		public virtual bool Start(object o, System.String name, PersFlags flags)
		{
			// Clearing here makes reference indexes count from zero for each pass; the arguments
			// are not used.
			objects.Clear();
			return true;
		}

		/// <summary>
		/// Finish all open elements.
		/// </summary>
		public virtual void FinishAllObjects()
		{
			// A Stack enumerates from the most recently opened element downward; entries are
			// finished but not popped.
			foreach (object o in openElements)
			{
				if (o != null)
					FinishObject(o);
			}
		}

		/// <summary>
		/// Dispose the serialiser.
		/// </summary>
		public void Dispose()
		{
			FinishAllObjects();
			if (persister != null)
				persister.Dispose();
		}

		protected System.String GetCurrentElementName()
		{
			return elementName;
		}

		/// <summary>
		/// Returns true only when the name is present. When it is absent while loading, value
		/// becomes df; with Save set, value is left unchanged. The overloads below follow the same
		/// pattern.
		/// </summary>
		public bool Serialize( System.String  name, ref bool value, bool df)
		{
			System.String s = GetRawValue(name);
			if (s == null)
			{
				if ((persFlags & PersFlags.Save) == 0)
					value = df;
				return false;
			}
			AdornmentPainter.ParseBool(s, out value);
			return true;
		}
		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize(System.String name, ref int value, int df)
		{
			System.String s = GetRawValue(name);
			if (s == null)
			{
				if ((persFlags & PersFlags.Save) == 0)
					value = df;
				return false;
			}
			// A malformed or out-of-range string makes Parse throw, and the exception reaches the
			// caller.
			value = int.Parse(s, culture);
			return true;
		}
		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize(System.String name, ref short value, short df)
		{
			System.String s = GetRawValue(name);
			if (s == null)
			{
				if ((persFlags & PersFlags.Save) == 0)
					value = df;
				return false;
			}
			value = short.Parse(s, culture);
			return true;
		}
		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize(System.String name, ref double value, double df)
		{
			System.String s = GetRawValue(name);
			if (s == null)
			{
				if ((persFlags & PersFlags.Save) == 0)
					value = df;
				return false;
			}
			value = double.Parse(s, culture);
			return true;
		}
		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize(System.String name, ref float value, float df)
		{
			System.String s = GetRawValue(name);
			if (s == null)
			{
				if ((persFlags & PersFlags.Save) == 0)
					value = df;
				return false;
			}
			value = float.Parse(s, culture);
			return true;
		}
		public bool Serialize(System.String name, ref System.String value)
		{
			System.String s = GetRawValue(name);
			if (s == null)
			{
				if ((persFlags & PersFlags.Save) == 0)
					value = null;
				return false;
			}
			value = s;
			return true;
		}
		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize(System.String name, ref System.Drawing.Color value)
		{
			System.String s = GetRawValue(name);
			if (s == null)
			{
				if ((persFlags & PersFlags.Save) == 0)
					value = Color.Empty;
				return false;
			}
			value = AdornmentPainter.ParseColor(s);
			return true;
		}
		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize(System.String name, ref System.Drawing.Point value)
		{
			System.String s = GetRawValue(name);
			if (s == null)
			{
				if ((persFlags & PersFlags.Save) == 0)
					value = Point.Empty;
				return false;
			}
			value = AdornmentPainter.ParsePoint(s);
			return true;
		}
		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize(System.String name, ref System.Drawing.Image value)
		{
			System.String s = null;
			// The stored string is treated as an image file path.
			if (!Serialize(name, ref s))
				return false;
			// The previous image is disposed before it is replaced.
			if (value != null)
				value.Dispose();
			value = Image.FromFile(s);
			return false;
		}
		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize(System.String name, ref System.Drawing.Font value)
		{
			float sz;
			bool b,u,e,st;
			FontStyle obj;
			// A font is stored as its own element with child values; if that element is absent,
			// value is left as it was.
			if (!OpenElement(name))
				return false;

			// Seeding from the current font only matters with Save set, because a missing child
			// keeps the seeded value; when loading, a missing child takes the default passed with
			// it.
			b = u = e = st = false;
			sz = 8f;
			if (value == null)
				name = "Arial";
			else
			{
				name = value.Name;
				b = value.Bold;
				st = value.Italic;
				u = value.Underline;
				e = value.Strikeout;
				sz = value.Size;
			}
			Serialize("Name", ref name);
			if (name == null)
				name = "Arial";
			((IPersistBase)this).Serialize("Size", ref sz, 8f);
			Serialize("Bold", ref b, false);
			Serialize("Italic", ref st, false);
			Serialize("Underline", ref u, false);
			Serialize("Strikeout", ref e, false);
			// For example, Bold and Underline both true give FontStyle.Bold | FontStyle.Underline.
			obj = FontStyle.Regular;
			if (b)
				obj |= FontStyle.Bold;
			if (st)
				obj |= FontStyle.Italic;
			if (u)
				obj |= FontStyle.Underline;
			if (e)
				obj |= FontStyle.Strikeout;
			// create font with values read.
			value = new Font(name, sz, obj, GraphicsUnit.Point);
			// Closes the element opened above, so the caller stays at the same nesting depth.
			CloseElement();
			return true;
		}

		/// <summary>
		/// value must not be null, because its runtime type selects the enum to parse; matching
		/// ignores case, so "bold" parses as Bold.
		/// </summary>
		public Enum SerializeEnum(System.String name, Enum value, Enum df)
		{
			System.String s = GetRawValue(name);
			if (s == null)
			{
				if ((persFlags & PersFlags.Save) != 0)
					return value;
				return df;
			}
			return (Enum)Enum.Parse(value.GetType(), s, true);
		}

		Enum DravoTec.NetIEClient.Internal.IPersistBase.Serialize(System.String name, Enum value, Enum df)
		{
			return SerializeEnum(name, value, df);
		}

		public object Serialize(System.String name, object value, System.String topname, ObjFlags flags)
		{
			return SerializeObject(name, value, topname, flags);
		}
		
		PersFlags DravoTec.NetIEClient.Internal.IPersistBase.Flags
		{
			get
			{
				return this.persFlags;
			}
			set
			{
				this.persFlags = value;
			}
		}
		FileContents DravoTec.NetIEClient.Internal.IPersistBase.FileContents
		{
			get
			{
				return (FileContents)this.fileContents;
			}
			set
			{
				this.fileContents = (int)value;
			}
		}
		int DravoTec.NetIEClient.Internal.IPersistBase.FileVersion
		{
			get
			{
				return this.fileVersion;
			}
			set
			{
				this.fileVersion = value;
			}
		}
		System.Globalization.CultureInfo DravoTec.NetIEClient.Internal.IPersistBase.Culture
		{
			get
			{
				return this.culture;
			}
			set
			{
				this.culture=value;
			}
		}

		public bool CanSerialize(System.String name)
		{
			// Only looks: the element is still there for the read that follows.
			return FindElement(name) != null;
		}
		EventHandler IPersistBase.CreateObjectDelegate
		{
			get
			{
				return createObjectHandler;
			}
			set
			{
				createObjectHandler = value;
			}
		}
		/// <summary>
		/// A true result pushes the entered element, and each one must be matched by a CloseElement
		/// call.
		/// </summary>
		public bool OpenElement(System.String name)
		{
			object o;
			if ((o = FindElement(name)) != null)
			{
				object x=ReadObject(o);
				if (x != null)
				{
					openElements.Push(x);
					return true;
				}
			}
			return false;
		}

		public void CloseElement()
		{
			// Pop on an empty stack throws InvalidOperationException.
			object o = openElements.Pop();
			CloseObject( o );
		}

		/// <summary>
		/// The code here treats a null result from GetRawValue, FindElement or GetAttribute as
		/// absent, and passing a null name to GetRawValue reads the current element's own text.
		/// </summary>
		protected abstract System.String GetRawValue( System.String name);
		/// <summary>
		/// The result is pushed or kept by the caller and later handed back to CloseObject.
		/// </summary>
		protected abstract object ReadObject( object o );
		protected abstract void CloseObject( object o );
		protected abstract System.String GetElementName( object o );
		protected abstract object FindElement( System.String name );
		protected abstract void FinishObject( object parent );
		protected abstract IEnumerable GetChildren();
		protected abstract System.String GetAttribute(System.String name);

		/// <summary>
		/// Fills a collection from the current element's ITEM children. IListPersist objects are
		/// addressed by named index attributes, and other collections are cleared and refilled
		/// through their Item indexer type.
		/// </summary>
		private object SerializeList(object e, Type x, ObjFlags flags)
        {
            IListPersist ilist = e as IListPersist;
            ObjFlags fl = flags & ObjFlags.Propagate;

            if (ilist != null)
            {   // items are addressed by their indexes
                System.String[] names;
                // For example, names {"Row","Col"} give count 2, and an ITEM with Row="3" Col="1"
                // yields indexes {3,1}.
                int count = ilist.GetIndexes(out names);
                int[] indexes = new int[count];
                foreach( object _e in GetChildren() )
                {
                    if (string.Compare(GetElementName(_e), "ITEM", true, culture) != 0)
                        continue;

                    object parent = ReadObject(_e);
                    int n = 0;
                    foreach( System.String indexName in names )
                    {
                        System.String s = GetAttribute(indexName);
                        if (s == null)
                            break;
                        indexes[n++] = int.Parse(s, culture);
                    }
                    // An ITEM that lacks any index attribute stops the loop early, so n is less
                    // than count and that item is skipped.
                    if (n == count)
                    {
                        object item = ilist.ItemFromIndex(indexes);
                        SerializeObject(null, item, null, fl);
                    }
                    CloseObject( parent );
                }
                return e;
            }

            // type is set only when SerializeObject created the object itself; otherwise the
            // runtime type is used.
            if (x == null)
                x = e.GetType();
            Type itemType;
            if ((flags & ObjFlags.Untyped) != 0)
                itemType = null;
            else
            {
                PropertyInfo itemProperty = x.GetProperty("Item");
                // Without an Item indexer, the collection is returned untouched and its children
                // are not read.
                if (itemProperty == null)
                    return e;
                itemType = itemProperty.PropertyType;
            }

            // The collection is cleared first, so loading replaces its contents rather than
            // merging.
            SerializationHelpers.TryClearCollection(e);
            foreach( object _e in GetChildren() )
            {
                if (string.Compare(GetElementName(_e), "ITEM", true, culture) != 0)
                    continue;

                object parent = ReadObject(_e);
                object item = null;
                // Simple item types are converted from the ITEM element's text with the reader's
                // culture.
                if (itemType != null && SerializationHelpers.IsSimpleType(itemType))
                {
                    System.ComponentModel.TypeConverter tc = TypeDescriptor.GetConverter(itemType);
                    System.String xml = GetRawValue(null);
                    item = tc.ConvertFrom(null, culture, xml);
                }
                else
                {
                    if (itemType != null)
                        item = SerializationHelpers.CreateSerializedObject(itemType, createObjectHandler, defaultAssembly);
                    // For an untyped list, item is null here, so SerializeObject creates it from
                    // the element's type attribute.
                    item = SerializeObject(null, item, null, fl);
                }
                if (item != null)
                    SerializationHelpers.TryAddToCollection(e, item);
                CloseObject( parent );
            }
            return e;
        }
        /// <summary>
        /// Places each child at its index attribute, reusing existing elements for complex types.
        /// The array may be replaced, so callers must use the returned value.
        /// </summary>
        private object SerializeArray( object e )
        {   // read items by their index attribute, growing the array when needed
            int count=-1;
            Array arr=e as Array;
            if (arr == null)
                return e;
            Type arrayType = arr.GetType().GetElementType();
            ArrayList vals = new ArrayList();
            ArrayList indexes = new ArrayList();
            foreach(object v in GetChildren())
            {
                object parent = ReadObject(v);
                int index;
                try
                {
                    // A missing or malformed index falls back to 0; an OverflowException is not
                    // caught.
                    index = int.Parse(GetAttribute("index"), culture);
                }
                catch (FormatException)
                {
                    index = 0;
                }
                catch (ArgumentNullException)
                {
                    index = 0;
                }
                if (index > count)
                    count = index;
                indexes.Add(index);
                object item = null;
                if (SerializationHelpers.IsSimpleType(arrayType))
                {
                    System.ComponentModel.TypeConverter tc = TypeDescriptor.GetConverter(arrayType);
                    System.String xml = GetRawValue(null);
                    item = tc.ConvertFrom(null, culture, xml);
                }
                else
                {
                    // An existing element at that position is filled in place rather than
                    // replaced.
                    if (index < arr.Length)
                        item = arr.GetValue(index);
                    if (item == null)
                        item = SerializationHelpers.CreateSerializedObject(arrayType, createObjectHandler, defaultAssembly);
                    // NoElement is used because the child element is already entered; nested
                    // arrays get the Array flag so they recurse here.
                    item = SerializeObject(null, item, null, ObjFlags.NoElement | (item is Array ? ObjFlags.Array : 0));
                }
                vals.Add(item);
                CloseObject(parent);
            }
            // For example, with an array of length 2 and indexes 0 and 4, count is 4, so a
            // length-5 array receives the old items before the new ones are set.
            if (count >= arr.Length)
            {
                Array larger = Array.CreateInstance(arrayType, count + 1);
                arr.CopyTo(larger, 0);
                arr = larger;
                e = arr;
            }
            int j=0;
            // Values are set in document order, so a duplicate index keeps the last one read.
            foreach(object v in vals)
            {
                arr.SetValue(v, (int)indexes[j]);
                j++;
            }
	        return e;
        }
		/// <summary>
		/// Fills or creates one object. Depending on flags, it resolves a back reference, opens a
		/// named element, or reads in place.
		/// </summary>
		private object SerializeObject(System.String name, object value, System.String topname, ObjFlags flags)
		{
			bool opened=false,pushed=false;
			Type type=null;
			IPersistable bs;

			if ((flags & ObjFlags.Reference) != 0)
			{	// reference to an object read before
				System.String s = GetRawValue(name);
				int index = 0;
				// For example, a raw value of "2" returns the third object recorded in this pass;
				// an unparsable value or one past the end returns value unchanged.
				if (!int.TryParse(s, out index) || index>=objects.Count)
					return value;
				return objects[index];
			}

			// With TrackName or NoElement, reading stays in the current element without opening a
			// child.
			if ((flags & (ObjFlags.TrackName | ObjFlags.NoElement)) == 0)
			{
				if (name != null && !OpenElement(name))
				{	// element missing: reset the object to its defaults
					if (value != null && (persFlags & PersFlags.Save) == 0)
					{
						bs = value as IPersistable;
						if (bs != null)
						{
							if (persister == null)
								persister = new SerializingPersister(PersFlags.None);
							persister.SetFlag(fileContents);
							bs.Serialize(false, (IPersistBase)persister);
						}
					}
					// A missing element is still recorded, so the positions of later objects match
					// the order in which they were requested.
					objects.Add(value);
					return value;
				}
				// With a null name, the object reads from the element already open, and nothing is
				// closed afterwards.
				opened = (name != null);
			}

			if (topname != null)
				topname = typeNamespace + topname;
			else
			{	// type and assembly given by the element
				topname = GetAttribute("type");
				System.String assembly = GetAttribute("assembly");
				if (topname != null && assembly != null)
				{
					assemblyStack.Push(currentAssembly);
					// Only an element that has both type and assembly attributes switches the
					// assembly; NoDotNet is passed on to the loader.
					currentAssembly = SerializationHelpers.LoadAssembly(assembly, (persFlags & PersFlags.NoDotNet) != 0);
					pushed = true;
					// An existing object of a different type is discarded so that an instance of
					// the stated type is created below.
					if (value != null && value.GetType().FullName != topname)
						value = null;
				}
			}

			bool found = true;
			if (value == null)
			{
				found = false;
				if (topname != null || value != null)
				{
					type = SerializationHelpers.ResolveType(currentAssembly, topname);
					if (type != null)
					{
						value = SerializationHelpers.CreateSerializedObject(type, createObjectHandler, defaultAssembly);
						found = (value != null);
					}
				}
			}

			// When no object could be created, nothing is read, but the element is still closed
			// and null is recorded.
			if (found)
			{
				if ((flags & ObjFlags.List) != 0)
					value = SerializeList(value, type, flags);
				else if ((flags & ObjFlags.Array) != 0)
					value = SerializeArray(value);

				bs = value as IPersistable;
				if (bs != null)
				{
					System.String old_k = null;
					if ((flags & ObjFlags.TrackName) != 0)
					{
						// For example, an outer "Border" and an inner "Color" give elementName
						// "BorderColor" during the inner call; the old name is restored
						// afterwards.
						old_k = elementName;
						if (old_k == null)
							elementName = name;
						else
							elementName += name;
					}
					bs.Serialize(false, this);
					if ((flags & ObjFlags.TrackName) != 0)
						elementName = old_k;
				}
			}

			// The element is closed before the assembly is restored, undoing the steps in reverse
			// order.
			if (opened)
				CloseElement();
			if (pushed)
				currentAssembly = (Assembly)assemblyStack.Pop();
			// The object is recorded only after its children, which fixes the positions that
			// Reference entries use.
			objects.Add(value);
			return value;
		}
	}
}
