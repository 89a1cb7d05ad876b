using System;
using System.Drawing;
using System.ComponentModel;

namespace DravoTec.NetIEClient.Internal
{
    #region enum CommandPaintFlags
    /// <summary>
    /// Every member is a single bit from 0x0001 to 0x4000, with no combined members; test each with
    /// a mask.
    /// </summary>
    [Flags]
    public enum CommandPaintFlags
    {
        Horz		= 0x0001,
        List		= 0x0002,
        NoImage		= 0x0004,
        NoSelector	= 0x0008,
        NoListSel	= 0x0010,
        MenuBar		= 0x0020,
        NoCheck		= 0x0040,
        MenuFixes	= 0x0080,
        Text		= 0x0100,
        ComboEdit	= 0x0200,
        ForceOwnerDraw=  0x0400,
        Toolbar		= 0x0800,
        IndentText	= 0x1000,
        Combo		= 0x2000,
        ForceDisabled=0x4000
    }
    #endregion enum CommandPaintFlags


    #region enum BarFlags
    /// <summary>
    /// Flags for setting interactive panel behaviors.
    /// </summary>
    [Flags]
    public enum BarFlags
    {
        PaintBackground = 0x0001,
        AdornmentGrabber = 0x0002,
        SupportTitles = 0x0004,
        InteractiveOnly = 0x0008,
        InternalLine = 0x0010,
        Compact = 0x0020,
        CompactPaint = 0x0040,
        PlotAreaOnly = 0x0080,
        Resizeable = 0x0100,
        New = 0x0200,
        Print = 0x0400
    }
    #endregion enum BarFlags


    #region enum CommandMenuFlags
    [Flags]
    public enum CommandMenuFlags
    {
        None			= 0x0000,
        ExternalHandler = 0x0001,
        TopMenu			= 0x0002
    }
    #endregion enum CommandMenuFlags


    #region enum BarEvents
    /// <summary>
    /// Values are implicit, from Init 0 through VisibleChanged 11. Inserting a member shifts every
    /// later value.
    /// </summary>
    public enum BarEvent
    {
        Init,
        ChangeDock,
        ChangeClient,
        SizeChanged,
        BestSize,
        SetDoubleBuffer,
        ShowContextMenu,
        ParentVisible,
        PrepareGraphics,
        ChangeColors,
        Repaint,
        VisibleChanged
    }
    #endregion enum BarEvents


    #region enum ContainerFlags
    [Flags]
    public enum ContainerFlags
    {
        Designer	= 0x0001,
        Runtime		= 0x0002,
        Server		= 0x0004
    }
    #endregion enum ContainerFlags


    #region enum 3D Face
    /// <summary>
    /// Face has no zero member, so default(Face) prints as 0. The six faces sit at 0x10000 to
    /// 0x200000. All is 0x3F0000, which leaves out NoSideBorders, LeftBorder, RightBorder and
    /// NoShadows.
    /// </summary>
    [Flags]
    public enum Face
    {
        /// <summary>
        /// Front.
        /// </summary>
        Front			=0x010000,
        /// <summary>
        /// Back.
        /// </summary>
        Back			=0x020000,
        /// <summary>
        /// Right.
        /// </summary>
        Right			=0x040000,
        /// <summary>
        /// Left.
        /// </summary>
        Left			=0x080000,
        /// <summary>
        /// Top.
        /// </summary>
        Top				=0x100000,
        /// <summary>
        /// Bottom.
        /// </summary>
        Bottom			=0x200000,
        NoSideBorders	=0x1000000,
        LeftBorder		=0x2000000,
        RightBorder		=0x4000000,
        NoShadows		=0x8000000,
        /// <summary>
        /// All = Right,Left,Top,Bottom, Front, Back
        /// </summary>
        All				=(Right|Left|Top|Bottom|Front|Back),
        /// <summary>
        /// Sides = Right,Left,Front,Back (All without the Top and Bottom caps)
        /// </summary>
        Sides			=(Right|Left|Front|Back)
    }
    #endregion enum 3D Face


    #region enum DrawTextStyles
    /// <summary>
    /// DrawText flags.
    /// </summary>
    [Flags]
    public enum DrawTextStyles
    {
        /// <summary>
        /// The bits start at 0x0100, so the low byte stays zero in every combination.
        /// </summary>
        None			= 0,
        SingleLine		= 0x0100,
        NoClipping		= 0x0200,
        WordBreak		= 0x0400,
        RightAlignBug	= 0x0800,
        RichText		= 0x1000
    }
    #endregion enum DrawTextStyle


