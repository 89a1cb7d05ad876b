/*
 * Paints chart series point by point, one call per painted value. RenderMarkers sets a widened
 * clip region and repeats BeginLoop, CreateGDIObjects, ScanPoints and EndLoop while m_nValues
 * stays positive. ScanPoints flags values outside the axis range, clips the segment from the
 * previous pixel position, and paints any extra boundary points. It raises the marker events
 * around the gallery paint. The gallery's Paint returns how to advance, and EndLoop moves the
 * series/point cursor by that. UpdateClusterLayout keeps the cluster index, side index and
 * stacking accumulators in step as the cursor crosses series groups.
 */
namespace DravoTec.NetIEClient
{
	using System.Drawing;
	using DravoTec.NetIEClient.Internal;

	internal sealed partial class SeriesPaintMark:PaintMarkBase
	{
		/// <summary>
		/// Advances the cursor after one point is painted. A nonzero nChangeSeries steps to the next series
		/// at the same point, wrapping to the next point after the last series. A nonzero nChangePoint steps
		/// to the next point of the same series, moving to the next series after the last point.
		/// </summary>
		public override void EndLoop( int nChangeSeries , int nChangePoint )
		{
			m_previousSeries = m_currentSeries;
			m_previousPoint = m_currentPoint;

			if ( nChangeSeries != 0 )
			{
				// Set once this pass has moved on to the next point. If the search then fails at
				// the last point, it can stop without resetting the point.
				bool l_bWrapped = false;
				int l_startCluster = m_nCluster;

				// Loops until a series is found that belongs to the same gallery and cluster the
				// pass started in. Hidden series are skipped when the visible multi-flag is set or
				// m_panes is not null.
				while ( true )
				{
					int l_lastSeries = m_currentSeries;
					bool l_bAdvanced = false;

					if ( m_currentSeries != m_lastSeries )
					{
						l_bAdvanced = true;
						m_currentSeries += m_seriesSign;
					}
					else
					{
						// At the last series, restart at the first series. Only move to the next
						// point if one remains; otherwise the point stays and the check near the
						// loop end ends the search.
						m_currentSeries = m_firstSeries;

						if ( m_currentPoint != m_lastPoint )
						{
							l_bWrapped = true;
							// Runs before the cluster and side reset below, so any index it
							// advances is overwritten with the starting index for the direction: 0
							// going forward, the last index going backward.
							this.UpdateClusterLayout ( l_lastSeries );

							m_nCluster = ( m_seriesSign > 0 ) ? ( 0 ) : ( m_nDepth - 1 );
							m_nSide = ( m_seriesSign > 0 ) ? ( 0 ) : ( m_nSideBySide - 1 );
							m_currentPoint += m_pointSign;
							m_nThisCluster = GetReqSeries ( m_currentSeries );
						}
					}

					SeriesAttributes l_seriesAttributes = m_chart.GetSeriesAttributes ( m_currentSeries );
					bool l_bVisible = l_seriesAttributes.Visible;
					Gallery l_gallery = l_seriesAttributes.Gallery;

					// A skipped series never reaches UpdateClusterLayout, so it doesn't count down
					// the cluster. The next kept series passes the hidden one as its previous
					// series.
					if ( !l_bVisible && ( IsMulti ( MultiFlag.Visible ) || m_panes != null ) )
						continue;

					if ( l_bAdvanced )
						this.UpdateClusterLayout ( l_lastSeries );

					// Without the gallery multi-flag, any series reached is accepted. With it, the
					// series must have the current gallery and the cluster index must be unchanged
					// from the pass start.
					bool l_bFound;
					if ( !IsMulti ( MultiFlag.Gallery ) )
						l_bFound = true;
					else if ( m_attributesThis.gallery != l_gallery )
						l_bFound = false;
					else
						l_bFound = ( l_startCluster == m_nCluster );

					if ( l_bFound )
						break;

					// No match and no wrap at the final point: rewind the point to the first and
					// give up the search.
					if ( !l_bWrapped && m_currentPoint == m_lastPoint )
					{
						m_currentPoint = m_firstPoint;
						break;
					}
				}
			}

			if ( nChangePoint != 0 )
			{
				if ( m_currentPoint != m_lastPoint )
				{
					m_currentPoint += m_pointSign;
				}
				else if ( m_currentSeries != m_lastSeries )
				{
					m_currentPoint = m_firstPoint;
					int l_currentSeries = m_currentSeries;
					bool l_bVisible;

					// Steps at least one series and skips hidden ones under the same rule as
					// above. It stops at the last series even if that one is hidden.
					do
					{
						m_currentSeries += m_seriesSign;
						l_bVisible = m_ambient.IsSeriesVisible ( m_currentSeries );
					}
					while ( m_currentSeries != m_lastSeries && ( IsMulti ( MultiFlag.Visible ) || m_panes != null ) && !l_bVisible );

					// Called once with the series the point run ended on, not once per skipped
					// series.
					this.UpdateClusterLayout ( l_currentSeries );
				}
			}

			// RenderMarkers stops when this count is no longer positive.
			m_nValues--;
			m_attributesThis.markerShape = m_nOriginalMarkerShape;
			m_gx.CurrentObject = null;
		}

