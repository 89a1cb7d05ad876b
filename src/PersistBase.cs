/*
 * Holds the settings of a persistence pass behind plain properties: the persistence flags, the
 * file contents kind kept as an int, a file version, the culture and an optional object-creation
 * handler. OpenElement and CloseElement do nothing except OpenElement returning true, and
 * GetSystemType maps a TypeCode to a runtime type for the codes it supports.
 */
namespace DravoTec.NetIEClient;
using System.Globalization;
using DravoTec.NetIEClient.Internal;

internal class PersistBase
{
    protected const long DefaultFlagsValue = 0;

    protected const byte ValueOne = 1;
    protected const byte ValueZeroA = 0;
    protected const byte ValueZeroB = 0;
    protected const byte ValueOneB = 1;
    protected const byte ValueTwo = 2;
    protected const byte ValueThree = 3;
    protected const byte ZeroC = 0;
    protected const byte OneC = 1;
    protected const byte TwoC = 2;
    protected const byte ThreeC = 3;
    protected const byte FourC = 4;
    protected const byte FiveC = 5;
    protected const byte ZeroD = 0;
    protected const byte OneD = 1;
    protected const byte FourD = 4;

    protected PersFlags persFlags;
    /// <summary>
    /// Kept as an int and cast on every read and write of FileContents, so any integer round-trips
    /// even if it names no FileContents member.
    /// </summary>
    protected int fileContentsValue;
    protected int fileVersionValue;
    protected CultureInfo cultureInfo;
    protected System.EventHandler? createObjectHandler;

    public PersistBase()
    {
        // The Culture setter stores nothing, so this invariant culture is what Culture returns
        // unless a derived class assigns the field.
        this.cultureInfo = CultureInfo.InvariantCulture;
    }

    public PersFlags Flags
    {
        get => this.persFlags;
        set => this.persFlags = value;
    }

    public FileContents FileContents
    {
        get => (FileContents)this.fileContentsValue;
        set => this.fileContentsValue = (int)value;
    }

    public int FileVersion
    {
        get => this.fileVersionValue;
        set => this.fileVersionValue = value;
    }

    public CultureInfo Culture
    {
        get => this.cultureInfo;
        set
        {
        }
    }

    public System.EventHandler? CreateObjectDelegate
    {
        get => this.createObjectHandler;
        set => this.createObjectHandler = value;
    }

    /// <summary>
    /// Accepts any name and changes no state; CloseElement is empty as well, so the calls need not
    /// be paired.
    /// </summary>
    public bool OpenElement(string name)
    {
        return true;
    }

    public void CloseElement()
    {
    }

    // <summary>
    // Returns a type that matches the TypeCode.
    // </summary>
    protected static System.Type? GetSystemType(System.TypeCode typeCode)
    {
        // For example TypeCode.Int32 gives typeof(int), while SByte, the unsigned integer codes
        // and Single share the null branch with every unlisted code such as String or Object, so
        // callers must read null as unsupported.
        switch (typeCode)
        {
            default:
                return null;
            case System.TypeCode.Boolean:
                return typeof(bool);
            case System.TypeCode.Char:
                return typeof(char);
            case System.TypeCode.Byte:
                return typeof(byte);
            case System.TypeCode.SByte:
            case System.TypeCode.UInt16:
            case System.TypeCode.UInt32:
            case System.TypeCode.UInt64:
            case System.TypeCode.Single:
                return null;
            case System.TypeCode.Int16:
                return typeof(short);
            case System.TypeCode.Int32:
                return typeof(int);
            case System.TypeCode.Int64:
                return typeof(long);
            case System.TypeCode.Double:
                return typeof(double);
            case System.TypeCode.Decimal:
                return typeof(decimal);
            case System.TypeCode.DateTime:
                return typeof(System.DateTime);
        }
    }
}
