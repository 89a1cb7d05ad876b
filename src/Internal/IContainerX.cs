/*
 * Declares what a chart container offers its extensions and galleries. This covers graphics
 * creation and invalidation, fonts and palettes, binary persistence readers and writers, and the
 * command collection. It also covers dockable bar management, hyperlink navigation, licensing,
 * frame access, and gallery and attribute lookup.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;

namespace DravoTec.NetIEClient.Internal
{
	public interface IContainerX
	{
    // General interfaces
    System.Drawing.Graphics CreateGraphics();
    void Invalidate(System.Drawing.Rectangle r);
    object Window
    {
      get;
    }
    System.Drawing.Font DefaultFont();
    System.Drawing.Color[] GetPaletteColors();
    ContainerFlags Flags
    {
      get;
    }
    /// <summary>
    /// CreateBinaryReader and CreateBinaryWriter each take a Stream and return the same
    /// IPersistBase type.
    /// </summary>
    IPersistBase CreateBinaryReader(System.IO.Stream stream);
    IPersistBase CreateBinaryWriter(System.IO.Stream stream);

    // Interfaces for Extensions
    CommandCollection Commands
    {
      get;
    }
    string[] PaletteNames
    {
      get;
      set;
    }
    /// <summary>
    /// The two int and two double coordinates are passed by ref, so the container can adjust the
    /// caller's values in place.
    /// </summary>
    bool SolveAttach(AttachOperation operation, ref int x, ref int y, ref double dx, ref double dy);
    void AddBar(IDockableBar bar, bool known);
    void RemoveBar(IDockableBar bar);
    void NavigateToHyperlink(Internal.ILink link, bool displayOnly);
    ILicense License
    {
      get;
    }
    IFrame Frame
    {
      get;
    }

    // Interfaces for Gallery
    IGalleryType GetGalleryObj(Gallery nGallery);
    void SetDirty();
    Rectangle PlotArea
    {
      get;
    }
    AttributesBase GetAttributesBase(int series, int point, object pointAttrib);
    bool ValidateSeriesGallery
    {
      get;
      set;
    }
    /// <summary>
    /// Returns a LicenseTypes value and reports an error string through the out parameter.
    /// </summary>
    LicenseTypes CheckExtension(string name, out string error);
  }

  [Flags]
  public enum LicenseTypes
  {
    Invalid = 0x0001,
    Trial   = 0x0002,
    Local   = 0x0004,
    Expired = 0x0008,
  }
}