		private void UpdateClusterLayout(int previousSeries)
		{
			// Countdown of series left in the current group. Nothing changes until it reaches
			// zero: with RequiredSeries 2, the first call returns here and the second acts.
			m_nThisCluster--;

			if ( m_nThisCluster != 0 )
				return;

			SeriesAttributes l_sThis = m_chart.GetSeriesAttributes ( previousSeries );
			Gallery l_currentGallery = l_sThis.Gallery;
			GalleryProp l_seriesTypeTemp = l_sThis.TypeProp;
			SeriesAttributes l_sNext = m_chart.GetSeriesAttributes ( m_currentSeries );
			Gallery l_seriesGallery = l_sNext.Gallery;
			GalleryProp l_seriesType = l_sNext.TypeProp;

			bool l_bNewGroup;

			// Without multi-stacking, any stacked setting keeps the next series in the same group.
			// With it, both series' gallery types must allow stacking and the galleries must
			// match. Going forward, the next series' Stacked flag decides; going backward, the
			// previous series' flag decides.
			if ( !m_scaleInfo.m_multiStacked )
			{
				l_bNewGroup = ( m_attributesThis.stacked == Stacked.No );
			}
			else if ( m_seriesSign >= 0 )
			{
				bool l_bNextStacked = m_chart.GetSeriesAttributes ( m_currentSeries ).Stacked && ( l_seriesType & GalleryProp.Stacked ) != 0;
				l_bNewGroup = !( l_bNextStacked && ( l_seriesTypeTemp & GalleryProp.Stacked ) != 0 && l_currentGallery == l_seriesGallery );
			}
			else
			{
				bool l_bThisStacked = m_chart.GetSeriesAttributes ( previousSeries ).Stacked && ( l_seriesTypeTemp & GalleryProp.Stacked ) != 0;
				l_bNewGroup = !( l_bThisStacked && ( l_seriesType & GalleryProp.Stacked ) != 0 && l_currentGallery == l_seriesGallery );
			}

			if ( l_bNewGroup )
			{
				// A new group starts its stack sums from zero.
				m_dAcumMax = 0d;
				m_dAcumMin = 0d;
			}

			m_nThisCluster = l_sNext.RequiredSeries;

			if ( !l_bNewGroup )
				return;

			if ( IsFlag ( AttributesFlags.Cluster ) )
			{
				// Wraps within depth, e.g. depth 3 going forward: 2 + 1 = 3 becomes 0; going
				// backward, -1 becomes 2.
				m_nCluster += m_seriesSign;

				if ( ( m_seriesSign > 0 && m_nCluster >= m_nDepth ) || ( m_seriesSign < 0 && m_nCluster < 0 ) )
					m_nCluster = ( m_seriesSign > 0 ) ? ( 0 ) : ( m_nDepth - 1 );
			}
			else if ( !IsMulti ( MultiFlag.Gallery ) || ( l_seriesTypeTemp & GalleryProp.SideBySide ) != 0 )
			{
				m_nSide += m_seriesSign;

				if ( ( m_seriesSign > 0 && m_nSide >= m_nSideBySide ) || ( m_seriesSign < 0 && m_nSide < 0 ) )
					m_nSide = ( m_seriesSign > 0 ) ? ( 0 ) : ( m_nSideBySide - 1 );
			}
		}

		private static StringAlignment InvertAlignment(StringAlignment alignment)
		{
			// Swaps Near and Far; Center is returned unchanged.
			return alignment == StringAlignment.Near
				? StringAlignment.Far
				: alignment == StringAlignment.Far
				? StringAlignment.Near
				: alignment;
		}

