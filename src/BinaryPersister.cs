/*
 * Reads objects back from a binary stream by pulling primitives from a BinaryReader in a fixed
 * order, ignoring the item names and default values that text-based persisters use. Start must be
 * called first: it checks a header name and reads the self flag and two strings that later rewrite
 * stored type names. Object reads go from Serialize through ReadData and Deserialize to
 * ResolveType, then into RestoreCollection, RestoreArray or the object's own
 * IPersistable.Serialize, which calls back into this reader. Objects, types and assemblies are
 * shared through m_objects, keyed by 64-bit stream indexes, so a repeated reference reads only its
 * index and returns the earlier instance.
 */
using System;
using DravoTec.NetIEClient.Internal;
using System.Drawing;
using System.Resources;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.ComponentModel.Design;
using DravoTec.NetIEClient;
using System.ComponentModel.Design.Serialization;
namespace DravoTec.NetIEClient
{
	/// <summary>
	/// <para>Implements the <b>IPersistBase</b> interface in order to read
	/// objects back from a binary stream.</para>
	/// </summary>
	sealed internal class BinaryPersister : PersistBase, IPersistBase
	{
		BinaryReader m_br;
		/// <summary>
		/// Maps stream indexes to objects, fonts, types and assemblies already built, so later
		/// references to the same index reuse them.
		/// </summary>
		ObjectIdTable m_objects;
		/// <summary>
		/// m_a is the namespace of the object given to Start, m_p is the text replaced by m_a in
		/// type names from that assembly, and m_r is the assembly name that maps back to m_asm.
		/// </summary>
		string m_a, m_p, m_r;
		Assembly m_asm;
		/// <summary>
		/// Set by Start when the low byte of the header version is 1; it switches type lookup to
		/// ResolveGalleryType.
		/// </summary>
		bool m_self;
		public BinaryPersister(Stream S) {
			// initialize the serializer
			m_br=new BinaryReader(S);
			m_objects=new ObjectIdTable();
			// ResolveType tests this flag when it loads a referenced assembly.
			persFlags |= PersFlags.Binary;
		}
		#region IPersistBase Members
		/// <summary>Reads a bool from the stream.</summary>
		/// <param name="name">The name of the codified item. Useful for text based 
		/// persisters only.</param>
		/// <param name="data">The data that should be read</param>
		/// <param name="defaultValue">The default value. Useful for text based 
		/// persisters only.</param>
		/// <returns>Returns true when the serialization went successfull, otherwise false.</returns>
		public bool Serialize(string name,ref bool data,bool defaultValue) {
			data = m_br.ReadBoolean();
			return true;
		}

		bool IPersistBase.Serialize(string name,ref int data,int defaultValue) {
			data = m_br.ReadInt32();
			return true;
		}

		bool IPersistBase.Serialize(string name,ref short data,short defaultValue) {
			data = m_br.ReadInt16();
			return true;
		}

