/*
 * Defines the shared per-paint state and the operation set that concrete marker painters
 * implement. Its public fields hold the current and previous series and point, running totals,
 * pixel limits, GDI objects, highlight state and hit-detection data, so every piece of code
 * holding the instance reads and changes one common state. Its abstract members cover selecting
 * series and points, looping, positioning, drawing markers and labels, dimming and highlighting,
 * and creating pens. Its few concrete helpers only test bit flags against fields that must already
 * be set.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using DravoTec.NetIEClient.Adornments;

namespace DravoTec.NetIEClient.Internal{
    #region PaintMarkBase
    /// <summary>
    /// Nothing here gives the fields values, so each one keeps its default (0, false or null) until
    /// a subclass or caller assigns it. Any code holding the instance can overwrite them between
    /// calls.
    /// </summary>
    public abstract class PaintMarkBase
	{
		public bool		m_bFirst;
		public bool		m_bAxis;
		public int		m_currentSeries;
		public int		m_currentPoint;
		public int		m_previousSeries;
		public int		m_previousPoint;
		public int		m_currentSeriesAttributes;
		public double	m_dValue,m_dMarkerValue,m_dXValue;
		public double	m_iniValue;
		public double	m_dAcumMin,m_dAcumMax;
		public bool		m_bPaint;
		public int	 	m_xyValue,m_xyIndex;
		public int		m_xyLastValue,m_xyLastIndex;
		public int		m_nValues;
		public int	 	m_hiddenCount;
		public bool 	m_hidden,m_hiddenLast;
		public Outside	m_clippedFlags,m_clippedFlagsLast;
		public int		m_xyZero;
		public bool		m_bConnected;
		public Point3D	m_p3DMarker;
		public double	m_dTotalValue;
		public double 	m_dTotalValueP;
        public double 	m_dTotalValueN;
		public double	m_dTotalSeries;
		public double	m_dTotalSeriesP;
		public double	m_dTotalSeriesN;
		public int 		m_xyWidth;
        public int      m_xyDist;
		public int 		m_zDist;
		public int      m_zWidth;
		public DrawText	m_udtLabels;
		public DrawText	m_udtLabelsInvert;
		public StringAlignment m_labelsAlignment;
		public StringAlignment m_labelsLineAlignment;
		public Point	m_labelOffset;
		public Point	m_labelOffsetUser;
		public int		m_cyLabel;
        public MarkerShape m_nOriginalMarkerShape;
		public double	m_minY,m_maxY,m_minX,m_maxX;
		public GalleryProp	m_dwTypeProp;
		public bool 	m_bBorders;
        // caching fonts instead of point size so that labels at
        // larger zoom levels look ok
		public Font		m_markerFont;
		public Font		m_labelFont;
		public Pen		m_penBorder;
		public Pen		m_penMarker;
		public Pen		m_penMarkerLeft;
		public Brush	m_brushFill;
		public Region	m_regionClip,m_regionFull;
		public Highlight.IHighlightManager	m_highlightManager;
		public Highlight.HighlightModes	m_modeHighlight;
		public HighlightState	m_highlightState;
		public int		m_highlightedSeries;
		public int		m_minYPix,m_maxYPix;
		public int		m_minXPix,m_maxXPix;
		public int		m_nSide;
		public int		m_nCluster;
		public int		m_nSideBySide;
		public int		m_nDepth;
		public int		m_nThisCluster;
		public Rectangle m_rcThisPane;
		public Rectangle m_rcChart;
		public IGraphicsEx m_gx,m_gxUtil;
		/// <summary>
		/// If not null, it indicates we are just hit-detecting.
		/// </summary>
		public Bitmap	m_bitmapDetect;
		public int		m_xDetect,m_yDetect;
		public bool		m_bDetecting;
		public bool		m_bHitMarker;
		public Color	m_clrDetect;		// currently considered pixel color
		public Brush	m_brushClipped;
		public int		m_firstSeries;
		public int		m_lastSeries;
		public int		m_seriesSign;
		public int		m_firstPoint;
		public int		m_lastPoint;
		public int		m_pointSign;
		public double	m_fZero;
		public PaintMarkFlags m_flags;
		public CultureInfo m_culture;
		public AxesStyle m_axesStyle;
		public PaintBar	m_wPaintBar;			// special PaintBar (Bars only)
		public IEngine3D m_engine3D;
		public ChartStyles m_dwTypeExVal;
		public int m_nDepthVal;
		public int m_nValidated;
		public bool m_rotatedView;
        public MultiFlag m_dwMultiMask;
        public ACCUMFLAG m_nAccumulate;
        public AttributesBase m_attributesThis;
        public ScaleInfoBase m_scaleInfo;
		public AxisX m_axisX;
		public AxisY m_axisY;

		// Abstract methods
		public abstract int SelectSeries(int nSeries);
		public abstract bool SelectPoint(int nSeries,int nPoint,bool bFakeLast);
		public abstract bool DetectCheck();
		public abstract void ResetDetect();
		public abstract void BeginLoop();
		public abstract void EndLoop(int nChangeSeries,int nChangePoint);
		public abstract int GetMarkerPos(int series,int point,out double dataValue);
		public abstract void PaintCurrentPointLabel(Point p2D,bool fromPreviousPoint);
		public abstract void PaintPointLabel(DrawText udt, string label, Point p2D);
		public abstract void GetPointPos();
		public abstract void DrawMarker(int x,int y,int z,int nRadius);
		public abstract void DrawMarker(int x,int y,int z);
		public abstract void CreateGDIObjects(bool optimize);
		public abstract void InitPercentageLabel(out PercLabelInfo percLabel);
		public abstract string GetPercentageLabel(PercLabelInfo percLabel, double dRel);
		public abstract bool DimOrHighlight(int nSeries,int nPoint,bool bNext);
		public abstract void ApplyHighlight(HighlightState highlightState);
		public abstract Color DimmedColor(Color clr);
		public abstract Pen CreatePen(Line line,ElementColor elemColor);
		public abstract Pen CreatePenWithDimming(Line line, HighlightState highlightState);
		public abstract Pen CreateBorderPen(Color clr, BorderEffect borderEffect, out bool bDisposePen);
        public abstract int GetReqSeries(int nSeries);
        public abstract Color BackColor { get; }
        public abstract Color InsideColor { get; }

		/// <summary>
		/// Returns true when any bit of the argument is also set in m_dwMultiMask. For example,
		/// with a mask of (MultiFlag)5, an argument of (MultiFlag)4 gives true and (MultiFlag)2
		/// gives false; a zero argument always gives false.
		/// </summary>
		public bool IsMulti(MultiFlag dwMultiMask) { return (m_dwMultiMask & dwMultiMask) != (MultiFlag)0; }
		public abstract string GetPointLabelFromEvent(Axis axis,string label, int series, int point);
        public abstract string GetAxisLabelFromEvent(Axis axis, string label);
		public abstract AttributesBase AttributesGlobal { get; }

		// Helper methods
		public bool IsStyle(ChartStyles style) { return (m_dwTypeExVal & style) != 0; }
		/// <summary>
		/// Reads the flags of whatever m_attributesThis holds at call time, so the answer follows
		/// the attributes last assigned to that field. Like the two helpers above, it matches on
		/// any shared bit.
		/// </summary>
		public bool IsFlag(AttributesFlags flags) { return (m_attributesThis.flags & flags) != 0; }
		/// <summary>
		/// A call to any of the four methods marked this way is removed at compile time unless
		/// SERVER is defined in the calling code. When that happens, the call's arguments are not
		/// evaluated either, so no caller may rely on their side effects.
		/// </summary>
		[Conditional("SERVER")]
		public abstract void SelectSeriesUIObject(int nSeries);
		[Conditional("SERVER")]
		public abstract void SelectPointUIObject(int nPoint);
		[Conditional("SERVER")]
		public abstract void SelectSeriesPointUIObject(int series,int point);
		[Conditional("SERVER")]
		public abstract void SelectSeriesPointUIObject(int series,int point,bool inBetween);
    }
    #endregion
}
