/*
 * Holds a table of doubles for a chart's data object, with one row per series and one column per
 * point, either for X values or for another value set. When shared, which X arrays are by default,
 * only row 0 exists and every series reads from it. Writes go through the data object: the point
 * offset is mapped to an index, AdjustSize may resize this array, the value is stored, and then
 * FitNewValue is called. Reads map the point with GetPointIndex and return 1e108 for a series or
 * point outside the table. SetSize can fill new slots with that same value.
 */
namespace DravoTec.NetIEClient 
{
	using System;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using DravoTec.NetIEClient;
	using DravoTec.NetIEClient.Adornments;

	/*------------------------------------------------------------------------*/
	public class DataArray : Internal.IDataArrayEx, Internal.IPersistable
	{
		Internal.IDataEx	m_data;
		double[][]	m_values;
		bool		m_bIsXArray;
		CompactFormulaHandler m_compactFormula = CompactFormulas.Last;
		/// <summary>
		/// m_nseries and m_npoints record the table's dimensions, which the indexer and the
		/// resizing code rely on.
		/// </summary>
		int		m_nseries;
		int		m_npoints;
		bool		m_bShare;
		/*--------------------------------------------------------------------*/
		public DataArray()
		{}
		protected internal DataArray(Internal.IDataEx data, bool isXValue)  
			: this()
		{
			m_data = data;
			m_bIsXArray = isXValue;
			// X arrays start out shared.
			m_bShare = m_bIsXArray;
		}
		/*--------------------------------------------------------------------*/
		void Internal.IPersistable.Serialize(bool bWrite, Internal.IPersistBase persist)
		{
			m_values = (double[][])persist.Serialize("Data", m_values, null, Internal.ObjFlags.SERIALIZE_SPARSE);
			persist.Serialize("IsXValue", ref m_bIsXArray, false);
			persist.Serialize("Shared", ref m_bShare, false);
			// Only a load needs to rebuild the counts. The point count is taken from row 0, which
			// assumes that all rows have the same length.
			if (bWrite == true) 
				return;
			if (m_values!=null && m_values.Length>0) 
			{
				m_nseries = m_values.Length;
				m_npoints = m_values[0].Length;
			}else
				m_npoints = m_nseries = 0;
		}
		/*--------------------------------------------------------------------*/
		public void SetSize(int seriesCount, int pointCount, bool allocHidden)
		{
			// A shared array always keeps one row, whatever series count is asked for.
			if (m_bShare) seriesCount = 1;
			if (seriesCount==m_nseries && pointCount==m_npoints)
				return;
			double[][]	oldValues = m_values;
			m_values = new double[seriesCount][];
			int	copySeries = 0;
			if (oldValues!=null) 
			{
				copySeries = Math.Min(seriesCount, m_nseries);
				int	temp = Math.Min(pointCount, m_npoints);
				// If only the series count changes, the kept rows are reused by reference.
				// Otherwise each kept row is copied into a new row of pointCount entries. Example:
				// going from 2x5 to 2x8 with allocHidden copies 5 values per row and sets the last
				// 3 to 1e108.
				if (pointCount==m_npoints)	// Handle series capacity.
				{
					for (int i=0; i<copySeries; i++)
						m_values[i] = oldValues[i];
				}
				else	// Handle point capacity.
				{
					for (int i=0; i<copySeries; i++) 
					{
						m_values[i] = new double[pointCount];
						for (int j=0; j<temp; j++)
							m_values[i][j] = oldValues[i][j];
						if (allocHidden==true)
							for (int j=temp; j<pointCount; j++)
								m_values[i][j] = 1e108;
					}
				}
			}
			// Rows beyond the old count are new; they hold zeros, or 1e108 when allocHidden is
			// set.
			for (int i=copySeries; i<seriesCount; i++) 
			{
				m_values[i] = new double[pointCount];
				if (allocHidden==true) for (int j=0; j<pointCount; j++)
										   m_values[i][j] = 1e108;
			}

			m_nseries = seriesCount;
			m_npoints = pointCount;
		}
		/*--------------------------------------------------------------------*/
		void Internal.IDataArrayEx.ReorderSeries(int[] iy1)
		{
			// New row i is old row iy1[i], so iy1 needs at least m_nseries entries. A shared array
			// has only one row, so there is nothing to reorder.
			if (m_values==null) return;
			if (m_bShare) return;
			double[][]	values = m_values;
			m_values = new double[m_nseries][];
			for (int i=0; i<m_nseries; i++) m_values[i] = values[iy1[i]];
		}
		/*--------------------------------------------------------------------*/
		void Internal.IDataArrayEx.RemoveSeries(int series)
		{	
			// An index at or above the count is ignored. Example: with 4 rows, removing 1 keeps
			// old rows 0, 2 and 3. The point count is left unchanged.
			if (series<m_nseries) 
			{
				double[][] temp=m_values;
				m_values = new double[(--m_nseries)][];
				for (int i=0; i<series; i++) m_values[i] = temp[i];
				for (int i=series+1; i<=m_nseries; i++) m_values[i-1] = temp[i];
			}
		}
		/*--------------------------------------------------------------------*/
		Internal.IDataEx Internal.IDataArrayEx.Data { get {return m_data;} set {m_data=value;}}
		/*--------------------------------------------------------------------*/
		void Internal.IDataArrayEx.ShiftData(int num)
		{
			// Values move right by num within the data object's point count, working from the end
			// down so that no source is overwritten before it is read. Example: with 5 points and
			// num 2, [4]=[2], [3]=[1], [2]=[0], and slots 0 and 1 are left for the caller.
			int nPointsNew=m_data.Points;
			if (m_values!=null) for (int i=0; i<m_nseries; i++)
				for (int j=nPointsNew-1; j>=num; j--) m_values[i][j] = m_values[i][j-num];
		}
		/*--------------------------------------------------------------------*/
		public double this[int series, int point]
		{
			get 
			{		
				// Reading before any table exists throws instead of returning a value.
				if (m_values==null)
					throw new ArgumentOutOfRangeException("series");
				if (m_bShare==true) series=0;
				if (series >= m_nseries) return 1e108;
				// Missing cells return the same value that SetSize writes into hidden slots; the
				// bounds are checked before the point is mapped through GetPointIndex.
				if (point >= m_npoints) return 1e108;
				return m_values[series][m_data.GetPointIndex(point)];
			}
			set 
			{
				// Writing a series above 0 ends sharing, so that series then gets its own row.
				// AdjustSize runs before the store so that the row and the point exist.
				if (series>0) m_bShare = false;
				point = m_data.GetPointIndexFromOffset(point);
				m_data.AdjustSize(this, series, point);
				// When there is still no table, the store is skipped but FitNewValue is still told
				// about the value.
				if (m_values!=null)
					m_values[series][point] = value;
				m_data.FitNewValue(series, point, m_bIsXArray, value);
			}
		}
		/*--------------------------------------------------------------------*/
		public double this[int point] { get {return this[0, point];} set {this[0, point] = value;}}
		/*--------------------------------------------------------------------*/
		public void Clear() 
		{
			// After Clear, HasData is false and reading through the indexer throws until the table
			// is sized again.
			m_values = null;
			m_nseries = m_npoints = 0;
		}
		/*--------------------------------------------------------------------*/
		public bool HasData { get { return m_values!=null; } }
		/*--------------------------------------------------------------------*/
		public CompactFormulaHandler CompactFormula {get {return m_compactFormula;} set {m_compactFormula=value;}}
		/*--------------------------------------------------------------------*/
		public bool	Shared { get {return m_bShare;} set {m_bShare=value; if (m_values!=null) SetSize(1, m_npoints, true);} }
	}
}