		private void SetClipRegion(Rectangle clipRect)
		{
			// Extends the right edge and raises the top by the 3D depth offset; the bottom edge
			// stays put because Y drops by the same amount Height grows. The rectangle is a copy,
			// so the caller's is unchanged.
			clipRect.Width += m_scaleInfo.m_zDesp;
			clipRect.Height += m_scaleInfo.m_zDesp;
			clipRect.Y -= m_scaleInfo.m_zDesp;

			if ( m_regionClip != null )
			{
				m_regionClip.Dispose ();
				m_regionClip = null;
			}

			m_regionClip = new Region ( clipRect );
		}

		public void RenderMarkers()
		{
			int l_begin = 0;
			int l_end = 1;

			// ScanPoints raises marker events only while this is false.
			m_bDetecting = false;

			// Saved here and restored as the clip after the loop.
			m_regionFull = m_gx.Clip;

			this.SetClipRegion ( new Rectangle ( m_rcChart.X, m_rcChart.Y, m_rcChart.Width, m_rcChart.Height ) );

			bool l_bNone = m_modeHighlight == Internal.Highlight.HighlightModes.None;

			// Radar paints all its series in one call and can take more values than they have,
			// so the count may pass zero.
			while ( m_nValues > 0 )
			{
				BeginLoop ();
				CreateGDIObjects ( l_bNone );
				this.ScanPoints ( out l_begin, out l_end );
				EndLoop ( l_begin, l_end );
			}

			// Labels collected during the loop are arranged after every point is painted.
			if ( m_labelOrganizer != null )
			{
				m_labelOrganizer.ArrangeAndPaint ( m_gx, m_bConnected );
			}

			m_gx.Clip = m_regionFull;

			if ( m_regionFull != null )
			{
				m_regionFull.Dispose ();
			}

			m_regionClip.Dispose ();
			m_regionClip = null;
			m_regionFull = null;
			m_gx.CurrentObject = null;
		}

