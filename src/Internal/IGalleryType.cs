/*
 * Declares the gallery drawing contract, which gives series count, properties, attribute lookup
 * and painting for a gallery number. IGalleryTypeEx adds resizing, activation, data conversion and
 * wizard validation. The file also holds flag enums and structs for paint marks, pane scaling and
 * percentage labels.
 */
using System;
using System.Drawing;
using System.Text;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Security.Permissions;

namespace DravoTec.NetIEClient.Internal
{
  public interface IGalleryType
  {
    int GetNumSeries(int nGallery);
    GalleryProp GetProperties(int nGallery);
    object GetAttr(int nGallery, GalleryAttribute nAttr, object objParam, PaintMarkBase pms);
    void Paint(int nGallery, PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint);
    void Reset();
  }

  public interface IGalleryTypeEx : IGalleryType
  {
    bool ScaleResize(int nGallery, IGraphicsEx gx, ref Rectangle pRect, bool printing);
    bool CanActivate(int nGallery, int nSeries);
    void Activate(int nGallery, bool bActivate, int nSeries, IDualData chartData);
    bool ConvertData(int nGallery);
    void OverrideWizardValidation(ValidationInfo validationInfo);
  }

  /// <summary>
  /// Members are single bits from 0x0001 to 0x0080, so NewBrush | NewPen is 0x0018.
  /// </summary>
  [Flags]
  public enum PaintMarkFlags
  {
    None					= 0x0000,
    InBetween				= 0x0001,
    UseXData				= 0x0002,
    NoHighlightAttr = 0x0004,
    NewBrush				= 0x0008,
    NewPen					= 0x0010,
    HighlightSeries	= 0x0020,
    HighlightPoint	= 0x0040,
    HighlightMarker	= 0x0080,
  }

  public struct PaneScaleInfo
  {
    public int seriesCount;
    public int depth;
    public int sideBySide;
    public Rectangle bounds;
  }

  /// <summary>
  /// A struct with public fields, so a copy has its own format string, count and size, but the
  /// StringBuilder and label collection references still point to the same objects.
  /// </summary>
  public struct PercLabelInfo
  {
    public StringBuilder m_sb;
		public	string			m_sFormat;
		public	ILabelCollection	m_pLabel;
		public	int				m_nLabelCount;
		public	Size			m_szSizeLabel;
  }

  /// <summary>
  /// Starts at 0x0020 and has no member for 0, so an empty set is default(ScaleFlags).
  /// </summary>
  [Flags]
  public enum ScaleFlags
  {
    EvenSpacing = 0x0020,
    Print = 0x0040,
    Floor = 0x0080,
    StackExpand = 0x0100,
    AutoLoaded = 0x0400,
    PersLoading = 0x0800,
    IgnoreInvalDraw = 0x1000,
    InvalidGallery      = 0x2000,
  }
}