    #region enum Flag3D
    /// <summary>
    /// Represents internal 3D flags.
    /// </summary>
    [Flags]
    public enum Flag3D
    {
        None					=0x0000,
        InternalBorder			=0x0001,
        PaintSides				=0x0002,
        PieHole					=0x0004,
        Horizontal				=0x0008,
        CubeExactBorder			=0x0010,
        NoShadow				=0x0020
    }
    #endregion enum Flag3D


    #region enum GalleryAttribute
    /// <summary>
    /// Represents gallery attribute types used by the function NextGalleryAttribute.
    /// </summary>
    public enum GalleryAttribute
    {
        /// <summary>
        /// Dynamic series count.
        /// </summary>
        DynamicSeries=0,
        /// <summary>
        /// Values run from 0 to 10 without gaps.
        /// </summary>
        DesignObject=1,
        Reset=2,
        GalleryBitmap=3,
        NumTypes=  4,
        InfoString = 5,
        GalleryStrings=6,
        /// <summary>
        /// Highlight support.
        /// </summary>
        Highlight=7,
        NumSeriesPaint =8,
        DesignString=9,
        DynamicSeriesOnMainGallery =10
    }
    #endregion enum GalleryAttribute


    #region enum GetInfoStringFlag
    /// <summary>
    /// To be used with IGallery.GetInfoString.
    /// </summary>
    [Flags]
    public enum GetInfoStringFlag
    {
        None			=0x00,
        /// <summary>
        /// Get pre-defined title.
        /// </summary>
        Title			=0x01,
        /// <summary>
        /// Get pre-defined url.
        /// </summary>
        Url				=0x02,
        /// <summary>
        /// Replaces '\n' by '&lt;BR&gt;'.
        /// </summary>
        EncodeNewLine	=0x0010,
        /// <summary>
        /// Replaces space by '%20'.
        /// </summary>
        EncodeWhite		=0x0020,
        EncodeChar		=0x0040,
        /// <summary>
        /// Encodes the symbols: '&gt;' '&lt;';
        /// </summary>
        EncodeTag		=0x0080
    }
    #endregion enum GetInfoStringFlag


    #region enum GalleryProp
    /// <summary>
    /// Gallery properties to use with IGallery.GetProp.
    /// </summary>
    [Flags]
    public enum GalleryProp : long
    {
        /// <summary>
        /// The underlying type is long because NoCrossTab (0x80000000) does not fit in a signed
        /// int. A cast to int turns that bit into a negative value, or throws in a checked context.
        /// Bit 0x8000 has no member.
        /// </summary>
        None=0, OneSeries=1, NeedPen=2, Connected=4, MustCluster=8, Stacked=16, Horz=32, Marker=64,
        SideBySide=128, NoDetect=256, XY=512, Centered=1024, Cylinder=2048, Axis=0x1000,
        No3D=0x2000, No3DView=0x4000, NoMulti=0x10000, Percentage = 0x20000, UseIniValues= 0x40000,
        InfoString = 0x80000, NoClip =0x100000, AcumScale=0x200000, ConnectedZAxis =0x400000,
        NoCluster = 0x800000, ClipStraight = 0x1000000, ForcesZoom= 0x2000000, ForcePointLabel= 0x4000000,
        AcumSeries = 0x8000000, AlwaysHorz = 0x10000000, NoTransparency= 0x20000000, CustomLegend = 0x40000000,
        NoCrossTab = 0x80000000, Exclusive = 0x100000000, ARGB = 0x200000000
    }
    #endregion enum GalleryProp


    #region enum GalleryAttrFlag
    /// <summary>
    /// Specifies whether a gallery attribute should include Data (values), X or Ini properties.
    /// </summary>
    [Flags]
    public enum GalleryAttrFlag
    {
        /// <summary>
        /// Unused (0xff) covers the low byte, and XData and IniData sit above it, so the three
        /// masks never overlap.
        /// </summary>
        None	= 0,
        Unused	= 0xff,
        XData	= 0x0100,
        IniData	= 0x0200
    }
    #endregion enum GalleryAttrFlag


