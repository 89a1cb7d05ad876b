/*
 * Holds a chart's values as three parallel series-by-point arrays (Y, X and YFrom) and keeps a
 * logical size (m_Series, m_Points) apart from an allocated capacity, which grows in steps and
 * shrinks when enough slack builds up. State is tracked as RenderOptions bits in m_Flags. The
 * Series and Points setters, CompactedBy, FitNewValue and IDataEx.AdjustSize only set bits and
 * request repaints. CommitChanges later reads those bits to resize storage, compact, rescale and
 * notify the ambient. When no real data is present, RandomIfNeeded fills the chart with random or
 * file-based sample values. Compact builds a second, linked instance holding aggregated values and
 * installs it as the ambient's data; UndoCompact puts the original back.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using DravoTec.NetIEClient.Internal;
#endregion

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Chart data.
    /// </summary>
    /// <example>
    /// chart1.Data.Clear();
    /// chart1.Data.Series = 2;
    /// chart1.Data.Points = 3;
    /// chart1.Data[0, 0] = 100;
    /// chart1.Data[0, 1] = 200;
    /// chart1.Data[0, 2] = 350;
    /// chart1.Data[1, 0] = 350;
    /// chart1.Data[1, 1] = 200;
    /// chart1.Data[1, 2] = 100;
    /// </example>
    public sealed class DataValues : IPersistable, IDataEx
    {
        #region Constants

        /// <summary>
        /// Series count that Ensure substitutes when asked to generate sample data with a
        /// non-positive series count and no current series.
        /// </summary>
        internal const int DefaultSeriesCount = 3;

        /// <summary>
        /// Point count that Ensure substitutes when asked to generate sample data with a
        /// non-positive point count and no current points.
        /// </summary>
        internal const int DefaultPointCount = 10;

        /// <summary>
        /// The constant used to indicate a hidden value
        /// </summary>
        /// <example>
        /// These two lines have the same effect of hiding a value:<br />
        /// <code>
        /// chart1.Data.Y[0, 0] = DataValues.Hidden;
        /// chart1.Data.YFrom[0, 0] = DataValues.Hidden;
        /// </code>
        /// </example>
        public const double Hidden = 1e+108;

        #endregion

        #region Fields

        /// <summary>
        /// Owning chart services: axes, labels, series attributes, repaint and data-change
        /// notifications all go through this object.
        /// </summary>
        IDataAmbient m_Ambient;

        /// <summary>
        /// Bit set of RenderOptions items that records pending work and data state; most members
        /// below test, set or clear individual ItemN bits.
        /// </summary>
        RenderOptions m_Flags;

        /// <summary>
        /// Logical point count; may be smaller than m_PointsAllocated, which is the capacity
        /// actually given to the arrays.
        /// </summary>
        int m_Points;

        int m_Series;

        /// <summary>
        /// Point capacity passed to SetSize; grown by NewSize and cut back to m_Points by Shrink
        /// once the slack reaches m_AllocationStep.
        /// </summary>
        int m_PointsAllocated;

        int m_SeriesAllocated;

        /// <summary>
        /// Growth and shrink granularity for point storage; the constructor sets it to 128.
        /// </summary>
        int m_AllocationStep;

        /// <summary>
        /// Random-generation flags accumulated by ScheduleRandomRange and reset to None by
        /// RandomIfNeeded.
        /// </summary>
        RandomFlags m_Random = RandomFlags.None;

        /// <summary>
        /// When non-empty, Ensure reads sample data from this file with a TextProvider instead of
        /// generating random values.
        /// </summary>
        string m_sRandomDataFile;

        /// <summary>
        /// Value arrays resized together by ApplySize and reordered, shifted or trimmed together; X
        /// and YFrom are only resized once they report HasData.
        /// </summary>
        IDataArrayEx m_Y;

        IDataArrayEx m_X;

        IDataArrayEx m_YFrom;

        RealTimeSettings m_RealTime;

        /// <summary>
        /// Set when a compaction must be redone at the next CommitChanges, for example after
        /// CompactedBy changes or the data grows.
        /// </summary>
        bool m_CompactPending;

        /// <summary>
        /// Set only on the copy created by Compact, pointing back to the instance whose values it
        /// aggregates; null on an original.
        /// </summary>
        DataValues m_Source;

        /// <summary>
        /// The aggregated copy that Compact creates on an original; it stays null until Compact has
        /// run on this instance.
        /// </summary>
        DataValues m_Compacted;

        /// <summary>
        /// Nesting counter for SuspendUpdate/ResumeUpdate; RequestRepaint and FitNewValue do
        /// nothing while it is above zero.
        /// </summary>
        int m_UpdateLock;
        #endregion

        #region Persistence

        /// <summary>
        /// One routine serves both saving and loading. The ref and returned values read fields when
        /// bSaving is true and overwrite them otherwise, and the trailing arguments are the
        /// defaults.
        /// </summary>
        void IPersistable.Serialize(bool bSaving, IPersistBase iPersist)
        {
            // Flags are handled first, so HasRealData already reflects the loaded state when the
            // arrays below are read.
            m_Flags = (RenderOptions)iPersist.Serialize("Flags", m_Flags, RenderOptions.Item14);
            iPersist.Serialize("Point", ref m_Points, 0);
            iPersist.Serialize("Series", ref m_Series, 0);
            // Allocated sizes default to the logical sizes just read, so storage that was not
            // persisted comes back sized exactly to the data.
            iPersist.Serialize("PointAllocated", ref m_PointsAllocated, m_Points);
            iPersist.Serialize("SeriesAllocated", ref m_SeriesAllocated, m_Series);
            // Arrays are persisted only for real data; generated sample values are neither written
            // nor expected on load.
            if (HasRealData)
            {
                m_Y = (IDataArrayEx)iPersist.Serialize("Y", m_Y, (string)null, ObjFlags.None);
                m_X = (IDataArrayEx)iPersist.Serialize("X", m_X, (string)null, ObjFlags.None);
                m_YFrom = (IDataArrayEx)iPersist.Serialize("YFrom", m_YFrom, (string)null, ObjFlags.None);
            }
            else if (!bSaving)
            {
                // On load without stored values, Item1 is cleared so RandomIfNeeded can regenerate
                // sample data.
                m_Flags &= ~RenderOptions.Item1;
            }
            m_RealTime = (RealTimeSettings)iPersist.Serialize("RealTime", m_RealTime, "RealTimeSettings", ObjFlags.None);
            iPersist.Serialize("CompactedBy", ref m_CompactedBy, 0.0);
            // After loading, the freshly created arrays and real-time settings are bound back to
            // this instance, and a saved compaction step is queued for the next CommitChanges.
            if (!bSaving)
            {
                m_Y.Data = this;
                m_X.Data = this;
                m_YFrom.Data = this;
                if (m_RealTime != null)
                {
                    m_RealTime.Bind(this);
                }
                if (m_CompactedBy != 0.0)
                {
                    m_CompactPending = true;
                }
                m_Flags &= ~RenderOptions.Item6;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with empty logical sizes and an allocation step of 128. The X array is built with
        /// a true argument, unlike Y and YFrom. Flags begin as Item14, which is also the
        /// persistence default.
        /// </summary>
        internal DataValues(IDataAmbient Ambient)
        {
            m_Ambient = Ambient;
            m_AllocationStep = 128;
            m_Y = new DataArray(this, false);
            m_X = new DataArray(this, true);
            m_YFrom = new DataArray(this, false);
            m_RealTime = new RealTimeSettings(this);
            m_Flags = RenderOptions.Item14;
        }

        #endregion

        #region Services

        /// <summary>
        /// Creates an empty instance on the same ambient with Item1 and Item2 set and Item13 copied
        /// from this one. Because Item1 and Item2 are set, RandomIfNeeded returns at once on the
        /// copy, so Compact can fill it without sample data overwriting it. No values are copied.
        /// </summary>
        internal DataValues Duplicate()
        {
            DataValues DataValues = new DataValues(m_Ambient);
            DataValues.m_Flags = RenderOptions.Item1 | RenderOptions.Item2 | (m_Flags & RenderOptions.Item13);
            return DataValues;
        }

        #endregion

        #region Repaint support

        /// <summary>
        /// Repaint requests made while updates are suspended are dropped rather than queued;
        /// ResumeUpdate does not replay them.
        /// </summary>
        internal void RequestRepaint(RepaintFlags Flags)
        {
            // Only repaint if updates are enabled
            if (m_UpdateLock == 0)
            {
                ((IAmbient)m_Ambient).Repaint(Flags);
            }
        }

        #endregion

        #region Properties

        internal IDataAmbient Ambient
        {
            get
            {
                return m_Ambient;
            }
        }

        internal string RandomDataFile
        {
            get
            {
                return m_sRandomDataFile;
            }
            // Outside design mode the path is only stored. In design mode Item1 and Item2 are
            // cleared so the next RandomIfNeeded regenerates data from the new source.
            set
            {
                m_sRandomDataFile = value;
                // Changing this implies that, if already set, should be regenerated
                if (Ambient.DesignMode)
                {
                    m_Flags &= ~(RenderOptions.Item1 | RenderOptions.Item2);
                    RequestRepaint(RepaintFlags.AutomationChanged | RepaintFlags.ValuesChanged | RepaintFlags.RangeChanged);
                }
            }
        }

        /// <summary>
        /// True while Item2 is set. The Series and Points setters and AdjustSize set it, and
        /// Ensure, Clear and ScheduleRandomRange clear it.
        /// </summary>
        internal bool HasRealData
        {
            get
            {
                return (m_Flags & RenderOptions.Item2) != 0;
            }
        }

        internal void ScheduleRandom(RandomFlags Flags)
        {
            ScheduleRandomRange(0, 0, Flags);
        }

        /// <summary>
        /// Ignored once real data exists. Counts of zero or less keep the current Series or Points.
        /// Item6 marks generation as requested so RandomIfNeeded will act on it.
        /// </summary>
        internal void ScheduleRandomRange(int nSeries, int nPoints, RandomFlags Flags)
        {
            if ((m_Flags & RenderOptions.Item2) != 0)
            {
                return;
            }
            m_Flags |= RenderOptions.Item6;
            if (nSeries > 0)
            {
                Series = nSeries;
            }
            if (nPoints > 0)
            {
                Points = nPoints;
            }
            // The Series and Points setters above set Item2 as a side effect, so it is cleared
            // again here to keep the data counted as sample data.
            m_Flags &= ~RenderOptions.Item2;
            // Flags are ORed in, so several schedules before the next generation combine.
            m_Random |= Flags;
            RequestRepaint(RepaintFlags.AutomationChanged | RepaintFlags.ValuesChanged | RepaintFlags.RangeChanged);
        }

        /// <summary>
        /// Exact equality with the Hidden sentinel; no tolerance is applied.
        /// </summary>
        internal static bool IsHiddenValue(double value)
        {
            return value == Hidden;
        }

        /// <summary>
        /// Used by the totals so that hidden slots neither add to nor subtract from a sum.
        /// </summary>
        internal static double ZeroIfHidden(double value)
        {
            if (IsHiddenValue(value))
            {
                return 0;
            }
            else
            {
                return value;
            }
        }

        internal RealTimeSettings RealTime
        {
            get
            {
                return m_RealTime;
            }
        }

        /// <summary>
        /// Writes one tab-separated row per point, with a legend column when labels exist and an X
        /// cell before each Y cell when includeX is set and X holds data. Hidden values leave an
        /// empty cell, but their tabs are still written. The writer is flushed but not disposed, so
        /// the caller's stream stays open.
        /// </summary>
        internal void ExportTabDelimited(Stream stream, System.Text.Encoding encoding, bool includeX)
        {
            StreamWriter sw = new StreamWriter(stream, encoding);

            ILabelCollection series_labels = m_Ambient.GetSeriesAttributes(this);
            ILabelCollection values_legend = m_Ambient.GetValuesLegend(this, false);

            bool any_label = series_labels != null && series_labels.Count != 0;
            bool any_legend = values_legend != null && values_legend.Count != 0;
            bool with_x = includeX && m_X.HasData;

            // The header row appears only when series labels exist. With a legend and X, two
            // series produce tab, tab, S0, tab, tab, S1, which puts each label above its Y column.
            if (any_label)
            {
                if (any_legend)
                {
                    sw.Write('\t');
                }
                for (int series = 0; series < m_Series; series++)
                {
                    if (with_x)
                    {
                        sw.Write('\t');
                    }
                    sw.Write(series_labels[series]);
                    if (series + 1 < m_Series)
                    {
                        sw.Write('\t');
                    }
                }
                sw.WriteLine();
            }
            for (int point = 0; point < m_Points; point++)
            {
                if (any_legend)
                {
                    sw.Write(values_legend[point]);
                    sw.Write('\t');
                }
                for (int series = 0; series < m_Series; series++)
                {
                    AxisX axisX;
                    AxisY axisY;
                    // Each series formats its numbers with the active format of its own X and Y
                    // axes, so series on different axes can be written differently.
                    m_Ambient.GetSeriesAxes(series, out axisX, out axisY);
                    double value;
                    if (with_x)
                    {
                        value = X[series, point];
                        if (!IsHiddenValue(value))
                        {
                            sw.Write(axisX.GetActiveValueFormat().FormatNumber(value));
                        }
                        sw.Write('\t');
                    }
                    value = Y[series, point];
                    if (!IsHiddenValue(value))
                    {
                        sw.Write(axisY.GetActiveValueFormat().FormatNumber(value));
                    }
                    if (series + 1 < m_Series)
                    {
                        sw.Write('\t');
                    }
                }
                sw.WriteLine();
            }
            sw.Flush();
        }

        /// <summary>
        /// Only grows: sizes at or below the current counts are ignored. Series capacity is set
        /// exactly, and point capacity grows in steps. Aggressive with step 128: 100 points gives
        /// 128 and 129 gives max(2 × 128, 129) = 256. Otherwise (n / 128 + 1) × 128: 200 gives 256
        /// and 256 gives 384, so slack always remains.
        /// </summary>
        private void NewSize(int nSeries, int nPoints)
        {
            bool reallocate = false;
            if (nSeries > m_Series)
            {
                m_Series = m_SeriesAllocated = nSeries;
                m_Flags |= RenderOptions.Item9;
                reallocate = true;
            }
            if (nPoints > m_Points)
            {
                if (nPoints > m_PointsAllocated)
                {
                    if (AggressiveAllocation)
                    {
                        if (nPoints > m_AllocationStep)
                        {
                            m_PointsAllocated = Math.Max(m_PointsAllocated * 2, nPoints);
                        }
                        else
                        {
                            m_PointsAllocated = m_AllocationStep;
                        }
                    }
                    else
                    {
                        m_PointsAllocated = (nPoints / m_AllocationStep + 1) * m_AllocationStep;
                    }
                    reallocate = true;
                }
                m_Points = nPoints;
                // Item9 records a size change; CommitChanges reads it to decide whether to notify
                // DataSizeChanged and try Shrink.
                m_Flags |= RenderOptions.Item9;
            }
            if (reallocate)
            {
                ApplySize();
            }
        }

        /// <summary>
        /// Skipped while a real-time buffer exists, since its length fixes the capacity. Also
        /// skipped unless the slack is at least one allocation step: 384 allocated for 200 points
        /// leaves 184, which is at least 128, so capacity drops to exactly 200.
        /// </summary>
        private void Shrink()
        {
            if (HasRealTimeBuffer)
            {
                return;
            }
            if (m_PointsAllocated - m_Points < m_AllocationStep)
            {
                return;
            }
            m_PointsAllocated = m_Points;
            m_SeriesAllocated = m_Series;
            ApplySize();
        }

        /// <summary>
        /// Applies the current capacity to each array that already has data; arrays without data
        /// are left unallocated until EnsureDataArray sizes them. Real-time state is reset
        /// afterwards because the buffer layout may have changed.
        /// </summary>
        private void ApplySize()
        {
            bool initializeHidden = InitializeHidden;
            if (m_Y.HasData)
            {
                m_Y.SetSize(m_SeriesAllocated, m_PointsAllocated, initializeHidden);
            }
            if (m_X.HasData)
            {
                m_X.SetSize(m_SeriesAllocated, m_PointsAllocated, initializeHidden);
            }
            if (m_YFrom.HasData)
            {
                m_YFrom.SetSize(m_SeriesAllocated, m_PointsAllocated, initializeHidden);
            }
            m_RealTime.ResetState();
        }

        private bool HasRealTimeBuffer
        {
            get
            {
                return m_RealTime.BufferSize != 0;
            }
        }

        private bool HasRealTimeLoop
        {
            get
            {
                return m_RealTime.Mode == RealTimeMode.Loop;
            }
        }

        /// <summary>
        /// Maps a logical point to a storage slot through the real-time buffer when one is
        /// configured; otherwise the index is returned unchanged.
        /// </summary>
        private int GetBufferIndex(int point, bool loop)
        {
            if (HasRealTimeBuffer)
            {
                return m_RealTime.ResolveIndex(point, loop);
            }
            return point;
        }

        /// <summary>
        /// Loads sample data through the ambient, either random values sized from the arguments or
        /// the contents of m_sRandomDataFile. Missing files, missing directories and permission
        /// errors are swallowed, leaving whatever data was already present.
        /// </summary>
        private void Ensure(int nSeries, int nPoints)
        {
            IDataProvider Provider;
            if (nSeries <= 0)
            {
                nSeries = (m_Series > 0) ? m_Series : DefaultSeriesCount;
            }
            if (nPoints <= 0)
            {
                nPoints = (m_Points > 0) ? m_Points : DefaultPointCount;
            }
            try
            {
                if (string.IsNullOrEmpty(m_sRandomDataFile))
                {
                    Provider = new DataProviders.RandomDataProvider(m_Ambient,
                        nSeries, nPoints, m_Ambient.CurrentDataSourceColumns);
                }
                else
                {
                    Provider = new DataProviders.TextProvider(m_sRandomDataFile);
                }
                m_Ambient.ReadFromDataProvider(Provider);
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (FileNotFoundException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            // Cleared even after a successful read, so the loaded values are not treated as real
            // data by HasRealData.
            m_Flags &= ~RenderOptions.Item2;
        }

        #endregion

        #region Implementation of IData

        SeriesAttributesCollection IData.GetSeriesAttributes()
        {
            return m_Ambient.GetSeriesAttributes(this);
        }

        ILabelCollection IData.GetValuesLegend(bool newLabels)
        {
            return m_Ambient.GetValuesLegend(this, newLabels);
        }

        /// <summary>
        /// Loop mode in the real-time settings determines whether the buffer lookup wraps.
        /// </summary>
        int IData.GetPointIndex(int point)
        {
            return GetBufferIndex(point, HasRealTimeLoop);
        }

        /// <summary>
        /// While values are being added or a buffer exists, offsets go through the real-time
        /// mapping; otherwise the offset is the point index itself.
        /// </summary>
        int IData.GetPointIndexFromOffset(int point)
        {
            if (m_RealTime.AddingValues || HasRealTimeBuffer)
            {
                return m_RealTime.MapIndex(point);
            }
            return point;
        }

        /// <summary>
        /// Sums one point across all series, split by sign, and returns the sum of magnitudes. For
        /// Y values 5, -3 and Hidden, total_p is 5, total_n is -3 and the result is 8. Zeros take
        /// the negative branch, which leaves the sum unchanged.
        /// </summary>
        double IData.GetPointTotal(int point, out double total_p, out double total_n)
        {
            double value;
            total_p = value = 0;
            total_n = value;
            for (int series = 0; series < m_Series; series++)
            {
                value = ZeroIfHidden(Y[series, point]);
                if (value > 0)
                {
                    total_p += value;
                }
                else
                {
                    total_n += value;
                }
            }
            return total_p - total_n;
        }

        /// <summary>
        /// A series of -1 means every series. total_p is the largest positive sum of any series and
        /// total_n the most negative; both start at 0. The result is the largest
        /// positive-minus-negative span. Series A with 4 and -1 has a span of 5, and series B with
        /// 2 and -6 has a span of 8, so total_p is 4, total_n is -6 and the result is 8.
        /// </summary>
        double IData.GetSeriesTotal(int series, out double total_p, out double total_n)
        {
            double value, pos, neg, largest;
            int s, p, first_series, last_series;

            if (series == -1)
            {
                first_series = 0;
                last_series = Series - 1;
            }
            else
            {
                first_series = last_series = series;
            }
            largest = 0;
            total_n = total_p = 0;
            for (s = first_series; s <= last_series; s++)
            {
                pos = neg = 0;
                p = 0;
                while (p < Points)
                {
                    value = ZeroIfHidden(Y[s, p]);
                    if (value > 0)
                    {
                        pos += value;
                    }
                    else
                    {
                        neg += value;
                    }
                    p++;
                }
                value = pos - neg;
                total_p = Math.Max(total_p, pos);
                total_n = Math.Min(total_n, neg);
                largest = Math.Max(largest, value);
            }
            return largest;
        }

        /// <summary>
        /// A point is hidden if its Y value is the sentinel, or if X holds data and its X value is
        /// the sentinel.
        /// </summary>
        bool IData.IsHidden(int series, int point)
        {
            if (IsHiddenValue(Y[series, point]))
            {
                return true;
            }
            else if (m_X.HasData)
            {
                return IsHiddenValue(X[series, point]);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Calls nest; each SuspendUpdate needs a matching ResumeUpdate before repaints and
        /// FitNewValue work again.
        /// </summary>
        void IData.SuspendUpdate()
        {
            // Maintain a counter
            m_UpdateLock++;
        }

        void IData.ResumeUpdate()
        {
            m_UpdateLock--;
        }

        /// <summary>
        /// Marks the data as real (Item1, Item2) and changed (Item8), cancels pending sample
        /// generation (Item5, Item6), then makes sure the given array can hold the indices
        /// lastSeries and lastPoint.
        /// </summary>
        void IDataEx.AdjustSize(IDataArrayEx array, int lastSeries, int lastPoint)
        {
            m_Flags |= RenderOptions.Item1 | RenderOptions.Item2 | RenderOptions.Item8;
            m_Flags &= ~(RenderOptions.Item5 | RenderOptions.Item6);
            EnsureDataArray(array, lastSeries, lastPoint);
        }

        /// <summary>
        /// Applies size changes for a single array. Pending Series or Points changes (Item3, Item4)
        /// first set capacity to the logical counts, or to the real-time buffer size, and resize
        /// every array. Indices beyond the counts then grow the logical size through NewSize,
        /// unless a real-time buffer fixes it.
        /// </summary>
        private void EnsureDataArray(IDataArrayEx array, int lastSeries, int lastPoint)
        {
            // Make sure we're in a good state to handle this
            bool resizeAll = false;
            bool repaint = false;
            if ((m_Flags & (RenderOptions.Item3 | RenderOptions.Item4)) != 0)
            {
                if (HasRealTimeBuffer)
                {
                    m_PointsAllocated = m_RealTime.BufferSize;
                }
                else
                {
                    m_PointsAllocated = m_Points;
                }
                m_SeriesAllocated = m_Series;
                m_Flags |= RenderOptions.Item9;
                m_Flags &= ~(RenderOptions.Item3 | RenderOptions.Item4);
                resizeAll = true;
                repaint = true;
            }
            if (!HasRealTimeBuffer && (lastSeries >= m_Series || lastPoint >= m_Points))
            {
                NewSize(lastSeries + 1, lastPoint + 1);
                // NewSize already calls ApplySize when it reallocates, so the full resize is not
                // repeated.
                resizeAll = false;
                repaint = true;
            }
            // The target array is always sized, even if it had no data, which is how X or YFrom
            // first get storage.
            array.SetSize(m_SeriesAllocated, m_PointsAllocated, InitializeHidden);
            if (resizeAll)
            {
                ApplySize();
            }
            if (repaint)
            {
                RequestRepaint(RepaintFlags.Refresh | RepaintFlags.RangeChanged | RepaintFlags.SizeChanged);
            }
            // Any resize invalidates the compacted copy, so compaction is queued again for
            // CommitChanges.
            if (m_CompactedBy != 0.0)
            {
                m_CompactPending = true;
            }
        }

        /// <summary>
        /// Does nothing while updates are suspended. The ambient decides whether the new value fits
        /// the series' X or Y axis. When it reports true, Item7 is set so the next CommitChanges
        /// calls AdjustAxesScale, and the repaint includes SizeChanged.
        /// </summary>
        void IDataEx.FitNewValue(int series, int point, bool xAxis, double value)
        {
            if (m_UpdateLock != 0)
            {
                return;
            }
            AxisX axisX;
            AxisY axisY;
            m_Ambient.GetSeriesAxes(series, out axisX, out axisY);
            Axis axis;
            if (xAxis)
            {
                axis = axisX;
            }
            else
            {
                axis = axisY;
            }
            if (m_Ambient.FitNewValue(axis, series, point, value))
            {
                m_Flags |= RenderOptions.Item7;
                RequestRepaint(RepaintFlags.Refresh | RepaintFlags.RangeChanged | RepaintFlags.SizeChanged);
            }
            else
            {
                RequestRepaint(RepaintFlags.Refresh | RepaintFlags.RangeChanged);
            }
        }

        int IData.RealTimeDataOffset
        {
            get
            {
                return m_RealTime.DataOffset;
            }
        }

        int IData.RealTimeLabelOffset
        {
            get
            {
                return m_RealTime.LabelOffset;
            }
        }

        int IData.RealTimeHeadPosition
        {
            get
            {
                return m_RealTime.BufferHead;
            }
        }

        /// <summary>
        /// Generates sample data unless Item1 or Item5 is set and either real data exists (Item2)
        /// or no generation was requested (Item6). Counts of zero reach Ensure, which substitutes 3
        /// series or 10 points.
        /// </summary>
        void IDataEx.RandomIfNeeded(RandomFlags flags)
        {
            if ((m_Flags & (RenderOptions.Item1 | RenderOptions.Item5)) != 0)
            {
                if ((m_Flags & RenderOptions.Item2) != 0 || (m_Flags & RenderOptions.Item6) == 0)
                {
                    return;
                }
            }
            m_Flags &= ~RenderOptions.Item6;
            m_Flags |= RenderOptions.Item1;
            m_Random = RandomFlags.None;
            Ensure(m_Series, m_Points);
        }

        /// <summary>
        /// All three arrays are reordered with the same index map so that X, Y and YFrom stay
        /// aligned per series.
        /// </summary>
        void IDataEx.ReorderSeries(int[] oldIndexes)
        {
            m_Y.ReorderSeries(oldIndexes);
            m_X.ReorderSeries(oldIndexes);
            m_YFrom.ReorderSeries(oldIndexes);
        }

        void IDataEx.ShiftData(int seriesCount)
        {
            m_Y.ShiftData(seriesCount);
            m_X.ShiftData(seriesCount);
            m_YFrom.ShiftData(seriesCount);
            // The labels move with their points; a chart without labels keeps none.
            LabelCollection labels = Labels;
            // The count is checked on every pass, but after the first insert it can no longer be
            // zero, so only an initially empty collection stops the inserts.
            for (int i = 0; labels.Count > 0 && i < seriesCount; i++)
            {
                labels.Insert(0, string.Empty);
            }
        }

        IDataEx IDataEx.CompactedData
        {
            get
            {
                return m_Compacted;
            }
        }

        #endregion

        #region Global Properties

        /// <summary>
        /// The number of data series in the array
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Series
        {
            get
            {
                return m_Series;
            }
            // Changing the count only records it (Item3, Item8) and requests a repaint; storage is
            // resized at the next CommitChanges. Item2 is set even when the value is unchanged, so
            // assigning the property always marks the data as real.
            set
            {
                if (m_Series != value)
                {
                    m_Series = value;
                    m_Flags |= RenderOptions.Item3 | RenderOptions.Item8;
                    RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.RangeChanged);
                }
                m_Flags |= RenderOptions.Item2;
            }
        }

        /// <summary>
        /// The number of data points in the array
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Points
        {
            get
            {
                return m_Points;
            }
            // Same deferred behaviour as Series, using Item4 to mark a pending point-count change.
            set
            {
                if (m_Points != value)
                {
                    m_Points = value;
                    m_Flags |= RenderOptions.Item4 | RenderOptions.Item8;
                    RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.RangeChanged);
                }
                m_Flags |= RenderOptions.Item2;
            }
        }

        /// <summary>
        /// The collection of values in the chart<br />
        /// <br />
        /// You can use the Data.Points and Data.Series to define
        /// the overall array size, although you can exceed those
        /// limits to introduce new values, if necessary.
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataArray Y
        {
            get
            {
                return m_Y;
            }
        }

        /// <summary>
        /// The collection of X values (if used) in the chart
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataArray X
        {
            get
            {
                return m_X;
            }
        }

        /// <summary>
        /// The collection of YFrom values in the chart (used for floating series)
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataArray YFrom
        {
            get
            {
                return m_YFrom;
            }
        }

        /// <summary>
        /// Allows you to access point by point access to data
        /// </summary>
        /// <param name="series">the series index (0-based)</param>
        /// <param name="point">the point index (0-based)</param>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double this[int series,int point]
        {
            get
            {
                return Y[series, point];
            }
            set
            {
                Y[series, point] = value;
            }
        }

        /// <summary>
        /// The collection of labels used in the legend or in the axis
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LabelCollection Labels
        {
            get
            {
                return (LabelCollection)m_Ambient.GetValuesLegend(this, false);
            }
        }

        /// <summary>
        /// Determines whether newly allocated slots are initialized to DataValues.Hidden
        /// </summary>
        /// <seealso cref="Hidden"/>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool InitializeHidden
        {
            get
            {
                return (m_Flags & RenderOptions.Item10) != 0;
            }
            set
            {
                if (value)
                {
                    m_Flags |= RenderOptions.Item10;
                }
                else
                {
                    m_Flags &= ~RenderOptions.Item10;
                }
            }
        }

        /// <summary>
        /// Determines whether hidden values are interpolated
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool InterpolateHidden
        {
            get
            {
                return (m_Flags & RenderOptions.Item12) != 0;
            }
            set
            {
                if (value)
                {
                    m_Flags |= RenderOptions.Item12;
                }
                else
                {
                    m_Flags &= ~RenderOptions.Item12;
                }
                RequestRepaint(RepaintFlags.RangeChanged);
            }
        }

        /// <summary>
        /// When set, the storage for points grows by doubling instead of growing in fixed increments.
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AggressiveAllocation
        {
            get
            {
                return (m_Flags & RenderOptions.Item11) != 0;
            }
            set
            {
                if (value)
                {
                    m_Flags |= RenderOptions.Item11;
                }
                else
                {
                    m_Flags &= ~RenderOptions.Item11;
                }
            }
        }

        /// <summary>
        /// Returns true when the data is compacted
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Compacted
        {
            get
            {
                return m_CompactedBy != 0;
            }
        }

        ///<summary>
        /// The step used to compact the data; 0 when the data is not compacted.
        ///</summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double CompactedBy
        {
            get
            {
                return m_CompactedBy;
            }
            set
            {
                m_CompactedBy = value;
                m_CompactPending = true;
                m_Flags |= RenderOptions.Item8;
                RequestRepaint(RepaintFlags.ValuesChanged | RepaintFlags.RangeChanged | RepaintFlags.SizeChanged);
            }
        }
        #endregion
        #region Implementation

        /// <summary>
        /// Compaction step; 0 means not compacted. It is persisted as CompactedBy and re-queued on
        /// load when nonzero.
        /// </summary>
        double m_CompactedBy;
        #endregion

        #region Methods

        /// <summary>
        /// Changes all the internal storage arrays with the Series and Points properties
        /// </summary>
        /// <returns>true if applied</returns>
        public bool CommitChanges()
        {
            if ((m_Flags & RenderOptions.Item8) == 0)
            {
                return false;
            }
            if (m_CompactPending)
            {
                Compact(m_CompactedBy);
                return true;
            }
            if ((m_Flags & (RenderOptions.Item3 | RenderOptions.Item4)) != 0)
            {
                // EnsureDataArray clears Item3 and Item4 but sets Item9, so sizeChanged below is
                // still true after this call.
                EnsureDataArray(m_Y, m_Series - 1, m_Points - 1);
            }
            bool sizeChanged = (m_Flags & (RenderOptions.Item3 | RenderOptions.Item4 | RenderOptions.Item9)) != 0;
            bool rescale = (m_Flags & RenderOptions.Item7) != 0;
            // Pending bits are cleared before the ambient callbacks, so changes raised during
            // those callbacks are kept for the next commit.
            m_Flags &= ~(RenderOptions.Item7 | RenderOptions.Item8 | RenderOptions.Item9);
            if (sizeChanged)
            {
                m_Ambient.DataSizeChanged(this);
                // Shrink runs after the ambient has been told of the new size, releasing excess
                // capacity only once the size is final.
                Shrink();
            }
            if (rescale)
            {
                m_Ambient.AdjustAxesScale();
            }
            m_Ambient.DataChanged(this);
            return true;
        }

        /// <summary>
        /// Compacts the number of visible values according to the slotting<br />
        /// <br />
        /// Compacting is useful upon raster devices (like screens or printers) as soon as the number of
        /// chart data gets larger than the number of pixels available.
        /// </summary>
        /// <param name="step">the compacting step; 0 restores the original data</param>
        public void Compact(double step)
        {
            if (step == 0.0)
            {
                UndoCompact();
                return;
            }
            ((IDataEx)this).RandomIfNeeded(RandomFlags.None);
            m_CompactedBy = step;
            m_CompactPending = false;
            if (m_Source == null)
            {
                m_Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
                m_Compacted = Duplicate();
                m_Compacted.m_Source = this;
                m_Compacted.Compact(step);
                m_Ambient.SetData(m_Compacted);
                m_Ambient.DataChanged(this);
                return;
            }

            int sourcePoints = m_Source.Points;
            Axis axis = m_Ambient.GlobalAttributes.axisX;
            // Slots start at the source's first X value when X data exists, otherwise at the X
            // axis minimum; a double.MaxValue start is treated as 0. The range spans one unit per
            // source point.
            double start = m_Source.m_X.HasData ? m_Source.X[0, 0] : axis.Min;
            if (start == double.MaxValue)
            {
                start = 0.0;
            }
            double end = start + sourcePoints;
            bool sticky = false;
            double offset = 0.0;
            IScaleCalculator calculator = axis.CreatePointSource(Ambient.ScaleInfo, m_Source);
            double stepValue = calculator.ComputeStep(start, start, step, ref sticky);
            int newPoints = 0;
            double position = start;
            int consumed = 0;
            bool hasX = m_Source.m_X.HasData;

            // Count the points resulting from the compacting; slots with X values share their
            // boundary points, so they span the gaps between the points, one fewer than the points
            while (consumed < (hasX ? sourcePoints - 1 : sourcePoints))
            {
                // A non-positive step adds no point and only asks the calculator for the next one.
                // If each step came back as 3 for 10 points without X, consumed would run 3, 6, 9
                // and 12, giving 4 compacted points.
                if (stepValue > 0.0)
                {
                    consumed += (int)stepValue;
                    position += stepValue;
                    newPoints++;
                }
                stepValue = calculator.ComputeLabelOffset(position, end, out sticky, out sticky, ref offset);
            }

            // The second pass replays the same step sequence from the start, so the fill loop sees
            // the same slots the counting loop measured.
            position = start;
            int index = 0;
            int point = 0;
            stepValue = calculator.ComputeStep(start, start, step, ref sticky);
            // Series and Points are set on this copy, so its logical size becomes the source
            // series count by the counted points.
            Series = m_Source.Series;
            Points = newPoints;
            if (hasX)
            {
                axis.SetScaleOffset(step);
            }
            // The aggregation formulas come from the source arrays; each reduces one series over
            // the inclusive slot range from..to to a single value.
            CompactFormulaHandler xFormula = m_Source.m_X.CompactFormula;
            CompactFormulaHandler yFormula = m_Source.m_Y.CompactFormula;
            while (point < newPoints)
            {
                if (stepValue > 0.0)
                {
                    int pointStart = index;
                    position += stepValue;
                    // index is reset to pointStart for every series, so all series read the same
                    // slot and index ends one width further after the loop.
                    for (int series = 0; series < m_Series; series++)
                    {
                        index = pointStart;
                        int width = (int)stepValue;
                        int from = index;
                        // Slot bounds with width 3 and 10 points. Without X they are 0–2, 3–5, 6–8
                        // and 9–9, since the last end is capped at the final point. With X the end
                        // is index + width and every slot after the first starts one later, giving
                        // 0–3, then 4–6.
                        if (hasX && from > 0)
                        {
                            from++;
                        }
                        int to = index + width;
                        if (!hasX)
                        {
                            to--;
                        }
                        to = Math.Min(to, sourcePoints - 1);
                        Y[series, point] = yFormula(m_Source.Y, series, from, to);
                        // A shared X array stores one set of X values, so it is written only for
                        // series 0.
                        if (hasX && (series == 0 || !m_X.Shared))
                        {
                            X[series, point] = xFormula(m_Source.X, series, from, to);
                        }
                        index += width;
                    }
                    point++;
                }
                stepValue = calculator.ComputeLabelOffset(position, end, out sticky, out sticky, ref offset);
            }
            RequestRepaint(RepaintFlags.PrepareImage | RepaintFlags.AutomationChanged | RepaintFlags.ValuesChanged | RepaintFlags.RangeChanged);
        }

        /// <summary>
        /// Makes compacted data restore to its original form<br />
        /// <br />
        /// Compacting is useful upon raster devices (like screens or printers) as soon as the number of
        /// chart data gets larger than the number of pixels available.
        /// </summary>
        public void UndoCompact()
        {
            m_Ambient.SetData(this);
            m_CompactPending = false;
            m_CompactedBy = 0.0;
            m_Ambient.GlobalAttributes.axisX.SetScaleOffset(0.0);
            m_Ambient.DataChanged(this);
            RequestRepaint(RepaintFlags.PrepareImage | RepaintFlags.AutomationChanged | RepaintFlags.ValuesChanged | RepaintFlags.RangeChanged);
        }

        /// <summary>
        /// Recalculates all the axes in the chart and fits both the axis ranges and
        /// scales to the currently loaded data<br />
        /// </summary>
        public void RecalculateScale()
        {
            if (!m_Y.HasData)
            {
                return;
            }
            if ((m_Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.AcumScale) != 0)
            {
                Axis axis = m_Ambient.GlobalAttributes.axisY;
                if (axis.AutoScale)
                {
                    double max, min;
                    ((IData)this).GetSeriesTotal(-1, out max, out min);
                    axis.Min = min;
                    axis.Max = max;
                    // AutoScale is assigned true again after Min and Max, so it ends true whatever
                    // those setters do to it.
                    axis.AutoScale = true;
                }
                return;
            }

            Stacked stacked;
            if ((m_Ambient.GlobalAttributes.typeProp & GalleryProp.Stacked) != 0)
            {
                stacked = m_Ambient.GlobalAttributes.stacked;
            }
            else
            {
                stacked = Stacked.No;
            }
            if (stacked == Stacked.Stacked100)
            {
                Axis axisY = m_Ambient.GlobalAttributes.axisY;
                if (axisY.AutoScale)
                {
                    // The ceiling is 1 when labels are shown as percentages and 100 otherwise. The
                    // floor goes to -max only if the axis minimum was already negative, otherwise
                    // to 0.
                    double max = (axisY.LabelsFormat.Format == AxisFormat.Percentage) ? 1 : 100;
                    axisY.Min = (axisY.Min < 0.0) ? -max : 0.0;
                    axisY.Max = max;
                    axisY.AutoScale = true;
                }
                return;
            }

            m_Ambient.ResetAxesScale();
            // Stack totals are kept per Y axis and cleared for each point, so different axes and
            // different points never share a running total.
            Dictionary<AxisY, StackSums> sums = new Dictionary<AxisY, StackSums>();
            for (int point = 0; point < m_Points; point++)
            {
                sums.Clear();
                for (int series = 0; series < m_Series; series++)
                {
                    if (!m_Ambient.IsSeriesVisible(series))
                    {
                        continue;
                    }
                    AxisX axisX;
                    AxisY axisY;
                    m_Ambient.GetSeriesAxes(series, out axisX, out axisY);
                    double value = Y[series, point];
                    if (axisY.AutoScale && !IsHiddenValue(value))
                    {
                        StackSums sum;
                        if (m_Ambient.IsSeriesStacked(series))
                        {
                            sums.TryGetValue(axisY, out sum);
                            if (sum == null)
                            {
                                sum = new StackSums();
                                sums[axisY] = sum;
                            }
                            // Stacked values extend the running total of their sign, and the axis
                            // takes in the total rather than the raw value. Stacked 3, 4 and -2 on
                            // one axis add 3, 7 and -2.
                            if (value >= 0.0)
                            {
                                sum.PositiveTotal += value;
                                axisY.IncludeValue(sum.PositiveTotal);
                            }
                            else
                            {
                                sum.NegativeTotal += value;
                                axisY.IncludeValue(sum.NegativeTotal);
                            }
                        }
                        else
                        {
                            // A non-stacked series replaces the axis entry with fresh totals and
                            // adds its own value, plus its YFrom value when YFrom holds data.
                            sums[axisY] = sum = new StackSums();
                            if (value >= 0.0)
                            {
                                sum.PositiveTotal = value;
                            }
                            else
                            {
                                sum.NegativeTotal = value;
                            }
                            axisY.IncludeValue(value);
                            if (m_YFrom.HasData)
                            {
                                axisY.IncludeValue(YFrom[series, point]);
                            }
                        }
                    }
                    // X values are included even when the Y value is hidden or the Y axis is not
                    // auto-scaled; only invisible series are skipped entirely.
                    if (m_X.HasData)
                    {
                        axisX.IncludeValue(X[series, point]);
                    }
                }
            }
            m_Ambient.AdjustAxesScale();
        }

        /// <summary>
        /// Removes all the series from the chart
        /// </summary>
        public void Clear()
        {
            m_Flags |= RenderOptions.Item5;

            m_Y.Clear();
            m_X.Clear();
            m_YFrom.Clear();
            m_RealTime.ResetState();

            m_Series = m_Points = 0;
            m_Flags &= ~(RenderOptions.Item1 | RenderOptions.Item2);

            m_Ambient.ResetAxesScale();
            ((IAmbient)m_Ambient).Repaint(RepaintFlags.ValuesChanged);
        }

        /// <summary>
        /// Removes a single series from the chart
        /// </summary>
        public void RemoveSeries(int seriesIndex)
        {
            if (seriesIndex >= m_Series)
            {
                throw new ArgumentOutOfRangeException("seriesIndex");
            }
            m_Series--;
            m_Y.RemoveSeries(seriesIndex);
            m_X.RemoveSeries(seriesIndex);
            m_YFrom.RemoveSeries(seriesIndex);
            m_Ambient.RemoveSeriesAttributes(seriesIndex);
            ((IAmbient)m_Ambient).Repaint(RepaintFlags.AutomationChanged | RepaintFlags.ValuesChanged | RepaintFlags.RangeChanged);
        }
        #endregion

        /// <summary>
        /// Running positive and negative totals for one Y axis at the current point in
        /// RecalculateScale.
        /// </summary>
        private class StackSums
        {
            public double NegativeTotal;
            public double PositiveTotal;
        }
    }
}
