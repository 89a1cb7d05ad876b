using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Security.Policy;
using System.Security.Cryptography;
using Microsoft.Win32;

using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Adornments;
using DravoTec.NetIEClient.DataProviders;
using DravoTec.NetIEClient.Galleries;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;
using System.ComponentModel.Design;
using SD = System.Drawing;
using System.Runtime.Serialization;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Off is 0, so default(ToggleState) is Off.
    /// </summary>
    internal enum ToggleState
    {
        Off, On
    }
    [Flags()]
    internal enum ExportOptions
    {
        /// <summary>
        /// Flag0 is 0, so HasFlag(Flag0) is always true; only the other bits can be tested.
        /// </summary>
        Flag0 = 0x0, Flag1 = 0x1, Flag2 = 0x2, Flag3 = 0x4, Flag4 = 0x8
    }
}

namespace DravoTec.NetIEClient
{
    internal interface IHighlightListener
    {
        void OnHighlightChanged( object sender, DravoTec.NetIEClient.Internal.Highlight.HighlightEventArgs e );
    }
    internal interface IPointFormatter
    {
        string FormatPoint( SD.Point point );
        bool IsReady();
    }
    internal interface IHitTestHandler
    {
        void HandleHitDown( HitTestEventArgs e );
        void HandleHitMove( HitTestEventArgs e );
        void HandleHitUp( HitTestEventArgs e );
        void HandleHitClick( HitTestEventArgs e );
        void HandleHitDoubleClick( HitTestEventArgs e );
    }
}

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Represents the file formats that the control can input / output.
    /// </summary>
    public enum FileFormat
    {
        /// <summary>
        /// no longer supported since 4.0
        /// </summary>
        Binary = 0,
        /// <summary>
        /// no longer supported since 4.0
        /// </summary>
        BinaryTemplate = 1,
        /// <summary>
        /// Xml format
        /// </summary>
        Xml = 2,
        /// <summary>
        /// Text (csv) format
        /// </summary>
        Text = 3,
        /// <summary>
        /// Raw bitmap format (tif)
        /// </summary>
        Bitmap = 4,
        /// <summary>
        /// Values 0 to 8 are consecutive, and External keeps 8 as the last value.
        /// </summary>
        Metafile = 5,
        /// <summary>
        /// Jpeg picture
        /// </summary>
        Jpeg = 6,
        /// <summary>
        /// Png picture
        /// </summary>
        Png = 7,
        /// <summary>
        /// externally implemented via the IExportProvider interface in the assembly.
        /// Note that you can use implicitly specify one of the file formats above to use the default provider 
        /// implementation.
        /// You should set Chart.ExtensionFilename to the designated filename of your loadable assembly.
        /// </summary>
        External =8 // must be last
    }

    [Flags]
    internal enum DisplayFlags
    {
        Flag1 = 0x1, Flag2 = 0x2, Flag3 = 0x4, Flag4 = 0x8, Flag5 = 0x10, Flag6 = 0x20
    }
}

namespace DravoTec.NetIEClient
{
    [Flags]
    internal enum OptionFlags
    {
        /// <summary>
        /// Combined (0x14) is Bit2 | Bit4.
        /// </summary>
        Combined = 0x14, None = 0x0, Bit0 = 0x1, Bit1 = 0x2, Bit2 = 0x4, Bit3 = 0x8, Bit4 = 0x10
    }

	[Flags]
    internal enum ImageFlags
    {
        /// <summary>
        /// Option5 (0xE0) is Option2 | Option3 | Option4.
        /// </summary>
        Option1 = 0x1, Option2 =0x20, Option3 = 0x40, Option4 = 0x80, Option5 = (Option2|Option3| Option4),Option6=0x200,Option7=0x400,Option8= 0x800,
        Option9 = 0x10000, Option10 = 0x20000, Option11 = 0x40000, Option12 =0x100000, Option13=0x200000, Serializing=0x800000, Option15 =0x1000000,
        Option16 = 0x02000000, Option17 = 0x04000000, Option18 = 0x08000000, Option19 = 0x10000000
    }

