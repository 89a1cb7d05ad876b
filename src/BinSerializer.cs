/*
 * Writes an object graph to a stream as compact binary through one BinaryWriter, with no field
 * names: a reader must consume values in exactly the order they were written. Start writes the
 * header and records the root assembly, so it must come before type records are written. Objects
 * pass through TestObject, which writes an ObjectIDGenerator id so each object's body appears only
 * on first sight. SerializeObject and SerializeValue pick one-byte kind tags, write type records
 * through SerializeType, and hand bodies to list enumeration, array writing, or the object's own
 * IPersistable.Serialize, which calls back into this class. ObjectIdTable maps ids back to
 * objects.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace DravoTec.NetIEClient
{
    // binary serializer

    internal sealed class BinarySerializer : PersistBase, Internal.IPersistBase
    {
        /// <summary>
        /// Every byte goes through this writer over the stream given to the constructor;
        /// BinaryWriter writes numbers little-endian.
        /// </summary>
        private readonly BinaryWriter writer;
        /// <summary>
        /// One generator numbers objects, types and assemblies alike, so all three share a single
        /// id space and a first sighting of any of them triggers its full record.
        /// </summary>
        private readonly ObjectIDGenerator id;
        /// <summary>
        /// Assembly of the serializer passed to Start; types from it are written with an empty
        /// assembly name. The local of the same name in SerializeType shadows it, hence
        /// this.rootAsm there.
        /// </summary>
        private Assembly rootAsm;


        public BinarySerializer(Stream output)
        {
            writer = new BinaryWriter(output);
            id = new ObjectIDGenerator();
            // Sets Adornments in the persFlags inherited from PersistBase, so GetName passes true
            // to SerializationHelpers.GetAssemblyName unless the flag is cleared later.
            persFlags |= Internal.PersFlags.Adornments;
        }

        private string GetName(Assembly asm)
        {
            return SerializationHelpers.GetAssemblyName(asm, (persFlags & Internal.PersFlags.Adornments) != 0);
        }

        /// <summary>
        /// The name and default are ignored here and in the other primitive overloads; the value is
        /// always written, a bool as one byte.
        /// </summary>
        public bool Serialize(string name, ref bool value, bool defValue)
        {
            writer.Write(value);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref int value, int defValue)
        {
            writer.Write(value);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref short value, short defValue)
        {
            writer.Write(value);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref double value, double defValue)
        {
            writer.Write(value);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref float value, float defValue)
        {
            writer.Write(value);
            return true;
        }

        /// <summary>
        /// A marker byte separates null from empty: null writes 0 only, otherwise 1 then
        /// BinaryWriter's length-prefixed string, so "" becomes bytes 1, 0.
        /// </summary>
        public bool Serialize(string name, ref string value)
        {
            if (value == null)
                writer.Write((byte)0);
            else
            {
                writer.Write((byte)1);
                writer.Write(value);
            }
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref Color value)
        {
            // Two 1 bytes always lead, then a short: -2 for empty, the KnownColor value for system
            // colors, or -1 plus A, R, G, B bytes. Color.Red is not a system color, so it is
            // written as -1, 255, 255, 0, 0.
            writer.Write((byte)1);
            writer.Write((byte)1);
            if (value.IsEmpty)
            {
                writer.Write((short)-2);
            }
            else if (value.IsSystemColor)
            {
                writer.Write((short)value.ToKnownColor());
            }
            else
            {
                writer.Write((short)-1);
                writer.Write((byte)value.A);
                writer.Write((byte)value.R);
                writer.Write((byte)value.G);
                writer.Write((byte)value.B);
            }
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref System.Drawing.Point value)
        {
            // X then Y, four bytes each.
            writer.Write((int)value.X);
            writer.Write((int)value.Y);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref Image value)
        {
            // Written as an int length followed by the encoded bytes; null writes length 0 and
            // nothing more.
            if (value != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    try
                    {
                        // Tries the image's own format first and falls back to PNG when saving
                        // throws ArgumentException or COMException.
                        value.Save(ms, value.RawFormat);
                    }
                    catch (ArgumentException)
                    {
                        value.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        value.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    byte[] content = ms.ToArray();
                    writer.Write(content.Length);
                    writer.Write(content);
                }
            }
            else
            {
                writer.Write((int)0);
            }
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref Font value)
        {
            // TestObject writes the id; the body (an int 1, the name, the point size, the style)
            // follows only on the first sighting, so repeats and null cost just the id.
            if (TestObject(value))
            {
                FontStyle style = value.Style;
                string fontName = value.Name;
                int v = 1;
                ((Internal.IPersistBase)this).Serialize(name, ref v, 1);
                Serialize(name, ref fontName);
                float sizeInPoints = value.SizeInPoints;
                ((Internal.IPersistBase)this).Serialize(name, ref sizeInPoints, 8f);
                SerializeEnum(name, style, FontStyle.Regular);
            }
            return true;
        }

        /// <summary>
        /// Width follows the enum's underlying type: int-backed enums take four bytes, all others
        /// eight as a long. FontStyle.Bold is written as the int 1. The default is ignored and the
        /// value returned unchanged.
        /// </summary>
        public Enum SerializeEnum(string name, Enum e, Enum defValue)
        {
            if (Enum.GetUnderlyingType(e.GetType()) == typeof(int))
                writer.Write((int)Convert.ToInt32(e, cultureInfo));
            else
                writer.Write((long)Convert.ToInt64(e, cultureInfo));
            return e;
        }

        Enum Internal.IPersistBase.Serialize(string name, Enum e, Enum defValue)
        {
            return SerializeEnum(name, e, defValue);
        }

        /// <summary>
        /// A non-null objectName adds Adornments, which makes SerializeType stop after its flag
        /// byte, so named objects carry no type name. The object is returned as given.
        /// </summary>
        public object Serialize(string name, object obj, string objectName, Internal.ObjFlags flags)
        {
            if (TestObject(obj))
            {
                if (objectName != null)
                    flags |= Internal.ObjFlags.Adornments;
                SerializeObject(obj, flags);
            }
            return obj;
        }

        /// <summary>
        /// Header layout: productName as raw chars with no length prefix (a reader must know its
        /// length), a ushort 0, an int 0, the root assembly name, then the serializer type's
        /// namespace, empty for the global namespace. The flags argument is not used.
        /// </summary>
        public bool Start(object serializer, string productName, Internal.PersFlags flags)
        {
            ushort tag = 0;
            int version = 0;
            string @namespace;
            writer.Write(productName.ToCharArray());
            writer.Write(tag);
            writer.Write(version);
            Type type = serializer.GetType();
            rootAsm = type.Assembly;
            writer.Write(GetName(rootAsm));
            @namespace = type.Namespace;
            if (@namespace == null)
                @namespace = String.Empty;
            writer.Write(@namespace);
            return true;
        }

        public void Dispose()
        {
            writer.Flush();
        }

        /// <summary>
        /// Accepts every name.
        /// </summary>
        public bool CanSerialize(string s)
        {
            return true;
        }

        /// <summary>
        /// Null writes a long 0 and returns false. ObjectIDGenerator ids start at 1 and compare by
        /// reference, so 0 unambiguously means null; true is returned only on first sight, telling
        /// the caller to write the body.
        /// </summary>
        private bool TestObject(object obj)
        {
            if (obj == null)
            {
                writer.Write((long)0);
                return false;
            }
            long oid;
            bool firstTime;
            oid = id.GetId(obj, out firstTime);
            writer.Write(oid);
            return firstTime;
        }

        /// <summary>
        /// Record layout: long id, then a bool; when the type was seen before or Adornments is set,
        /// the record ends there. Otherwise the assembly id, the assembly name on its first
        /// sighting (empty for the root assembly), the namespace and the rest of FullName follow.
        /// Returns whether this was the type's first sighting.
        /// </summary>
        private bool SerializeType(Type type, out long oid, Internal.ObjFlags flags)
        {
            bool rootType = false, rootAsm = false;
            oid = id.GetId(type, out rootType);
            writer.Write((long)oid);
            if (oid == 0)
                return true;
            rootAsm = ((flags & Internal.ObjFlags.Adornments) == 0);
            writer.Write(rootAsm);
            if (!rootType || !rootAsm)
                return rootType;
            Assembly asm = type.Assembly;
            bool firstAsm;
            long asmId = id.GetId(asm, out firstAsm);
            writer.Write(asmId);
            if (firstAsm)
            {
                if (asm != this.rootAsm)
                {                                        // can save some space by not writing asm name if same as root
                    writer.Write(GetName(asm));
                }
                else
                {
                    writer.Write(String.Empty);
                }
            }
            string ns = type.Namespace;
            if (ns == null)
                ns = String.Empty;
            writer.Write(ns);
            // For My.Ns.Foo+Bar the namespace "My.Ns" has length 5, so the remainder written is
            // ".Foo+Bar", leading dot included.
            string typeName = type.FullName.Substring(ns.Length);
            writer.Write(typeName);
            return rootType;
        }

        /// <summary>
        /// Flags 0 means a full record on first sight.
        /// </summary>
        private bool SerializeType(Type type)
        {
            long oid;
            return SerializeType(type, out oid, 0);
        }

        /// <summary>
        /// Writes nothing for objects that are not IEnumerable. The element type code comes from an
        /// int indexer named Item, falling back to Object; it is written once, then each element is
        /// preceded by byte 1 and the list ends with byte 0.
        /// </summary>
        private void SerializeProperties(Type type, object o)
        {
            IEnumerable enumerator = o as IEnumerable;
            Internal.IListPersist iListPersist = o as Internal.IListPersist;
            if (enumerator == null)
                return;
            TypeCode typeCode;
            Type propType;
            PropertyInfo item = type.GetProperty("Item", new Type[] { typeof(int) });
            if (item != null)
            {
                propType = item.PropertyType;
                typeCode = Type.GetTypeCode(propType);
            }
            else
            {
                propType = null;
                typeCode = TypeCode.Object;
            }
            writer.Write((short)typeCode);
            IEnumerator e = enumerator.GetEnumerator();
            using (e as IDisposable)
            {
                while (e.MoveNext())
                {
                    object current = e.Current;
                    writer.Write((byte)1);
                    object v = current;
                    bool writeValue = true;
                    if (iListPersist != null)
                    {
                        int[] i;
                        // For IListPersist lists each element is mapped to an index array and a
                        // value; the array is written as an object (id then body), and a null
                        // index array leaves out the value.
                        iListPersist.EnumeratedItemToIndex(current, out i, out v);
                        Serialize(null, i, null, Internal.ObjFlags.Array);
                        if (i == null)
                            writeValue = false;
                    }
                    if (writeValue)
                        SerializeValue(v, propType, null, false);
                }
            }
            writer.Write((byte)0);
        }

        /// <summary>
        /// Layout: a bool for element type, then the element type code and, for Object elements, a
        /// type record; an int 1; the length of the first dimension, held in the variable named
        /// rank. int[]{5, 7} becomes true, 9, 1, 2, 5, 7.
        /// </summary>
        private void SerializeArray(Type type, object o)
        {
            Array array = (Array)o;
            bool hasElementType = type.HasElementType;
            writer.Write(hasElementType);
            Type elementType;
            TypeCode typeCode;
            if (hasElementType)
            {
                elementType = type.GetElementType();
                typeCode = Type.GetTypeCode(elementType);
                writer.Write((short)typeCode);
                if (typeCode == TypeCode.Object)
                    SerializeType(elementType);
            }
            else
            {
                elementType = null;
                typeCode = TypeCode.Object;
            }
            int rank = 1;
            writer.Write(rank);
            rank = array.GetLength(0);
            writer.Write(rank);
            int i;
            if (typeCode == System.TypeCode.Int32)
            {
                int[] s0 = (int[])o;
                for (i = 0; i < rank; i++)
                    writer.Write((int)s0[i]);
            }
            else if (typeCode == System.TypeCode.Double)
            {
                double[] s0 = (double[])o;
                for (i = 0; i < rank; i++)
                    writer.Write((double)s0[i]);
            }
            else
            {
                // Other elements go through SerializeValue, with a type code per element when the
                // array type has an element type.
                IEnumerator e = array.GetEnumerator();
                using (e as IDisposable)
                {
                    while (e.MoveNext())
                    {
                        object value = e.Current;
                        SerializeValue(value, elementType, null, hasElementType);
                    }
                }
            }
        }

        /// <summary>
        /// Kind bytes: 2 starts a list (type record, elements), 4 an array, 0 an IPersistable (type
        /// record unless the list branch already wrote it, then its own fields), 3 closes a list
        /// that is not persistable, 5 marks an object with no body.
        /// </summary>
        private void SerializeObject(object objx, Internal.ObjFlags flags)
        {
            Type type = objx.GetType();
            bool typeWritten = false;
            long oid;
            if ((flags & Internal.ObjFlags.IList) != 0)
            {
                writer.Write((byte)2);
                SerializeType(type, out oid, flags);
                typeWritten = true;
                SerializeProperties(type, objx);
            }
            if ((flags & Internal.ObjFlags.Array) != 0)
            {
                writer.Write((byte)4);
                SerializeArray(type, objx);
                return;
            }
            Internal.IPersistable persist = objx as Internal.IPersistable;
            if (persist != null)
            {
                writer.Write((byte)0);
                if (!typeWritten)
                    SerializeType(type, out oid, flags);
                // The object writes its fields by calling this class's Serialize overloads, so its
                // member order defines the format.
                persist.Serialize(true, this);
            }
            else if ((flags & Internal.ObjFlags.IList) != 0)
                writer.Write((byte)3);
            else
                writer.Write((byte)5);
        }

        /// <summary>
        /// With structAsObj, a short type code comes first. Object values then get a tag: 0 enum, 1
        /// Color or other struct, 4 Point, 3 array, 2 reference.
        /// </summary>
        private void SerializeValue(object objValue, Type type, string objectName, bool structAsObj)
        {
            TypeCode tc;
            if (objValue == null)
                tc = TypeCode.Empty;
            else
            {
                if (type == null)
                    type = objValue.GetType();
                tc = Type.GetTypeCode(type);
            }
            if (structAsObj)
                writer.Write((short)tc);
            if (tc == TypeCode.Object)
            {
                if (type.IsEnum)
                {
                    writer.Write((byte)0);
                    SerializeType(type);
                    // structAsObj is passed on, so an enum element of an object[] writes 1
                    // (Object), 0, the type record, then 9 (Int32) and the int value.
                    SerializeValue(objValue, Enum.GetUnderlyingType(type), objectName, structAsObj);
                    return;
                }
                if (type.IsValueType)
                {
                    if (objValue is Color)
                    {
                        Color col = (Color)objValue;
                        // Together with the two bytes written by the Color overload, a Color value
                        // here starts with three 1 bytes before its short.
                        writer.Write((byte)1);
                        ((Internal.IPersistBase)this).Serialize(objectName, ref col);
                        return;
                    }
                    if (objValue is System.Drawing.Point)
                    {
                        System.Drawing.Point pt = (System.Drawing.Point)objValue;
                        writer.Write((byte)4);
                        writer.Write((int)pt.X);
                        writer.Write((int)pt.Y);
                        return;
                    }
                    writer.Write((byte)1);
                    SerializeObject(objValue, 0);
                    return;
                }
                if (type.IsArray)
                {
                    writer.Write((byte)3);
                    SerializeArray(type, objValue);
                }
                else
                {
                    writer.Write((byte)2);
                    // References go through the id check, so shared objects are written once.
                    Serialize(objectName, objValue, null, 0);
                }
                return;
            }
            switch (tc)
            {
                // Empty, Object and DBNull write nothing beyond any type code; null values always
                // land in Empty.
                case TypeCode.Empty:
                    break;
                case TypeCode.Object:
                    break;
                case TypeCode.DBNull:
                    break;
                case TypeCode.Boolean:
                    writer.Write((Boolean)objValue);
                    break;
                case TypeCode.Char:
                    writer.Write((Char)objValue);
                    break;
                case TypeCode.SByte:
                    writer.Write((sbyte)objValue);
                    break;
                case TypeCode.Byte:
                    writer.Write((Byte)objValue);
                    break;
                case TypeCode.Int16:
                    writer.Write((Int16)objValue);
                    break;
                case TypeCode.UInt16:
                    writer.Write((UInt16)objValue);
                    break;
                case TypeCode.Int32:
                    writer.Write((Int32)objValue);
                    break;
                case TypeCode.UInt32:
                    writer.Write((UInt32)objValue);
                    break;
                case TypeCode.Int64:
                    writer.Write((Int64)objValue);
                    break;
                case TypeCode.UInt64:
                    writer.Write((UInt64)objValue);
                    break;
                case TypeCode.Single:
                    writer.Write((Single)objValue);
                    break;
                case TypeCode.Double:
                    writer.Write((Double)objValue);
                    break;
                case TypeCode.Decimal:
                    writer.Write((decimal)objValue);
                    break;
                case TypeCode.DateTime:
                    DateTime dt = (DateTime)objValue;
                    // Stored as whatever Internal.DateConverter.ToOADate returns for the date.
                    writer.Write(Internal.DateConverter.ToOADate(dt));
                    break;
                case TypeCode.String:
                    writer.Write((String)objValue);
                    break;
            }
        }
    }

    /// <summary>
    /// Maps ids back to objects; GetObject returns null for unknown ids and SetObject overwrites an
    /// existing id.
    /// </summary>
    internal sealed class ObjectIdTable
    {
        private readonly Dictionary<long, object> objs;

        public ObjectIdTable()
        {
            objs = new Dictionary<long, object>();
        }

        public object GetObject(long id)
        {
            object obj;
            objs.TryGetValue(id, out obj);
            return obj;
        }

        public void SetObject(object obj, long id)
        {
            objs[id] = obj;
        }
    }
}