		bool IPersistBase.Serialize(string name,ref double data,double defaultValue) {
			data = m_br.ReadDouble();
			return true;
		}
		bool IPersistBase.Serialize(string name,ref float data,float defaultValue) {
			data = m_br.ReadSingle();
			return true;
		}
		/// <summary>Reads a string from the stream.</summary>
		/// <param name="name">The name of the codified item. Useful for text based 
		/// persisters only.</param>
		/// <param name="data">The data that should be read</param>
		/// <returns>Returns true when the serialization went successfull, otherwise false.</returns>
		public bool Serialize(string name,ref string data) {
			// A marker byte comes before every string; zero means null, and no string data follows
			// it.
			if(m_br.ReadByte() != 0) {
				data = m_br.ReadString();
			} else
				data = null;

			return true;
		}
		bool IPersistBase.Serialize(string name,ref Color data)	{
			// Goes through the generic object path, where a simple-kind byte of 1 leads to
			// ReadColor; index 0L keeps the colour out of the object table.
			data=(Color)Deserialize(data,"A",0,0L);
			return true;
		}
		bool IPersistBase.Serialize(string name,ref Point data)	{
			data.X = m_br.ReadInt32();
			data.Y = m_br.ReadInt32();
			return true;
		}
		bool IPersistBase.Serialize(string name,ref Image data)	{
			// The length prefix comes first; the old image is disposed even when the prefix is
			// zero and the result is null.
			int w = m_br.ReadInt32();
			if(data!=null) {
				data.Dispose();
				data = null;
			}
			if(w != 0) {
				// Image data are stored into the stream as 
				// an array of bytes.
				// Read them and convert them into an Image.
				byte[] bytes=new byte[w];
				m_br.Read(bytes,0,w);
				MemoryStream memory=new MemoryStream(bytes);
				data = System.Drawing.Image.FromStream(memory);
			}
			return true;
		}
		bool IPersistBase.Serialize(string name,ref System.Drawing.Font font)
		{
			long index;
			bool virt;
			// If virt is false, the index was 0 (null) or the font was already read, so the stored
			// instance is returned and nothing more is read for it.
			object o = ReadData(out virt,out index);
			if(!virt) {
				font=(Font)o;
				return false;
			}
			int size=0;
			float fsize=8f;
			FontStyle style=FontStyle.Regular;
			((IPersistBase)this).Serialize(name,ref size,1);
			// Layout is a name count, the names, the size as float, then the style as an enum.
			// Only the first name is used, so a count of 2 still gives a font built from
			// fnames[0].
			string[] fnames=new string[size];
			for(int e=0; e<size; e++) {
				string fname=null;
				Serialize(name,ref fname);
				fnames[e]=fname;
			}
			((IPersistBase)this).Serialize(name,ref fsize,8f);
			style=(FontStyle)ReadEnum(name,style,FontStyle.Regular);
			font=new Font(fnames[0],fsize,style,GraphicsUnit.Point);
			// Registering under the index lets later references to this font read only the index.
			m_objects.SetObject(font,index);
			return true;
		}
		/// <summary>
		/// Reads an enumeration value from the stream.
		/// </summary>
		/// <param name="name">The name of the enumeration</param>
		/// <param name="data">The value whose type is used for the result.</param>
		/// <param name="defaultValue">The default value. Useful for text based 
		/// persisters only.</param>
		/// <returns>The deserialized enumeration</returns>
		public Enum ReadEnum(string name,Enum data,Enum defaultValue) {
			ulong value;
			// Enums backed by Int32 take 4 bytes and all other enums take 8. FontStyle, for
			// example, is read as a UInt32.
			if(Enum.GetUnderlyingType(data.GetType()) == typeof(Int32))
				value=m_br.ReadUInt32();
			else
				value=m_br.ReadUInt64();
			return (Enum)Enum.ToObject(data.GetType(),value);
		}
		Enum IPersistBase.Serialize(string name,Enum data,Enum defaultValue) {
			return ReadEnum(name,data,defaultValue);
		}
		/// <summary>
		/// Reads an object from the stream.
		/// </summary>
		/// <param name="name">The name of the object</param>
		/// <param name="data">The existing object that acts as a prototype 
		/// in order to simplify the deserialization process.</param>
		/// <param name="typeName">The type of the object that should be deserialized.</param>
		/// <param name="flags">The flags used to drive the serialization process.</param>
		/// <returns>The deserialized object</returns>
		public object Serialize(string name,object data,string typeName,ObjFlags flags) {
			long index;
			bool virt;
			// Same back-reference rule as the font overload; a body follows only when the index is
			// new. A type name marks the read as named.
			object o = ReadData(out virt,out index);
			if(!virt)
				return o;
			if(typeName != null)
				flags |= ObjFlags.Named;
			return Deserialize(data,typeName,flags,index);
		}

		/// <summary>
		/// Starts the reading process by performing the required 
		/// elaboration and checks
		/// </summary>
		/// <param name="data">The object whose type supplies the assembly and namespace</param>
		/// <param name="name">The name to verify</param>
		/// <param name="flags">Not used.</param>
		/// <returns>Returns true when the serialization went successfull, otherwise false.</returns>
		public bool Start(Object data,string name,PersFlags flags) {
			// The header holds the raw characters of name, and a mismatch returns false before
			// anything else is read. After that come a UInt16 version, an Int32 that is skipped,
			// and two strings. A version of 0x0201 has low byte 1, so self mode is on.
			char[] bb = m_br.ReadChars(name.Length);
			for(int k=0; k < name.Length; k++)
				if(bb[k] != name[k])
					return false;
			m_asm=data.GetType().Assembly;
			m_a=data.GetType().Namespace;
			ushort v=m_br.ReadUInt16();
			m_br.ReadInt32();
			if((v & 0xff)!=1)
				m_self=false;
			else {
				persFlags|=PersFlags.Self;
				m_self=true;
			}
			m_r=m_br.ReadString();
			m_p=m_br.ReadString();
			return true;
		}
		/// <summary>
		/// This does not close the stream.
		/// </summary>
		public void Dispose() {
		}
		/// <summary>
		/// Reports false for every name; callers must not probe for optional items.
		/// </summary>
		public bool CanSerialize(string name) { return false; }
		#endregion

