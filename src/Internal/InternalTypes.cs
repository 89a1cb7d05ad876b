/*
 * Declares internal enums for view mode, border sides, text styles, sort order, clip options,
 * toggle state and locale options. It also declares a struct that groups a resource set with a
 * memory stream and a binary reader.
 */
using System;
using System.IO;
using System.Resources;

namespace DravoTec.NetIEClient.Internal
{
  internal enum ViewMode
  {
    Normal  = 0,
    Compact = 1,
  }

  [Flags]
  internal enum BorderSides
  {
    Left  = 0x0001,
    Top   = 0x0002,
    Right = 0x0004,
  }

  /// <summary>
  /// Members are single bits, so Bold | Underline is 0x0005, and Highlighted and Dimmed can be set
  /// together.
  /// </summary>
  [Flags]
  internal enum TextStyles
  {
    Bold        = 0x0001,
    Italic      = 0x0002,
    Underline   = 0x0004,
    Strikeout   = 0x0008,
    Highlighted = 0x0010,
    Dimmed      = 0x0020,
  }

  internal enum SortOrder
  {
    None       = 0,
    Ascending  = 1,
    Descending = 2,
    Custom     = 3,
  }

  /// <summary>
  /// A struct whose fields are all references, so a copy shares the same ResourceSet, MemoryStream
  /// and BinaryReader objects.
  /// </summary>
  internal struct ResourceStreamInfo
  {
    internal ResourceSet Resources;
    internal MemoryStream Stream;
    internal BinaryReader Reader;
  }

  [Flags]
  internal enum ClipOptions
  {
    Clip     = 0x0001,
    Shadow   = 0x0002,
    Outline  = 0x0004,
    Fill     = 0x0008,
    Gradient = 0x0010,
  }

  internal enum ToggleState
  {
    Off = 0,
    On  = 1,
  }

  /// <summary>
  /// Carries no Flags attribute and is passed by ref to IResourceLookup.GetLicenseKey, which can
  /// change the caller's value.
  /// </summary>
  internal enum LocaleOptions
  {
    Option1  = 0x00000001,
    Option2  = 0x00000002,
    Option3  = 0x00000004,
    Option4  = 0x00000008,
    Option5  = 0x00000010,
    Option6  = 0x00000020,
    Option7  = 0x00000040,
    Option8  = 0x00000080,
    Option9  = 0x00000100,
    Option10 = 0x00000200,
    Option11 = 0x00000400,
    Option12 = 0x00000800,
    Option13 = 0x00001000,
    Option14 = 0x00002000,
    Option15 = 0x00004000,
    Option16 = 0x00008000,
    Option17 = 0x00010000,
    Option18 = 0x00020000,
    Option19 = 0x00040000,
    Option20 = 0x00080000,
    Option21 = 0x00100000,
    Option22 = 0x40000000,
    Option23 = 0x01000000,
    Option24 = 0x02000000,
    Option25 = 0x08000000,
    Option26 = 0x10000000,
    Option27 = 0x20000000,
    Option28 = 0x40000000,
    Option29 = 0x00100000,
    Option30 = 0x00100000,
    Option31 = 0x00200000,
    Option32 = 0x00300000,
    Option33 = 0x00400000,
    Option34 = 0x00500000,
    Option35 = 0x00600000,
    Option36 = 0x00700000,
    Option37 = 0x00800000,
    Option38 = 0x00900000,
    Option39 = 0x00A00000,
    Option40 = 0x00B00000,
    Option41 = 0x00C00000,
  }
}