		public void ScanPoints ( out int changeSeries, out int changePoint )
		{
			Outside l_isOutside = Outside.None;

			Point[] l_points = new Point[3];

			int l_nPoints = 0;

			int l_oldFirst;

			if (m_hidden == false)
			{
				// With the percentage-replace accumulate flag, a value within 0.0001 beyond either
				// Y limit is not flagged as outside.
				double l_dInflate = ( m_nAccumulate & ACCUMFLAG.ReplacePercentage ) != 0 ? 0.0001 : 0;

				if (m_dValue + l_dInflate < m_minY)
				{
					// The side depends on axis direction: with negative pixels per unit, a value
					// below the minimum is flagged Down, otherwise Up.
					l_isOutside |= ( ( m_axisY.PixelsPerUnit < 0 ) ? Outside.Down : Outside.Up );
				}

				if ( m_dValue > m_maxY + l_dInflate)
				{
					l_isOutside |= ( ( m_axisY.PixelsPerUnit < 0 ) ? Outside.Up : Outside.Down );
				}

				if (m_scaleInfo.m_bUseXData)
				{
					double l_xValue = m_scaleInfo.m_data.X[m_currentSeries, m_currentPoint];

					if (l_xValue < m_minX)
					{
						l_isOutside |= ( ( m_axisX.PixelsPerUnit < 0 ) ? Outside.Right : Outside.Left );
					}

					if (l_xValue > m_maxX)
					{
						l_isOutside |= ( ( m_axisX.PixelsPerUnit < 0 ) ? Outside.Left : Outside.Right );
					}
				}

				if ( ( m_dwTypeProp & GalleryProp.NoClip ) == 0 )
				{
					DravoTec.NetIEClient.Internal.RECT l_rcClip = new DravoTec.NetIEClient.Internal.RECT ( m_minXPix, m_minYPix, m_maxXPix, m_maxYPix );

					DravoTec.NetIEClient.Internal.RECT l_rcSegment = new DravoTec.NetIEClient.Internal.RECT ( m_xyLastIndex, m_xyLastValue, m_xyIndex, m_xyValue );

					// Straight clipping needs a connected gallery and a point other than the
					// first. The series must be unstacked, not multi-stacked, and not following a
					// hidden point, and its type must lack ClipStraight.
					bool l_bClippedStraight = m_bConnected && m_currentPoint != m_firstPoint && m_attributesThis.stacked == Stacked.No && !m_scaleInfo.m_multiStacked && ( m_dwTypeProp & GalleryProp.ClipStraight ) == 0 && !m_hiddenLast;

					ClipSegmentToRect (

						ref l_rcClip,

						ref l_rcSegment,

						( int ) m_scaleInfo.m_xSign,
						( int ) m_scaleInfo.m_ySign,

						l_bClippedStraight,

						m_scaleInfo.m_bUseXData,

						l_isOutside,

						m_clippedFlags,

						ref l_points,
						ref l_nPoints
					);
				}
			}

			// Keeps this point's unclipped position as the start of the next segment before the
			// clip output replaces it.
			m_xyLastValue = m_xyValue;
			m_xyLastIndex = m_xyIndex;

			m_clippedFlagsLast = m_clippedFlags;

			l_oldFirst = m_firstPoint;

			// Two or more points means the segment crosses the clip edge. Each crossing point
			// except the last is painted as an extra point, with the value set to double.MaxValue
			// and the point range temporarily widened. Painting is suppressed if clipped
			// horizontally.
			if ( l_nPoints > 1 )
			{
				double l_oldValue = m_dValue;
				m_dValue = double.MaxValue;
				int l_oldLast = m_lastPoint;

				m_lastPoint += m_lastPoint > m_firstPoint ? 1 : -1;
				bool l_bPaintX = m_bPaint;

				m_bPaint = m_bPaint && ( m_clippedFlags & Outside.Horizontal ) == 0;

				m_xyIndex = l_points[0].X;
				m_xyValue = l_points[0].Y;

				GetPointPos ();

				int l_begin;
				int l_end;
				this.PaintGallery (out l_begin, out l_end);

				m_firstPoint += m_lastPoint > m_firstPoint ? -1 : 1;
				m_bPaint = l_bPaintX;

				m_clippedFlagsLast = Outside.Up;
				m_hiddenLast = m_hidden;

				// A third point is a second crossing, painted with no clip flags.
				if (l_nPoints > 2)
				{
					m_clippedFlags = Outside.None;
					m_xyIndex = l_points[1].X;
					m_xyValue = l_points[1].Y;
					GetPointPos ();
					this.PaintGallery (out l_begin, out l_end);
				}

				m_dValue = l_oldValue;
				m_lastPoint = l_oldLast;
			}

			// The real point is drawn at the last clipped position; with nothing returned and the
			// value outside, it is not painted unless the gallery opts out of clipping.
			if ( l_nPoints != 0 )
			{
				m_xyIndex = l_points[l_nPoints - 1].X;
				m_xyValue = l_points[l_nPoints - 1].Y;
			}
			else if ( l_isOutside != Outside.None )
			{
				if ( ( m_dwTypeProp & GalleryProp.NoClip ) == 0 )
				{
					m_bPaint = false;
				}
			}

			m_clippedFlags = l_isOutside;

			bool l_bValid = IsStyle ( ChartStyles.PaintMarker ) && !m_bDetecting && !m_hidden;

			GetPointPos();

			if (l_bValid)
			{
				PaintMarkerEventArgs l_eventArgs = new PaintMarkerEventArgs ( m_gx.Graphics, m_currentSeries, m_currentPoint, m_engine3D.Project ( ref m_p3DMarker ) );
				m_chart.OnPrePaintMarker ( l_eventArgs );
				// A handled pre-event suppresses painting, but the post-paint event below still
				// fires.
				if ( l_eventArgs.Handled )
				{
					m_bPaint = false;
				}
			}

			// These outputs go back through RenderMarkers into EndLoop.
			this.PaintGallery ( out changeSeries, out changePoint );

			m_firstPoint = l_oldFirst;
			m_hiddenLast = m_hidden;
			// Restores the unclipped position saved earlier, so the next point's segment starts
			// from it.
			m_xyIndex = m_xyLastIndex;
			m_xyValue = m_xyLastValue;

			Point l_markerPoint = m_engine3D.Project ( ref m_p3DMarker );

			if ( !m_bConnected && !m_hidden && m_bPaint )
			{
				PaintCurrentPointLabel ( l_markerPoint, false );
			}

			if ( l_bValid )
			{
				m_chart.OnPaintMarker ( new PaintMarkerEventArgs ( m_gx.Graphics, m_currentSeries, m_currentPoint, l_markerPoint ) );
			}
		}

	private void PaintGallery ( out int changeSeries , out int changePoint )
	{
		m_attributesThis.galleryType.Paint ( m_attributesThis.galleryIndex , this , out changeSeries , out changePoint );
		// Marks that at least one paint has run in this pass.
		m_bFirst = false;
	}
	}
}
