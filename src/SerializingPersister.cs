/*
 * Walks an object graph through IPersistBase without storing or reading any data. The scalar,
 * color, point and font overloads overwrite the argument with the default or an empty value. The
 * object overload records each visited instance in an ObjectIdTable keyed by its identity hash,
 * descends into enumerables when flag bit 4 is set, and lets IPersistable objects walk their
 * members back through this same instance, so registrations carry across calls.
 */
namespace DravoTec.NetIEClient;

using System;
using System.Drawing;
using System.Globalization;
using DravoTec.NetIEClient.Internal;

internal sealed class SerializingPersister : IPersistBase
{
    private PersFlags persFlags;
    private FileContents fileContents;
    private int fileVersion;
    private CultureInfo culture;

    // A storage of all known objects.
    private ObjectIdTable objectTable;

    /// <summary>
    /// The flags given here decide the string overload's behaviour, and the object table starts
    /// empty for each new persister.
    /// </summary>
    internal SerializingPersister(PersFlags flags)
    {
        this.culture = CultureInfo.InvariantCulture;
        this.persFlags = flags;
        this.objectTable = new ObjectIdTable();
    }

    public bool Serialize(string name, ref bool value, bool defaultValue)
    {
        // The incoming value is discarded: value 5 with default 0 leaves 0 and returns true; the
        // int, short, double and float overloads below do the same.
        value = defaultValue;
        return true;
    }

    bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
    {
        value = defaultValue;
        return true;
    }

    bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
    {
        value = defaultValue;
        return true;
    }

    bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
    {
        value = defaultValue;
        return true;
    }

    bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
    {
        value = defaultValue;
        return true;
    }

    public bool Serialize(string name, ref string? value)
    {
        // When the Load bit is clear the string becomes null; with Load set the caller's string is
        // left as passed.
        if ((PersFlags.Load & this.persFlags) == PersFlags.Default)
        {
            value = null;
        }

        return true;
    }

    bool IPersistBase.Serialize(string name, ref Color value)
    {
        value = Color.Empty;
        return true;
    }

    bool IPersistBase.Serialize(string name, ref Point value)
    {
        value = Point.Empty;
        return true;
    }

    bool IPersistBase.Serialize(string name, ref Font? value)
    {
        value = null!;
        return true;
    }

    bool IPersistBase.Serialize(string name, ref Image? value)
    {
        // Unlike the other overloads, the image reference is left unchanged.
        return true;
    }

    public Enum? SerializeEnum(string name, Enum? value, Enum? defaultValue)
    {
        return defaultValue;
    }

    Enum IPersistBase.Serialize(string name, Enum? value, Enum? defaultValue)
    {
        return this.SerializeEnum(name, value, defaultValue)!;
    }

    public object? Serialize(string name, object? value, string typeName, ObjFlags flags)
    {
        if (value == null)
        {
            return null;
        }

        // An object that is already known is returned as it is, without walking it again.
        object? obj = objectTable.GetObject(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(value));
        // Distinct objects can share an identity hash, so ReferenceEquals confirms the hit is this
        // very instance before skipping it.
        if (obj != null && ReferenceEquals(obj, value))
        {
            return obj;
        }

        // Elements are visited with flags 0 and a null type name, so collections nested inside
        // them are not expanded again.
        if (((int)flags & 4) != 0)
        {
            if (value is System.Collections.IEnumerable enumerable)
            {
                foreach (object? obj2 in enumerable)
                {
                    Serialize(name, obj2, null!, 0);
                }
            }
        }

        // Registered after its elements but before its own members, so a member leading back to
        // this object can meet the early return above.
        objectTable.SetObject(value, System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(value));

        if (value is IPersistable serializer)
        {
            serializer.Serialize(false, this);
        }

        return value;
    }

    PersFlags IPersistBase.Flags
    {
        get => persFlags;
        set => persFlags = value;
    }

    FileContents IPersistBase.FileContents
    {
        get => fileContents;
        set => fileContents = value;
    }

    int IPersistBase.FileVersion
    {
        get => fileVersion;
        set => fileVersion = value;
    }

    CultureInfo IPersistBase.Culture
    {
        get => culture;
        set
        {
        }
    }

    // Sets the file contents to read, e.g. FileContents.All for a full reset.
    internal void SetFlag(int contents)
    {
        fileContents = (FileContents)contents;
    }

    public bool Start(object? target, string? name, DravoTec.NetIEClient.Internal.PersFlags flags)
    {
        return true;
    }

    public void Dispose()
    {
    }

    public bool CanSerialize(string name)
    {
        return true;
    }

    EventHandler? IPersistBase.CreateObjectDelegate
    {
        // Reports no handler and ignores assignments, so no creation hook runs.
        get => null;
        set
        {
        }
    }

    public bool OpenElement(string name)
    {
        return true;
    }

    public void CloseElement()
    {
    }
}