    [Flags]
    internal enum RenderFlags
    {
        /// <summary>
        /// Primary and Option1 share 0x1, so ToString on 1 returns one of the two names.
        /// </summary>
        Option1 = 0x1, Option2 = 0x2, Option3 = 0x4, Option4 = 0x8, Option5 = 0x10, Option6 = 0x8000, Primary = 0x1
    }

    [Flags]
    internal enum PaintFlags
    {
        /// <summary>
        /// Value3 (0x3) is Value1 | Value2.
        /// </summary>
        Value1 = 0x1, Value2 = 0x2, Value3 = Value1 | Value2, Value4 = 0x100, Value5 = 0x200,
        Value6 = 0x400, Value7 = 0x800, Value8 = 0x1000, Value9 = 0x2000
    }

    /// <summary>
    /// Chart parts that Chart.ApplyChartFlags releases, or rebuilds with defaults when the chart
    /// is not being disposed.
    /// </summary>
    [Flags]
    internal enum LayoutFlags
    {
        Data = 0x1, AxisSections = 0x2, GridLines = 0x4, ConditionalAttributes = 0x8, Panes = 0x10, Option6 = 0x20,
        /// <summary>
        /// Option10 (0x180) is Texts | Titles.
        /// </summary>
        SeriesAttributes = 0x40, Texts = 0x80, Titles = 0x100, Option10 = Texts | Titles, Bars = 0x200,
        Extensions = 0x400, Commands = 0x800, Option14 = 0x1000, PointAttributes = 0x2000, Adornments = 0x4000,
        /// <summary>
        /// All (0x0FFFFFFF) covers every bit of Data to DataSourceSettings and more, so it acts as a
        /// mask.
        /// </summary>
        DataSourceSettings = 0x8000, All = 0x0FFFFFFF
    }

    /// <summary>
    /// The legend box's relayout state. There is no zero member, so default(TrackMode) is 0 and
    /// matches neither member.
    /// </summary>
    internal enum TrackMode
    {
        LayoutPending = 1, DockChanged = 2
    }

    /// <summary>
    /// The flags of the Win32 ScrollWindowEx call (SW_SCROLLCHILDREN, SW_INVALIDATE, SW_ERASE,
    /// SW_SMOOTHSCROLL), taken by AdornmentPainter.ScrollRectangle, which acts only on Invalidate.
    /// This enum is not [Flags] even though its values are single bits; SmoothScroll is 0x10,
    /// skipping 0x8.
    /// </summary>
    internal enum EditFlags
    {
        ScrollChildren = 0x1, Invalidate = 0x2, Erase = 0x4, SmoothScroll = 0x10
    }
}

namespace DravoTec.NetIEClient
{
    [Flags]
    internal enum RenderOptions
    {
        Item0 = 0x0000,
        Item1 = 0x0001,
        Item2 = 0x0002,
        Item3 = 0x0004,
        Item4 = 0x0010,
        Item5 = 0x0020,
        Item6 = 0x0040,
        Item7 = 0x0080,
        Item8 = 0x0100,
        Item9 = 0x0200,
        Item10 = 0x1000,
        Item11 = 0x2000,
        Item12 = 0x4000,
        /// <summary>
        /// Item13 (0xF000) covers Item10, Item11 and Item12 plus 0x8000. Item14 (0x3000) is Item10
        /// | Item11.
        /// </summary>
        Item13 = 0xF000,
        Item14 = Item10 | Item11
    };

	/// <summary>
	/// Not [Flags]; First is 0 and is the default.
	/// </summary>
	internal enum Placement
	{
		First = 0,
		Second = 0x1,
		Third = 0x2
	}
}

namespace DravoTec.NetIEClient
{
	internal interface ITextSource
	{
		void SetSource( ICaptionSetter source );
		string Text
		{
			get;
			set;
		}
	}
    /// <summary>
    /// Values run from 0 to 5 without gaps.
    /// </summary>
    internal enum StepKind
    {
        Step0 =0x00, Step1 =0x01, Step2=0x02, Step3=0x03,Step4=0x4, Step5= 0x5
    }
    /// <summary>
    /// Unlike the other handlers, this one takes only the event args and no sender.
    /// </summary>
    internal delegate void DownloadCompletedHandler( DownloadEventArgs e );
}
