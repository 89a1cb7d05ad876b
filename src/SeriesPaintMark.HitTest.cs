/*
 * Finds the chart element under a point (x, y) and returns it as an IUIObject, or null when
 * nothing is there. HitTestMarker is the broad search: it tries axes and panes, lets a gallery
 * type that implements IGalleryTypeHitTest answer, then scans points with
 * BeginLoop/ScanPoints/EndLoop, and falls back to HitTestLayout when no point matches.
 * HitTestSeries first tries layout items; inside the plot it picks a series, either from a grid
 * cell or from the full series range, then lets the gallery type hit-test itself or paints it and
 * reads the change counts. Both methods rely on shared paint state (m_currentSeries,
 * m_currentPoint, m_bHitMarker, m_p3DMarker) that the scanning and painting calls update, so the
 * steps must run in the order written.
 */
using System.Drawing;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient {
internal sealed partial class SeriesPaintMark : PaintMarkBase {
  private IUIObject HitTestSeries(bool inPlot,int x,int y) {
    IUIObject uiObject = this.HitTestLayout(inPlot,x,y,false);
    if (uiObject != null) {
      return uiObject;
    }
    if (!inPlot) {
      return null;
    }
    int seriesCount = this.m_scaleInfo.m_seriesCount;
    // A grid of cells is used when more than one series is visible and the gallery either shows
    // one series per cell or the multi-gallery flag is set.
    if (this.m_scaleInfo.m_visibleSeriesCount > 1 && ((this.m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || this.IsMulti(MultiFlag.Gallery))) {
      // Example: 5 visible series with depth 1 give 5 cells; if ComputeGridColumns returns 3, rows
      // = (5 + 2) / 3 = 2.
      int cellCount = this.m_scaleInfo.m_visibleSeriesCount - this.m_scaleInfo.m_nDepth + 1;
      int columns = this.ComputeGridColumns();
      int rows = (cellCount + columns - 1) / columns;
      int cellWidth = (this.m_scaleInfo.m_rcChart.right - this.m_scaleInfo.m_rcChart.left) / columns;
      int cellHeight = (this.m_scaleInfo.m_rcChart.bottom - this.m_scaleInfo.m_rcChart.top) / rows;
      // Integer division of the offset inside m_rcChart gives the cell. A 300-wide chart with 3
      // columns has cellWidth 100, so x = 250 past the left edge lands in column 2.
      int column = (x - this.m_scaleInfo.m_rcChart.left) / cellWidth;
      int row = (y - this.m_scaleInfo.m_rcChart.top) / cellHeight;
      // Cells are numbered row by row, so row 1, column 2 of a 3-column grid is cell 5.
      int cell = row * columns + column;
      // With every series visible and no multi-gallery flag, the cell maps straight to a series by
      // multiplying by the series each cell consumes, as painting steps through them.
      if (!this.IsMulti(MultiFlag.Gallery) && this.m_scaleInfo.m_visibleSeriesCount == seriesCount) {
        this.m_currentSeries = cell * this.m_attributesBase.GetReqSeries();
      }
      else {
        // Walks series in steps of each one's RequiredSeries and counts only visible ones. It
        // stops at the first visible series whose visible index reaches the cell. If the cell is
        // past the last visible series, series ends at or beyond seriesCount and the check below
        // returns null.
        int series = 0;
        int visibleIndex = 0;
        while (series < seriesCount) {
          SeriesAttributes seriesAttributes = this.m_chart.GetSeriesAttributes(series);
          if (seriesAttributes.Visible) {
            if (visibleIndex >= cell) {
              break;
            }
            visibleIndex++;
          }
          series += seriesAttributes.RequiredSeries;
        }
        this.m_currentSeries = series;
      }
      // First, current and last are all set to the one chosen series, so the following attribute
      // load and hit test cover only that cell.
      this.m_lastSeries = this.m_currentSeries;
      this.m_firstSeries = this.m_currentSeries;
      if (this.m_currentSeries >= seriesCount) {
        return null;
      }
      this.ArrangeSeriesRect(columns,cell,(int)this.m_attributesBase.volume);
    }
    else {
      this.m_firstSeries = this.m_scaleInfo.m_firstSeries;
      this.m_currentSeries = this.m_firstSeries;
      this.m_lastSeries = this.m_scaleInfo.m_lastSeries;
      // The whole plot is arranged as a single cell: one column, cell index -1, and 100 in the
      // slot where the grid path passes the volume.
      this.ArrangeSeriesRect(1,-1,100);
    }
    this.LoadSeriesAttributes(this.m_currentSeries);
    this.ConfigurePointLabels(true);
    int galleryIndex = this.m_attributesBase.galleryIndex;
    IGalleryType galleryType = this.m_attributesBase.galleryType;
    bool hit = false;
    IGalleryTypeHitTest galleryTypeHitTest = galleryType as IGalleryTypeHitTest;
    IUIObject pointObject = null;
    if (galleryTypeHitTest != null) {
      // A gallery type with its own hit test answers directly and may supply the hit object
      // itself.
      if (galleryTypeHitTest.HitTest(galleryIndex,this,x,y,out pointObject)) {
        hit = true;
      }
    }
    else {
      int changeSeries;
      int changePoint;
      // Otherwise the gallery is painted with m_bAxis cleared, between Setup3DEngine and
      // RestoreEngine3D. The point counts as hit only when both change outputs come back zero.
      this.m_bAxis = false;
      this.Setup3DEngine();
      galleryType.Paint(galleryIndex,this,out changeSeries,out changePoint);
      this.RestoreEngine3D();
      if (changeSeries == 0 && changePoint == 0) {
        hit = true;
      }
    }
    // If the hit came without an object, a PointInteraction is built for the current series and
    // point. It counts as on the marker unless the InBetween flag is set.
    if (hit && pointObject == null) {
      pointObject = new PointInteraction(this.m_chart,this.m_currentSeries,this.m_currentPoint,(this.m_flags & PaintMarkFlags.InBetween) == 0,this.m_connectedMarkers);
    }
    return pointObject;
  }
  /// <summary>
  /// When checkAxes is set and the style is not OnlyChart, this tests X axes and then panes.
  /// Outside the plot it tests titles, but only when ShouldSerializeTitles is true. The first
  /// non-null result wins.
  /// </summary>
  private IUIObject HitTestLayout(bool inPlot,int x,int y,bool checkAxes) {
    Rectangle[] marginsArray = this.m_scaleInfo.GetMarginsArray();
    if (checkAxes && !this.IsStyle(ChartStyles.OnlyChart)) {
      IUIObject uiObject = this.m_chart.AxesX.HitTestAxes(this,marginsArray,x,y,false);
      if (uiObject != null) {
        return uiObject;
      }
      IUIObject uiObject1 = this.m_chart.Panes.FindUIObject(this,marginsArray,x,y,false);
      if (uiObject1 != null) {
        return uiObject1;
      }
    }
    if (!inPlot && this.m_chart.ShouldSerializeTitles()) {
      IUIObject uiObject = this.m_chart.Titles.FindHitItem(this,marginsArray);
      if (uiObject != null) {
        return uiObject;
      }
    }
    return null;
  }
  /// <summary>
  /// Runs the same axis and pane tests as HitTestLayout but passes true as their last argument and
  /// never tests titles.
  /// </summary>
  private IUIObject HitTestAxesAndPanes(int x,int y,bool checkAxes) {
    Rectangle[] marginsArray = this.m_scaleInfo.GetMarginsArray();
    if (checkAxes && !this.IsStyle(ChartStyles.OnlyChart)) {
      IUIObject uiObject = this.m_chart.AxesX.HitTestAxes(this,marginsArray,x,y,true);
      if (uiObject != null) {
        return uiObject;
      }
      IUIObject uiObject1 = this.m_chart.Panes.FindUIObject(this,marginsArray,x,y,true);
      if (uiObject1 != null) {
        return uiObject1;
      }
    }
    return null;
  }
  private IUIObject HitTestMarker(bool inPlot,int x,int y) {
    IUIObject uiObject = null;
    uiObject = this.HitTestAxesAndPanes(x,y,true);
    if (uiObject != null) {
      return uiObject;
    }
    GlobalAttributes allSeries = this.m_chart.AllSeries;
    IGalleryTypeHitTest galleryTypeHitTest = allSeries.GalleryType as IGalleryTypeHitTest;
    // If the gallery's own hit test reports a miss, inPlot is cleared and the point scan is
    // skipped. A hit that returns no object falls through to the scan.
    if (galleryTypeHitTest != null) {
      if (!galleryTypeHitTest.HitTest(allSeries.GalleryIndex,this,x,y,out uiObject)) {
        inPlot = false;
      }
      else if (uiObject != null) {
        return uiObject;
      }
    }
    this.m_stacked = this.m_attributesOrg.stacked != Stacked.No || this.m_scaleInfo.m_multiStacked;
    int hitSeries = -1;
    int hitPoint = -1;
    bool savedOnMarker = false;
    bool onMarker = false;
    if (inPlot) {
      bool markerFound = false;
      // Galleries flagged NoDetect get m_nValues set to zero, so the scan loop never runs.
      if ((this.m_dwTypeProp & GalleryProp.NoDetect) != 0) {
        this.m_nValues = 0;
      }
      while (this.m_nValues != 0) {
        int small;
        int medium;
        int markerSize;
        this.BeginLoop();
        // Hit radius: markerSize for centered marker galleries that draw a shape, 2 for connected
        // series, and 0 otherwise, which skips the box test.
        if ((this.m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered)) == (GalleryProp.Marker | GalleryProp.Centered) && this.m_attributesThis.markerShape != MarkerShape.None) {
          markerSize = this.m_attributesThis.markerSize;
        }
        else if (this.m_bConnected) {
          markerSize = 2;
        }
        else {
          markerSize = 0;
        }
        this.m_bHitMarker = onMarker = false;
        if (markerSize != 0 && !this.m_scaleInfo.m_data.IsHidden(this.m_currentSeries,this.m_currentPoint)) {
          this.GetPointPos();
          Point point = this.m_engine3D.Project(ref this.m_p3DMarker);
          // The test uses a square box of markerSize on each side of the projected point. A point
          // at (100, 50) with size 4 accepts x from 96 to 104 and y from 46 to 54.
          if (x >= point.X - markerSize && x <= point.X + markerSize && y >= point.Y - markerSize && y <= point.Y + markerSize) {
            this.m_bHitMarker = onMarker = true;
          }
          else if (!this.m_bConnected) {
            this.m_bPaint = false;
          }
        }
        else {
          // Points that have no marker box and are not connected count as on the marker.
          onMarker = !this.m_bConnected;
        }
        if (this.m_bPaint && !this.m_scaleInfo.m_bUseXData) {
          Rectangle markerRect;
          this.m_bPaint = this.HitTestMarker(x,y,false,out markerRect,false);
        }
        this.ScanPoints(out small,out medium);
        if (this.m_bHitMarker || this.DetectCheck()) {
          // Unstacked charts stop at the first detected point. Stacked charts keep scanning and
          // update the point and on-marker state only when the series changes, a marker is hit, or
          // no marker has been found yet.
          if (!this.m_stacked) {
            hitSeries = this.m_currentSeriesAttributes;
            hitPoint = this.m_currentPoint;
            break;
          }
          if (hitSeries != this.m_currentSeries || this.m_bHitMarker || !markerFound) {
            hitPoint = this.m_currentPoint;
            savedOnMarker = onMarker;
          }
          hitSeries = this.m_currentSeriesAttributes;
          this.ResetDetect();
          if (this.m_bHitMarker) {
            markerFound = true;
          }
        }
        this.EndLoop(small,medium);
      }
    }
    // When no series or point was found, this falls back to layout, this time including axes and
    // panes.
    if (hitSeries < 0 || hitPoint < 0) {
      return this.HitTestLayout(inPlot,x,y,true);
    }
    if (this.m_stacked) {
      onMarker = savedOnMarker;
    }
    this.m_attributesThis.galleryType.Reset();
    // A connected series counts its first point as on the marker. Otherwise, with a positive
    // m_pointSign, the reported point becomes the one before the current point.
    if (this.m_bConnected) {
      onMarker = onMarker || this.m_currentPoint == this.m_firstPoint;
      if (!onMarker && this.m_pointSign > 0) {
        hitPoint = this.m_currentPoint - 1;
      }
    }
    PointInteraction pointObject = new PointInteraction(this.m_chart,hitSeries,hitPoint,onMarker,this.m_connectedMarkers);
    Rectangle trackRect = Rectangle.Empty;
    if (onMarker) {
      Point position = this.m_engine3D.Project(ref this.m_p3DMarker);
      int width;
      int height;
      // For a centered marker the track box is markerSize each way. Otherwise width = m_xyWidth /
      // (nSideBySide * 2) and height = 3, swapped when horizontal. For example, m_xyWidth 40 with
      // 2 side-by-side series gives a 20 × 6 box.
      if ((this.m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered)) == (GalleryProp.Marker | GalleryProp.Centered)) {
        width = height = this.m_attributesThis.markerSize;
      }
      else {
        width = this.m_xyWidth / (this.m_scaleInfo.m_nSideBySide * 2);
        height = 3;
        if (this.m_scaleInfo.m_bHorizontal) {
          AdornmentPainter.Swap(ref width,ref height);
        }
      }
      trackRect = new Rectangle(position.X - width,position.Y - height,width * 2,height * 2);
    }
    // The track rectangle stays empty when the hit is not on a marker.
    pointObject.SetTrackState(trackRect,this.m_dwTypeProp,this.m_attributesThis.markerSize);
    return pointObject;
  }
}
}
