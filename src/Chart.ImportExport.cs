/*
 * Handles how the chart is saved, loaded and drawn outside the control, and how it supplies
 * colors, fonts, axes and commands to its child elements. Save and load requests choose a binary,
 * XML, text, bitmap or metafile path by format. The serializer formats end in SerializeChart;
 * bitmap and metafile output go through the frame's off-screen painting, and text moves data
 * through ActiveData or a TextProvider. The ambient members answer queries from the frame and
 * series objects by reading the chart's color palette, scaleInfo and series attributes. Most
 * changes go back to the chart as RequestRepaint flags rather than immediate drawing.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.Serialization;

using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;
using DravoTec.NetIEClient.DataProviders;
using DravoTec.NetIEClient.Adornments;

namespace DravoTec.NetIEClient
{
	#region -------class

	public partial class Chart : Control, IContainerX, IDeserializationCallback, IFrameClient, IAdornmentHost, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IHitTestHandler
	{
        #region properties

        /// <summary>
        /// Extra height reserved for the notice text: 0 when License2 has no message or the host is
        /// allowed, otherwise 15.
        /// </summary>
        internal int NagMessageHeight
        {
            get
            {
                if (License2.GetNagMessage() == null)
                {
                    return 0;
                }

                return License2.IsAllowedHost(true) ? 0 : 15;
            }
        }

        // IAmbientDisplay:
        Font IAmbientDisplay.AmbientFont
        {
            get
            {
                return this.Font;
            }
        }

        Color IAmbientDisplay.GetElementColor(ElementColor resId)
        {
            // Each color group first checks its own ambient setting; only when that setting defers
            // to the ambient does the palette supply the color.
            switch (resId)
            {
                case ElementColor.Background:
                    if (!ambientColor.IsFromAmbient)
                    {
                        return ambientColor.Get(this);
                    }
                    else
                    {
                        // Background asks the palette for ambientColor.Element rather than resId,
                        // so the stored element can redirect the background to another palette
                        // entry.
                        return colorPalette.GetElementColor(ambientColor.Element);
                    }

                case ElementColor.PlotArea:
                    if (!plotAreaColorAmbient.IsFromAmbient)
                    {
                        return plotAreaColorAmbient.Get(this);
                    }
                    else
                    {
                        return colorPalette.GetElementColor(resId);
                    }

                // All five element kinds share foreColorAmbient, so an explicit foreground color
                // also sets the grid and frame colors.
                case ElementColor.Foreground:
                case ElementColor.Grid:
                case ElementColor.FrameBorder:
                case ElementColor.FrameDark:
                case ElementColor.FrameLight:
                    if (!foreColorAmbient.IsFromAmbient)
                    {
                        return foreColorAmbient.Get(this);
                    }
                    else
                    {
                        return colorPalette.GetElementColor(resId);
                    }

                default:
                    return colorPalette.GetElementColor(resId);
            }
        }

        void IAmbientDisplay.Repaint()
        {
            RequestRepaint(RepaintFlags.LayoutLogical);
        }

        int IAmbientDisplay.LogicalToPhysical(int n)
        {
            return scaleInfo.LogicalToPhysical(n);
        }

        //IFrameAmbient
        void IFrameAmbient.UpdateMargin(RepaintFlags repaintFlags)
        {
            // A margin change also moves the plot area, so the logical scale and layout are
            // recomputed along with the caller's flags.
            RequestRepaint(repaintFlags | RepaintFlags.ScaleLogical | RepaintFlags.LayoutLogical);
        }

        void IFrameAmbient.GetMargins(ref Size outsideMargins, ref Size insideMargins)
        {
            scaleInfo.GetPlotInsets(ref outsideMargins, ref insideMargins);
        }

        bool IFrameAmbient.IsSerializing
        {
            get
            {
                return IsSerializing;
            }
        }

        void IAmbient.Repaint(RepaintFlags repaintFlags)
        {
            RequestRepaint(repaintFlags);
        }

        void IAmbientDisplay.RecalcLayout()
        {
            RequestRepaint(RepaintFlags.Scale | RepaintFlags.Layout);
        }

        Color IAmbient.GetPaletteColor(int index)
        {
            return colorPalette.Colors[index];
        }

        Color IAmbient.GetDefaultSeriesColor(int series)
        {
            return colorPalette.GetSeriesColor(series);
        }

        CultureInfo IAmbient.Culture
        {
            get
            {
                return Culture;
            }
        }

        bool IAmbient.DesignMode
        {
            get
            {
                return IsDesignMode;
            }
        }

        string IAmbient.GetStringFromTable(string key)
        {
            return LookupString(key);
        }

        bool IAmbient.IsSeriesVisible(int series)
        {
            return GetSeriesAttributes(series).Visible;
        }

        bool IAmbient.IsSeriesStacked(int series)
        {
            SeriesAttributes sa = GetSeriesAttributes(series);
            // The Stacked flag counts only when the series' gallery type supports stacking;
            // otherwise the series reports unstacked whatever its Stacked value is.
            if ((sa.TypeProp & GalleryProp.Stacked) != 0)
            {
                return sa.Stacked;
            }
            else // not applicable
            {
                return false;
            }
        }

        void IAmbient.GetSeriesAxes(int series, out AxisX axisX, out AxisY axisY)
        {
            SeriesAttributes sa = GetSeriesAttributes(series);
            axisX = sa.AxisX;
            axisY = sa.AxisY;
        }

        void IAmbient.ReplaceAxis(Axis oldAxis, Axis newAxis)
        {
            // References are compared, not values. For each series the X match is tried first, so
            // an axis found as AxisX is not also checked against AxisY.
            foreach (SeriesAttributes sa in Series)
            {
                if ((object)sa.AxisX == oldAxis)
                {
                    sa.AxisX = (AxisX)newAxis;
                }
                else if ((object)sa.AxisY == oldAxis)
                {
                    sa.AxisY = (AxisY)newAxis;
                }
            }

            // The global attributes hold their own axis references, which must be redirected as
            // well so newly created series do not pick up the replaced axis.
            if ((object)globalAttributes.AxisX == oldAxis)
            {
                globalAttributes.AxisX = (AxisX)newAxis;
            }
            else if ((object)globalAttributes.AxisY == oldAxis)
            {
                globalAttributes.AxisY = (AxisY)newAxis;
            }
        }

        // attributes that come from elsewhere (chart's properties, for now)

        ICommand IAmbient.GetCommand(CommandId commandId)
        {
            // The command id is offset by a fixed base to give a zero-based index into Commands.
            return ((ICommandCollection)Commands).GetCommandFromIndex((int)commandId - 0x7300);
        }

        ScaleInfoBase IAmbient.ScaleInfo
        {
            get
            {
                return scaleInfo;
            }
        }

        AttributesBase IAmbient.GlobalAttributes
        {
            get
            {
                return this.globalAttributes.Attributes;
            }
        }

        void IAmbient.PrepareGraphics(IGraphicsEx ixg)
        {
            SmoothFlags sm = smoothFlags;

            // Forced smoothing clears InhibitDithering on a local copy, so the chart's own
            // smoothFlags stay unchanged.
            if (AdornmentPainter.IsSmoothingForced())
            {
                sm &= ~SmoothFlags.InhibitDithering; // remove inhibit flags
            }

            ixg.Smooth = sm;
        }

        IHighlightManager IAmbient.HighlightManager
        {
            get
            {
                return highlightSettings;
            }
        }
        #endregion

        public string GetMessageText(string key)
        {
            return LookupString(key);
        }

        public string ExpandMacros(string mask, int series, int point, bool inPoint)
        {
            // inPoint chooses between point-level and series-level macro expansion; the trailing 0
            // is passed as is to GetInfoString.
            return GetInfoString(mask, inPoint ? HitType.Point : HitType.Series, series, point, 0);
        }

        #region Exporting

        private Bitmap RenderBitmap(Stream stream, Size size, System.Drawing.Imaging.ImageFormat format)
        {
            // Bitmap painting always includes the border; the background is left out only when
            // Option11 is set, which gives an image without a filled background.
            PaintBar paintBar = PaintBar.External | PaintBar.Bitmap | PaintBar.Border;

            if ((internalFlags & ImageFlags.Option11) == 0)
            {
                paintBar |= PaintBar.Background;
            }

            // the bitmap is generated in memory
            Bitmap result = frame.PaintToBitmap(size, paintBar);

            // With a stream, the image is encoded in the requested format, the bitmap is released,
            // and null is returned. Without one, the caller receives the Bitmap and must dispose
            // it.
            if (stream != null)
            {
                result.Save(stream, format);
                result.Dispose();
                result = null;
            }

            return result;
        }

        /// <summary>Returns the size of exported image.</summary>
        private Size GetExportSize()
        {
            // An empty ExportImageSize means "use the control's current size", so exports match
            // the on-screen chart unless a size is set.
            return this.ExportImageSize.IsEmpty ? this.Size : this.ExportImageSize;
        }

        /// <summary>Chart to an image in BMP format.</summary>
        internal Bitmap ExportBitmap(Stream stream)
        {
            return RenderBitmap(stream, GetExportSize(), System.Drawing.Imaging.ImageFormat.Bmp);
        }

        /// <summary>Returns the chart as an metafile.</summary>
        private Metafile RenderMetafile(Stream stream, Size size, Graphics reference)
        {
            Metafile result;

            // The reference device context supplies the resolution the metafile is recorded
            // against; its handle is held only while the metafile is being created.
            IntPtr hdc = reference.GetHdc();
            Rectangle frameRect = new Rectangle(new Point(0, 0), size);

            // Both branches record EmfPlusDual with pixel frame units over a rectangle of the
            // export size at the origin; only the storage target differs.
            result = (stream == null) ?
          // memory method
                 new System.Drawing.Imaging.Metafile(hdc, frameRect, MetafileFrameUnit.Pixel,
                    EmfType.EmfPlusDual)
                   :
          // stream
                 new System.Drawing.Imaging.Metafile(stream, hdc, frameRect, MetafileFrameUnit.Pixel,
                    EmfType.EmfPlusDual);

            // The HDC must be released before the frame paints, since the frame draws through a
            // Graphics on the metafile rather than on the reference.
            reference.ReleaseHdc(hdc);

            // in any case - paint to metafile
            frame.PaintToMetafile(result, size);

            // release temporary graphics handle
            reference.Dispose();

            // When writing to a stream, the metafile is disposed after painting and null is
            // returned; the memory case hands the live Metafile to the caller.
            if (stream != null)
            {
                result.Dispose();
                result = null;
            }

            return result;
        }

        /// <summary>Returns the chart as a metafile, using a reference device context.</summary>
        internal Metafile ExportMetafile(Stream stream)
        {
            // The Graphics from CreateGraphicsEx is passed in as the reference and is disposed
            // inside RenderMetafile once the metafile has been painted.
            IGraphicsEx graphics = CreateGraphicsEx();
            return RenderMetafile(stream, GetExportSize(), graphics.Graphics);
        }

        /// <summary>Exports the chart data as tab-delimited text.</summary>
        /// <param name="stream">The output stream.</param>
        private void WriteValues(Stream stream, Encoding encoding)
        {
            // With no active data, nothing is written and the stream is left empty.
            if (ActiveData != null)
            {
                // The ExportXValues chart style decides whether the X values are written as a
                // column alongside the Y values.
                ActiveData.ExportTabDelimited(stream, encoding, HasChartStyle(ChartStyles.ExportXValues));
            }
        }

        /// <summary>The primitive, specific export of chart</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Export(IPersistBase pers, FileContents fileContents)
        {
            // set format attribs
            pers.FileContents = fileContents;
            // true selects the writing direction of SerializeChart; Import below uses the same
            // routine with false.
            SerializeChart(true, pers);
        }

        /// <summary>The primitive, specific import of chart</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Import(IPersistBase pers)
        {
            // Which settings are read is governed by the flags and FileContents already set on
            // pers by the caller.
            SerializeChart(false, pers);
        }

        public void Export(FileFormat format, string fileName)
        {
            // File.Create overwrites an existing file, so an earlier export to the same name is
            // replaced.
            Stream sm = File.Create(fileName);

            Export(format, sm);

            sm.Close();
        }


        public void Import(FileFormat format, string fileName)
        {
            // Read access with FileShare.Read allows other readers of the file while the chart
            // loads it.
            Stream sm = File.Open(fileName, FileMode.Open, FileAccess.Read,FileShare.Read);

            try
            {
                Import(format, sm);
            }
            finally
            {
                sm.Close();
            }
        }

        private void SerializeToStream(FileFormat format, Stream stream)
        {
            IPersistBase pers = null; PersFlags exFlags = 0;
            // Full binary and XML saves write defaultFileContents; only BinaryTemplate swaps in
            // templateFileContents.
            FileContents fileContents = defaultFileContents;

            switch (format)
            {
                case FileFormat.Binary:
                    pers = new BinarySerializer(stream);
                    break;
                case FileFormat.BinaryTemplate:
                    pers = new BinarySerializer(stream);
                    fileContents = templateFileContents;
                    break;
                case FileFormat.Xml:
                    // XML normally records full assembly names for types; the AssemblyNameOnly
                    // style clears that flag so only short names are written.
                    exFlags = PersFlags.FullAssemblyName;
                    if ((styleFlags & ChartStyles.AssemblyNameOnly) != 0)
                    {
                        exFlags &= ~PersFlags.FullAssemblyName;
                    }
                    pers = new XmlPersistWriter(stream, Culture, exFlags);
                    break;
                case FileFormat.Text:
                    // Text, bitmap and metafile outputs bypass the persister entirely and return
                    // before Export(pers, …) is reached.
                    WriteValues(stream, Encoding.Unicode);
                    return;
                case FileFormat.Bitmap:
                    ExportBitmap(stream);
                    return;
                case FileFormat.Metafile:
                    ExportMetafile(stream);
                    return;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
            }

            Export(pers, fileContents);
        }

        public void Import(FileFormat format, Stream stream)
        {
            IPersistBase pers = null;

            switch (format)
            {
                case FileFormat.Binary:
                    pers = new BinaryPersister(stream);
                    break;
                case FileFormat.BinaryTemplate:
                    pers = new BinaryPersister(stream);
                    // Template loads use the same binary reader as full loads; only the Template
                    // flag marks the stream as a template.
                    pers.Flags |= PersFlags.Template;
                    break;
                case FileFormat.Xml:
                    pers = new XmlPersistReader(stream, this, Culture);
                    // The XML reader is given defaultFileContents explicitly, since the XML
                    // reading path has no separate template mode.
                    pers.FileContents = defaultFileContents;
                    break;
                case FileFormat.Text:
                    TextReader textReader = new StreamReader(stream);
                    try
                    {
                        // Loading text works by assigning a TextProvider over the reader to
                        // DataSource, which brings the values into the chart.
                        DataSource = new TextProvider(textReader);
                    }
                    finally
                    {
                        textReader.Close();
                        DataSource = null;
                    }
                    return;
                default:
                    // Bitmap and Metafile reach this branch as well, because image formats can be
                    // written but not read back.
                    throw new System.ComponentModel.InvalidEnumArgumentException(string.Format(Culture, "Invalid format value ({0})", format.ToString()));
            }

            Import(pers);
        }

        public void Export(Stream stream)
        {
            // Binary is the default format for the stream overloads, so Export(Stream) and
            // Import(Stream) form a matching pair.
            Export(FileFormat.Binary, stream);
        }

        public void Import(Stream stream)
        {
            Import(FileFormat.Binary, stream);
        }

        #endregion -------------------------------------------

        #region Compatibility methods
        public void Reset()
        {
            // reset all properties
            ApplyChartFlags(LayoutFlags.All);
            // Defaults are restored by importing from a SerializingPersister with every
            // FileContents flag set, so all persisted settings are reset together rather than one
            // by one.
            SerializingPersister bo = new SerializingPersister(0);

            try
            {
                bo.SetFlag((int)FileContents.All);
                Import((IPersistBase)bo);
            }
            finally
            {
                if (bo != null)
                {
                    ((IDisposable)bo).Dispose();
                }
            }

            // The random source, when present, is reset as well, so the sample data starts over
            // along with the settings.
            if (randomSource != null)
            {
                randomSource.Reset();
            }

            // The legend is made visible after the import, so the reset ends with it shown
            // whatever the imported defaults hold.
            this.LegendBox.Visible = true;
            RequestRepaint(RepaintFlags.Scale | RepaintFlags.Data);
        }

        public Point MarkerToPixel(int series, int point)
        {
            // RefreshAll brings scale and layout up to date first, because the projection below
            // uses the current plot geometry.
            RefreshAll();

            // Chart types without axes have no marker coordinates, so Point.Empty is returned.
            if ((scaleInfo.m_dwTypeProp & GalleryProp.Axis) == 0)
            {
                return Point.Empty;
            }

            SeriesPaintMark sm = new SeriesPaintMark(this, true, true);
            // A GraphicsEx without a Graphics is enough here: m_bPaint is cleared below, so
            // ScanPoints only computes positions and draws nothing.
            sm.m_gx = new GraphicsEx((Graphics)null);
            sm.PrepareDrawing(true);

            // Negative series or point indexes are clamped to 0 rather than rejected.
            sm.m_currentSeries = Math.Max(series, 0);
            sm.m_currentPoint = Math.Max(point, 0);

            sm.BeginLoop();

            // Unclustered charts place series side by side, so the series index becomes the side;
            // clustered charts use it as the cluster instead.
            if (!(sm.IsFlag(AttributesFlags.Cluster)))
            {
                sm.m_nSide = sm.m_currentSeries;
                sm.m_nCluster = 0;
            }
            else
            {
                sm.m_nSide = 0;
                sm.m_nCluster = sm.m_currentSeries;
            }

            sm.m_bPaint = (false);

            int nSeriesRound, nPointRound;
            sm.ScanPoints(out nSeriesRound, out nPointRound);

            // The marker position found by the scan is projected through the 3D engine to give the
            // final pixel point.
            Point p = sm.m_engine3D.Project(ref sm.m_p3DMarker);

            sm.ReleaseResources();

            return p;
        }

        public void Paint(Graphics g, Rectangle r, PaintStyles paintFlags)
        {
            UpdateLayout(false, false, true);

            IGraphicsEx ixg = new GraphicsEx(g, false);
            PaintBar paintBar = (PaintBar)paintFlags;
            paintBar |= PaintBar.External;

            // For printing, r is converted from page units into device pixels and the Graphics is
            // switched to pixel units. For example, at 600 DPI with a page unit of inches, a
            // one-inch square at (1,1) becomes (600,600) with width and height 600.
            if ((paintFlags & PaintStyles.Print) != 0)
            {
                Point[] points = new Point[] { new Point(r.X, r.Y), new Point(r.Right, r.Bottom) };
                g.TransformPoints(CoordinateSpace.Device, CoordinateSpace.Page, points);
                r.X = points[0].X;
                r.Y = points[0].Y;
                r.Width = points[1].X - points[0].X;
                r.Height = points[1].Y - points[0].Y;
                g.PageUnit = GraphicsUnit.Pixel;

                scaleInfo.m_nLogX = (short)(g.DpiX);
                scaleInfo.m_nLogY = (short)(g.DpiY);

                // Print mode is turned on only when the device reports a resolution; the DPI
                // values are kept in scaleInfo for the duration of this call.
                if (scaleInfo.m_nLogX != 0 || scaleInfo.m_nLogY != 0)
                {
                    paintBar |= PaintBar.Print;
                    scaleInfo.m_flags |= ScaleFlags.Print;
                }
            }

            // Pending scale work is done here because this path does not go through OnPaint, which
            // would otherwise handle it.
            if ((scaleInfo.m_pendingUpdates & RepaintFlags.Scale) != 0)
            {
                scaleInfo.UpdateScale();
                scaleInfo.m_pendingUpdates &= ~RepaintFlags.Scale;
            }

            // A pending layout is applied now too, as OnPaint does, so the paint below does not
            // lay the frame out over the control's rectangle instead of r.
            if ((scaleInfo.m_pendingUpdates & RepaintFlags.ResetPositions) != 0)
                UpdateLayout(ixg, false);

            frame.PaintToGraphics(ixg, ref r, paintBar);

            // The printer resolution is cleared after painting, so later screen paints do not use
            // it.
            scaleInfo.m_nLogX = scaleInfo.m_nLogY = 0;

            ((IDisposable)ixg).Dispose();
        }

        public void ZoomToPercentage(int percentage)
        {
            // Zoom is switched off first, so RefreshAll measures the unzoomed chart rectangle.
            Zoom = (false);// will be restored at the resetzoom
            RefreshAll();
            Rectangle _r = (Rectangle)scaleInfo.m_rcChart;
            // Each side is moved by this fraction of the size. At 200, (0.5 − 1) / 2 = −0.25
            // shrinks each side by a quarter, leaving half the size (2x zoom). At 50, 0.5 doubles
            // it. percentage must be positive.
            double percent = (100.0 / percentage - 1.0) / 2.0;
            _r.Inflate((int)(_r.Width * (percent)), (int)(_r.Height * (percent)));
            // Zoom has to be on again before ApplyZoom, or the computed region would not be shown.
            Zoom = (true);//necessary for showing the zoomed region:
            ApplyZoom(_r.X, _r.Y, _r.Right, _r.Bottom);
            RefreshAll();
        }

        public void ZoomToWindow(int x1, int y1, int x2, int y2)
        {
            // The size is updated before zooming, so the window coordinates apply to the current
            // chart size.
            UpdateSizeNow();
            ApplyZoom(x1, y1, x2, y2);
        }

        private void UpdateLayout(bool isFinal, bool checkOnce, bool immediate)
        {
            bool runtimeAllowed = License2.IsRuntimeAllowed();

            // An allowed host skips every later step. Otherwise checkOnce with runtime permission
            // also returns early, so the license is re-validated only when needed.
            if (License2.IsAllowedHost(checkOnce))
            {
                return;
            }

            if (checkOnce && runtimeAllowed)
            {
                return;
            }

            // License2 is replaced with a checked clone; immediate decides whether the background
            // is synced now or the clone is only marked as validated.
            License2 = License2.CloneWithChecks(true, isFinal);

            if (immediate)
            {
                SyncBackgroundAdornment();
            }
            else
            {
                License2.MarkValidated();
            }
        }

        internal void SyncBackgroundAdornment()
        {
            DevStudioLogoAdornment ph = frame.Background as DevStudioLogoAdornment;

            // When the runtime is allowed, a logo adornment is attached only if the frame
            // background does not already hold one, so repeated calls do not stack adornments;
            // otherwise any existing one is detached.
            if (License2.IsRuntimeAllowed())
            {
                if (ph == null)
                {
                    ph = new DevStudioLogoAdornment(this);
                    ph.Attach();
                }
            }
            else if (ph != null)
            {
                ph.Detach();
            }
        }
        #endregion ---------------------------------------
    }
	#endregion
}
