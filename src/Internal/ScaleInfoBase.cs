using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal 
{
	/// <summary>
	/// Base scale information for 2D and 3D scale infos.
	/// </summary>
	public abstract class ScaleInfoBase 
	{
		/// <summary>
		/// Visible series count.
		/// </summary>
		public int m_visibleSeriesCount;
		/// <summary>
		/// Total series count including invisible series.
		/// </summary>
		public int m_seriesCount;
		/// <summary>
		/// Max amount of data points.
		/// </summary>
		public int m_pointCount;
		/// <summary>
		/// Multi stacked.
		/// </summary>
		public bool m_multiStacked;
		/// <summary>
		/// Y sign.
		/// </summary>
		public short m_ySign;
		/// <summary>
		/// X sign.
		/// </summary>
		public short m_xSign;
		/// <summary>
		/// Control area.
		/// </summary>
		public RECT m_rcControl;
		/// <summary>
		/// Chart area.
		/// </summary>
		public RECT m_rcChart;
		/// <summary>
		/// Z displacement.
		/// </summary>
		public int m_zDesp;
		/// <summary>
		/// Horizontal flag.
		/// </summary>
		public bool m_bHorizontal;
		/// <summary>
		/// Depth.
		/// </summary>
		public int m_nDepth;
		/// <summary>
		/// Side by side.
		/// </summary>
		public int m_nSideBySide;
		/// <summary>
		/// Pane infos.
		/// </summary>
		public PaneScaleInfo[] m_paneInfo;
		/// <summary>
		/// 3D remainder.
		/// </summary>
		public short m_nRemainder;
		/// <summary>
		/// Scroll position.
		/// </summary>
		public int m_nScrollPos;
		/// <summary>
		/// Number of marks.
		/// </summary>
		public int m_nNumMark;
		/// <summary>
		/// XY values flag.
		/// </summary>
		public bool m_bUseXData;
		/// <summary>
		/// First series.
		/// </summary>
		public int m_firstSeries;
		/// <summary>
		/// Last series.
		/// </summary>
		public int m_lastSeries;
		/// <summary>
		/// Series sign.
		/// </summary>
		public short m_seriesSign;
		/// <summary>
		/// First point.
		/// </summary>
		public int m_firstPoint;
		/// <summary>
		/// Last point.
		/// </summary>
		public int m_lastPoint;
		/// <summary>
		/// Point sign.
		/// </summary>
		public short m_pointSign;
		/// <summary>
		/// 3D X sign.
		/// </summary>
		public short m_x3DSig;
		/// <summary>
		/// Z sign.
		/// </summary>
		public short m_zSig;
		/// <summary>
		/// Rotated view.
		/// </summary>
		public bool m_rotatedView;
		/// <summary>
		/// 3D Engine.
		/// </summary>
		public IEngine3D m_engine3D;
		/// <summary>
		/// Horizontal logical resolution.
		/// </summary>
		public short m_nLogX;
		/// <summary>
		/// Vertical logical resolution.
		/// </summary>
		public short m_nLogY;
		/// <summary>
		/// Properties.
		/// </summary>
		public GalleryProp m_dwTypeProp;
		/// <summary>
		/// Data.
		/// </summary>
		public IData m_data;
		/// <summary>
		/// Raw data.
		/// </summary>
		public IData m_dataRaw;
		/// <summary>
		/// Margins used.
		/// </summary>
		public UsedMargins m_usedMargins;
		/// <summary>
		/// Flags.
		/// </summary>
		public ScaleFlags m_flags;
		/// <summary>
		/// Pending updates.
		/// </summary>
		public RepaintFlags m_pendingUpdates;
		/// <summary>
		/// Min YPix.
		/// </summary>
		public int m_minYPix;
		/// <summary>
		/// Max YPix.
		/// </summary>
		public int m_maxYPix;
		/// <summary>
		/// Min X pixel coordinate.
		/// </summary>
		public int m_minXPix;
		/// <summary>
		/// Max X pixel coordinate.
		/// </summary>
		public int m_maxXPix;
		/// <summary>
		/// zMax.
		/// </summary>
		public int m_zMax;
		/// <summary>
		/// XY Distance.
		/// </summary>
		public int m_xyDist;
		/// <summary>
		/// xWall.
		/// </summary>
		public int m_xWall;
		/// <summary>
		/// zWall.
		/// </summary>
		public int m_zWall;
		/// <summary>
		/// Chart change flags.
		/// </summary>
		public DravoTec.NetIEClient.AllowChanges m_chartAllowChanges;
		/// <summary>
		/// Chart attributes.
		/// </summary>
		public AttributesFlags m_attributesFlags;
		/// <summary>
		/// Chart style mask.
		/// </summary>
		public DravoTec.NetIEClient.ChartStyles m_chartStyleMask;
		/// <summary>
		/// Cached once for the whole process by the first constructor call; 0 means not yet read or
		/// unavailable.
		/// </summary>
		private static int s_screenDpi = 0; // Screen DPI

		/// <summary>
		/// Wall width.
		/// </summary>
		public int m_wallWidth;

		
		/// <summary>
		/// Are we using X values?
		/// </summary>
		public abstract bool UseXData { get; }

		/// <summary>
		/// Returns array of page margins of the chart.
		/// </summary>
		public abstract Rectangle[] GetMarginsArray();

		/// <summary>
		/// Scroll data to given X point position.
		/// </summary>
		public abstract void ScrollDataTo(int position);

		/// <summary>
		/// Gets the range of points of the given series.
		/// </summary>
		public abstract void GetSeriesRange(int seriesIndex, out int seriesStart, out int seriesCount);

		/// <summary>
		/// ScaleInfoBase constructor.
		/// </summary>
		protected ScaleInfoBase () 
		{
			// Reads the screen DPI through a throwaway Label so a Graphics is available without a
			// visible window.
			if (s_screenDpi == 0) 
			{
				Label label;
				Graphics graphics;

				label = new Label ();
				graphics = label.CreateGraphics ();
				
				s_screenDpi = (graphics != null) ? (int)graphics.DpiX : 0;

				graphics.Dispose ();
				label.Dispose ();
			}
		}
		
		/// <summary>
		/// Converts logical to screen coordinate.
		/// </summary>
		public static int LogicalToScreen (int n) 
		{
			// Scales a value from 96-DPI units to the screen, e.g. 10 at 120 DPI gives 12; 96 and
			// an unknown DPI leave it unchanged.
			return (s_screenDpi != 96 && s_screenDpi != 0) ? (n * s_screenDpi / 96) : n;
		}

		/// <summary>
		/// Returns screen DPI.
		/// </summary>
		public static int ScreenDpi 
		{
			get {
				return s_screenDpi;
			}
		}
		
		/// <summary>
		/// Indicates whether provided flag is set.
		/// </summary>
		public bool IsFlag (AttributesFlags flag) 
		{
			return (m_attributesFlags & flag) != 0;
		}

		/// <summary>
		/// Indicates whether provided style is set.
		/// </summary>
		public bool IsStyle (DravoTec.NetIEClient.ChartStyles style) 
		{
			return (m_chartStyleMask & style) != 0;
		}

		/// <summary>
		/// Indicates whether provided change is allowed.
		/// </summary>
		public bool IsChangeAllowed (DravoTec.NetIEClient.AllowChanges chartStyle) 
		{
			return (m_chartAllowChanges & chartStyle) != 0;
		}

		/// <summary>
		/// Converts logical to physical coordinate.
		/// </summary>
		public int LogicalToPhysical (int n) 
		{
			// Scaling applies only while printing with a printer resolution set; otherwise values
			// pass through.
			if ((m_flags & ScaleFlags.Print) == 0 || m_nLogX == 0)
				return n;
			// Converts screen pixels to printer dots, e.g. 96 at 600 printer DPI and 96 screen DPI
			// gives 600. Both factors are int, so the product is formed before the widening to
			// long.
			long l = n * m_nLogX;
			return (int) (l / s_screenDpi);
		}

		/// <summary>
		/// Converts logical to physical coordinate.
		/// </summary>
		public double LogicalToPhysical (double d) 
		{
			// Uses the horizontal resolution for both axes, matching the int overload.
			if ((m_flags & ScaleFlags.Print) == 0 || m_nLogX == 0)
				return d;
			return d * m_nLogX / s_screenDpi;
		}

		/// <summary>
		/// Is printing?
		/// </summary>
		public bool IsPrinting 
		{
			get { return (m_flags & ScaleFlags.Print) != 0; }
		}

		/// <summary>
		/// Has a floor?
		/// </summary>
		public bool HasFloor 
		{
			get { return (m_flags & ScaleFlags.Floor) != 0; }
		}
		
		/// <summary>
		/// Is evenly spaced?
		/// </summary>
		public bool EvenSpacing 
		{
			get { return (m_flags & ScaleFlags.EvenSpacing) != 0; }
		}
	}
}