    #region enum AttachOperation
    public enum AttachOperation
    {
        PhysicalToLogical,
        LogicalToPhysical
    }
    #endregion enum AttachOperation


    #region enum AttributeCode
    /// <summary>
    /// Codes run from 0 to 43 without gaps; a new code takes 44 so that existing numbers stay the
    /// same.
    /// </summary>
    public enum AttributeCode
    {
        BarShape = 0,
        MarkerShape = 1,
        MarkerSize = 2,
        Picture = 3,
        Volume = 4,
        Line_Width = 5,
        Line_Style = 6,
        Border_Width = 7,
        Border_Style = 8,
        Border_Color = 9,
        PointLabels_Alignment = 10,
        PointLabels_Angle = 11,
        FillMode = 12,
        Border_Effect = 13,
        Color = 14,
        AlternateColor = 15,
        Link = 16,
        MarkerStep = 17,
        Stacked = 18,
        AxisY = 19,
        AxisX = 20,
        Gallery = 21,
        Pattern = 22,
        Visible = 23,
        Border_Visible = 24,
        PointLabels_Visible = 25,
        SeparateSlice = 26,
        PointLabels_TextColor = 27,
        PointLabels_BackColor = 28,
        PointLabels_BorderColor = 29,
        PointLabels_BorderWidth = 30,
        PointLabels_Font = 31,
        Tag = 32,
        Text = 33,
        Line_StartCap = 34,
        Line_EndCap = 35,
        Border_BetweenSegments = 36,
        MarkerFont = 37,
        PointLabels_LineAlignment = 38,
        PointLabels_Offset = 39,
        PointLabels_Format = 40,
        PointLabels_RichText = 41,
        Border_UseForLines = 42,
        DelayedMultiMask = 43
    }
    #endregion enum AttributeCode


    #region enum DataProviderFlags
    [Flags]
    public enum DataProviderFlags
    {
        None				= 0x0000,
        ColumnNames			= 0x0001,
        DelayReadToBind		= 0x0002,
        AllocHidden			= 0x0004,
        ChangedEvent		= 0x0008,
        RequiredDataSize	= 0x0010,
        NoAutoScale			= 0x0020,
        NoEvents			= 0x0040
    }
    #endregion enum DataProviderFlags


    #region enum HiliteFlags
    /// <summary>
    /// Flags to use with IBarContainer.SetHilite function.
    /// </summary>
    [Flags]
    public enum HiliteFlags
    {
        /// <summary>
        /// On and Off are separate bits, so a value can hold both. Pushed combines with either; for
        /// example, On | Pushed is 5.
        /// </summary>
        None	= 0,
        On		= 1,
        Off		= 2,
        Pushed	= 4
    }
    #endregion enum HiliteFlags
}



namespace DravoTec.NetIEClient.Internal
{
    #region enum AttributesFlags

    /// <summary>
    /// A list of Flags to be used when we need special behaviour.
    /// The flags can be combined.
    /// </summary>
    [Flags]
    public enum AttributesFlags
    {
        /// <summary>
        /// None is listed last but is still 0.
        /// </summary>
        UseBorderForLines = 0x0001,
        Show3D = 0x100,
        Horizontal=0x200,
        HideSeries = 0x2000,
        EachBar=0x10000,
        Cluster=0x20000,
        InternalBorder=0x2000000,
        NoBorders=0x4000000,
        None = 0
    }

    #endregion enum AttributesFlags
}


namespace DravoTec.NetIEClient.Galleries
{
    /// <summary>
    /// This enum is not [Flags], yet ShowLines to Clockwise are single bits. None2 (0x29) equals
    /// ShowLines | Closed | Clockwise. ToString on any other combination returns the number.
    /// </summary>
    internal enum GalleryKind
    {
        ShowLines=1,FillArea=2,Circular=4,Closed=8,Shadows=0x10,Clockwise=0x20,None2=0x29
    }
    /// <summary>
    /// Represents the different exploding modes available.
    /// </summary>
    public enum ExplodingMode
    {
        /// <summary>
        /// Disables exploding.
        /// </summary>
        None	= 0,
        /// <summary>
        /// All sections are exploded.
        /// </summary>
        All		= 1,
        /// <summary>
        /// Only first section is exploded.
        /// </summary>
        First	= 2,
        /// <summary>
        /// Only the last section is exploded.
        /// </summary>
        Last	= 3
    }
}