		/// <summary>
		/// Index 0 means a null reference with status false. For a nonzero index, status true means
		/// the index is new, so the caller must read the body and register it under index; status
		/// false means a back reference to data.
		/// </summary>
		private object ReadData(out bool status,out long index) {
			index=m_br.ReadInt64();
			if(index==0L) {
				status=false;
				return null;
			}
			object data=m_objects.GetObject(index);
			status=(data==null);
			return data;
		}

		private Type ResolveType(object data,string typeName,out bool status,out long index) {
			status=true;
			// A nonzero type index is always followed by a bool, even when the type is already
			// cached.
			index=m_br.ReadInt64();
			if(index==0L)
				return null;
			Type t=(Type)m_objects.GetObject(index);
			bool stored=m_br.ReadBoolean();
			if(t!=null) {
				status=false;
				return t;
			}
			// With no stored type info, the type comes from the prototype, or from typeName inside
			// the Start assembly and namespace.
			if(!stored) {
				if(data==null)
					t=m_asm.GetType(m_a+"."+typeName);
				else
					t=data.GetType();
				if(t==null)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"Serializing: Type is null {0}.{1}",m_a,typeName));
			} else {
				long asmIndex=m_br.ReadInt64();
				Assembly asm=(Assembly)m_objects.GetObject(asmIndex);
				// An assembly name string is present only the first time an assembly index
				// appears. An empty name, or one equal to m_r, maps to the Start assembly.
				if(asm==null) {
					string asmname=m_br.ReadString();
					if(asmname.Length==0 || asmname==m_r)
						asm=m_asm;
					else
						asm=SerializationHelpers.LoadAssembly(asmname,(persFlags & PersFlags.Binary)!=0);
					m_objects.SetObject(asm,asmIndex);
				}
				string tname=m_br.ReadString();
				string sname=m_br.ReadString();
				// For the Start assembly, the stored prefix m_p is swapped for the live namespace
				// m_a.
				if(asm==m_asm)
					tname=tname.Replace(m_p,m_a);
				else
					tname=SerializationHelpers.ToPublicTypeName(tname);
				if(m_self)
					t=SerializationHelpers.ResolveGalleryType(t,data,asm,sname,tname);
				else {
					// The two parts are joined with no separator added. A failed lookup falls back
					// to the prototype's type, then to a scan of every type comparing FullName.
					string fullname=tname+sname;
					t=asm.GetType(fullname);
					if(t==null) {
						if(data!=null)
							t=data.GetType();
						else {
							Type[] types=asm.GetTypes();
							for(int e=0; e < types.Length; e++) {
								if(types[e].FullName==fullname) {
									t=types[e];
									break;
								}
							}
						}
					}
				}
				if(t==null)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"Serializing: Type is null {0}{1}",tname,sname));
			}
			// Only resolved types are cached, so an unresolved index stays empty in the table.
			if(t!=null)
				m_objects.SetObject(t,index);
			status=true;
			return t;
		}

		private Type ReadTypeInfo() {
			bool status;
			long index;	
			return ResolveType(null,null,out status,out index);
		}

		private void RestoreCollection(object data,ObjFlags flags) {
			bool merge=((persFlags & PersFlags.Merge)!=0);
			PropertyInfo itemProp=null;
			// One element type code is read for the whole collection and used for every element.
			TypeCode ekind=(TypeCode)m_br.ReadInt16();
			ObjFlags oflags=flags & ObjFlags.Component;
			IListPersist ilp=data as IListPersist;
			if(ilp!=null) {
				int[] index;
				object itemType;
				ilp.EnumeratedItemToIndex(null,out index,out itemType);
				// Without merge, the list is cleared even if the probe below finds no index
				// support; in that case items are added through TryAddToCollection.
				if(!merge)
					ilp.Clear();
				if(index==null)
					ilp=null;
			} else if(!merge)
				SerializationHelpers.TryClearCollection(data);
			else if(data!=null)
				itemProp=data.GetType().GetProperty("Item",new Type[] { typeof(int) });

			// A nonzero byte comes before each element and a zero byte ends the list.
			for(int ii=0; m_br.ReadByte()!=0; ii++) {
				object item=null;
				int[] itemIndex=null;
				bool valid=true;
				try {
					if(ilp!=null) {
						itemIndex=(int[])Serialize(null,null,null,ObjFlags.Enumerated);
						// A null index skips the element without reading its value. Exceptions
						// while fetching an existing element are swallowed, which leaves item null
						// so a fresh value is built.
						if(itemIndex==null)
							valid=false;
						else if(merge)
							item=ilp.ItemFromIndex(itemIndex);
					} else if(merge && itemProp!=null)
						item=itemProp.GetValue(data,new object[] { ii });
				} catch {}
				if(!valid)
					continue;
				object value=Deserialize(item,null,ekind,false,oflags);
				// A merged element that already existed was updated in place, so it is not added
				// again.
				if(merge && item!=null)
					continue;
				if(ilp==null)
					SerializationHelpers.TryAddToCollection(data,value);
				else
					ilp.SetItem(itemIndex,value);
			}
		}

		private Array RestoreArray(Array data,ObjFlags flags) {
			Type arrayType;
			TypeCode arrayKind;
			ObjFlags arrayFlags=flags & ObjFlags.Component;
			// A bool says whether element type info follows. For Object kind the type is read and
			// its type code derived, so an array of a primitive type still gets the fast paths.
			if(!m_br.ReadBoolean()) {
				arrayType=null;
				arrayKind=TypeCode.Object;
			} else {
				arrayKind=(TypeCode)m_br.ReadInt16();
				if(arrayKind!=TypeCode.Object)
					arrayType=PersistBase.GetSystemType(arrayKind);
				else {
					arrayType=ReadTypeInfo();
					arrayKind=Type.GetTypeCode(arrayType);
				}
			}
			// This Int32 is skipped; the element count comes next.
			m_br.ReadInt32();
			int dimensions=m_br.ReadInt32();
			Array array=data;
			// The existing array is reused only when the Existing flag is set and its length
			// matches the stored count.
			if((flags & ObjFlags.Existing)==0 || dimensions!=data.Length)
				array=Array.CreateInstance(arrayType,dimensions);
			// Int32 and Double elements are stored bare. Any other element type reads its own type
			// code before each element.
			if(arrayKind==TypeCode.Int32) {
				int[] intArray = (int[]) array;
				for(int index=0; index<dimensions; index++)
					intArray[index] = m_br.ReadInt32();
			} else if(arrayKind==TypeCode.Double) {
				double[] doubleArray = (double[]) array;
				for(int index=0; index<dimensions; index++)
					doubleArray[index] = m_br.ReadDouble();
			} else {
				for(int index=0; index<dimensions; index++) {
					Object value=null;
					if((persFlags & PersFlags.Merge)!=0 && data!=null && index<data.Length)
						value=data.GetValue(index);
					array.SetValue(Deserialize(value,null,TypeCode.Empty,true,arrayFlags),index);
				}
			}
			return array;
		}

		private Color ReadColor() {
			short t = m_br.ReadInt16();
			switch(t)
			{
				// -2 is Color.Empty and -1 means four ARGB bytes follow. Any other value is a
				// KnownColor.
				case -2:
					return Color.Empty;
				case -1:
					byte a = m_br.ReadByte();
					byte r = m_br.ReadByte();
					byte g = m_br.ReadByte();
					byte b = m_br.ReadByte();
					// Zero alpha returns Color.Transparent whatever the RGB bytes are, so
					// -1,0,255,0,0 gives Transparent.
					if(a == 0)
						return Color.Transparent;
					return Color.FromArgb(a, r, g, b);
				default:
					return Color.FromKnownColor((KnownColor)t);
			}
		}

		private Point ReadPoint() {
			int x=m_br.ReadInt32();
			int y=m_br.ReadInt32();
			return new Point(x,y);
		}

		private object Deserialize(object data,string name,ObjFlags flags,long index) {
			object original = data;
			// The prototype is dropped unless merging or the Existing flag is set; original is
			// kept as a fallback if creation fails.
			if((persFlags & PersFlags.Merge) == 0 && (flags & ObjFlags.Existing) == 0)
				data = null;
			byte kind = m_br.ReadByte();
			// Kind 5 returns the prototype and reads nothing more. Kind 1 reads a sub-kind byte: 1
			// for a colour, 4 for a point, and null for any other value.
			if(kind == 5)
				return data;
			if(kind == 1) {
				byte simpleKind = m_br.ReadByte();
				if(simpleKind == 1)
					return ReadColor();
				if(simpleKind == 4)
					return ReadPoint();
				return null;
			}
			if(kind == 4)
				return RestoreArray(data as Array,flags);
			bool status;
			long typeIndex;
			Type t = ResolveType(data,name,out status,out typeIndex);
			if(t == null && data == null)
				return null;
			object res;
			// An object is reused if it already has the resolved type or the caller asked for the
			// existing instance. Components are created with createObjectHandler.
			if(data != null && (t == data.GetType() || (flags & ObjFlags.Existing) != 0)) {
				res = data;
			} else {
				EventHandler de = ((flags & ObjFlags.Component) != 0) ? createObjectHandler : null;
				res = SerializationHelpers.CreateSerializedObject(t,de,m_asm);
				if(res == null)
					res = original;
			}
			// Registering before the body is read lets references inside the body resolve to this
			// same instance.
			if(index != 0L)
				m_objects.SetObject(res,index);
			// Collection items come first, then a second kind byte chooses how the rest of the
			// body is read.
			if(kind == 2) {
				RestoreCollection(res,flags);
				kind = m_br.ReadByte();
			}
			switch(kind) {
				case 0:
					// The object reads its own fields by calling this reader's Serialize overloads
					// (false means loading).
					IPersistable p = res as IPersistable;
					if(p != null)
						p.Serialize(false,this);
					break;
				case 2:
					// Extra items are named 0, 2, 4 and so on, and this path returns before any
					// OnDeserialization callback.
					for(int e=0; m_br.ReadByte() != 0; e+=2) {
						object item = Serialize(e.ToString(cultureInfo),null,null,0);
						SerializationHelpers.TryAddToCollection(res,item);
					}
					return res;
			}
			// Runs after the body is fully read, so the object sees its restored state.
			IDeserializationCallback callback = res as IDeserializationCallback;
			if(callback != null)
				callback.OnDeserialization(null);
			return res;
		}
		private object Deserialize(object data,string name,TypeCode kind,bool readKind,ObjFlags flags) {
			// Array and collection elements read their own code here; collections pass a shared
			// code with readKind false.
			if(readKind)
				kind=(TypeCode)m_br.ReadInt16();
			if(kind==TypeCode.Object) {
				byte objKind=m_br.ReadByte();
				switch(objKind) {
					// The enum type comes first, then its underlying value with its own type code.
					case 0:
						bool status;
						long index;
						Type enumType=ResolveType(data,null,out status,out index);
						return Enum.ToObject(enumType,Deserialize(null,name,TypeCode.Empty,true,flags));
					case 1:
						// Flags 0 and index 0L mean the value is not registered as a shared
						// object.
						return Deserialize(data,null,0,0L);
					case 3:
						return RestoreArray(null,0);
					case 4:
						return ReadPoint();
					default:
						// All other object kinds take the full path, with back references and a
						// type lookup.
						return Serialize(name,data,null,flags);
				}
			}
			switch(kind)
			{
				case TypeCode.Empty :
					return null;
				case TypeCode.Single:
					return m_br.ReadSingle();
		
				case TypeCode.String:
					return m_br.ReadString();
		
				case TypeCode.Int32:
					return m_br.ReadInt32();
		
				case TypeCode.Int16:
					return m_br.ReadInt16();
		
				case TypeCode.Int64:
					return m_br.ReadInt64();
		
				case TypeCode.Boolean:
					return m_br.ReadBoolean();
		
				case TypeCode.Double:
					return m_br.ReadDouble();
					
				case TypeCode.Char: 
					return m_br.ReadChar();
		
				case TypeCode.Decimal:
					return m_br.ReadDecimal();
		
				case TypeCode.SByte:
					return m_br.ReadSByte();
		
				case TypeCode.Byte:
					return m_br.ReadByte();

				case TypeCode.UInt16:
					return m_br.ReadUInt16();
		
				case TypeCode.UInt32:
					return m_br.ReadUInt32();
		
				case TypeCode.UInt64:
					return m_br.ReadUInt64();

				case TypeCode.DateTime:
					double oav;

					// DateTime values are stored as a double and converted by DateConverter.
					oav = m_br.ReadDouble();

					return DateConverter.ToDateTime(oav);
			}
			// Type codes not listed here return null and read no bytes.
			return null;
		}
	}
}
