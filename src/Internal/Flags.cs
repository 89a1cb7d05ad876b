/*
 * Declares three flag enumerations whose members are single bits or unions of bits, so callers
 * combine values with | and test them with &.
 */
using System;

namespace DravoTec.NetIEClient.Internal
{
  [Flags]
  public enum MultiFlag : long
  {
    None                  = 0x0000000000,
    Shadow                = 0x0000000001,
    CylSides              = 0x0000000002,
    MarkerShape           = 0x0000000004,
    MarkerSize            = 0x0000000008,
    Picture               = 0x0000000010,
    Volume                = 0x0000000020,
    BorderWidth           = 0x0000000040,
    BorderStyle           = 0x0000000080,
    BorderColor           = 0x0000000100,
    PointLabelAlignment   = 0x0000000200,
    PointLabelAngle       = 0x0000000400,
    FillMode              = 0x0000000800,
    BorderEffect          = 0x0000001000,
    Color                 = 0x0000002000,
    BkColor               = 0x0000004000,
    Link                  = 0x0000008000,
    MarkerStep            = 0x0000010000,
    Stacked               = 0x0000020000,
    AxisY                 = 0x0000040000,
    Gallery               = 0x0000080000,
    Pattern               = 0x0000100000,
    Visible               = 0x0000200000,
    Border                = 0x0000400000,
    PointLabels           = 0x0000800000,
    SeparateSlice         = 0x0001000000,
    PointLabelTextColor   = 0x0002000000,
    PointLabelBackColor   = 0x0004000000,
    PointLabelBorderColor = 0x0008000000,
    PointLabelBorderWidth = 0x0010000000,
    PointLabelFont        = 0x0020000000,
    Tag                   = 0x0040000000,
    Text                  = 0x0080000000,
    AxisX                 = 0x0100000000,
    LineCap               = 0x0200000000,
    MarkerFont            = 0x0400000000,
    InternalBorder        = 0x1000000000,
    SeriesOrder           = 0x2000000000,
  }

  [Flags]
  public enum Outside
  {
    None       = 0x0000,
    Up         = 0x0001,
    Down       = 0x0002,
    /// <summary>
    /// Vertical is 3 and Horizontal is 12. So (value &amp; Outside.Vertical) != 0 is true when
    /// either Up or Down is set, while value == Outside.Vertical needs both.
    /// </summary>
    Vertical   = Up | Down,
    Left       = 0x0004,
    Right      = 0x0008,
    Horizontal = Left | Right,
  }

  [Flags]
  public enum UsedMargins
  {
    Left   = 0x0001,
    Top    = 0x0002,
    Right  = 0x0004,
    Bottom = 0x0008,
  }
}
