/*
 * Represents one chart point, or its shadow, for user interaction. It reads and writes the point's
 * attributes, serves its context menu, tooltip and identity string, lets the user drag its marker
 * to change data values, and picks the resolver used to highlight it. Attribute reads go through a
 * short, ordered list of attribute holders collected in the constructor, and fall back to
 * chart-wide resolution when none of them has the value. Dragging needs SetTrackState to be called
 * first. MouseTrack then checks the hit, BeginMouseTrack records the grab offset and freezes label
 * layout, MouseTracking writes the values, and EndMouseTrack clears the marker rectangle and
 * unfreezes the labels.
 */
using System;
using System.Drawing;
using System.Globalization;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient {
	internal sealed class PointInteraction : IHighlightObject, IUIObjectTrack {
		private Chart chart;
		private IAmbient ambient;

		// point info
		private PointAttributes[] attributes;
		/// <summary>
		/// A value of -1 means no series, and the constructor then adds no series-based holder.
		/// </summary>
		private int series; // series index
		/// <summary>
		/// A value of -1 means no point, and the constructor then adds no point holders.
		/// </summary>
		private int point; // point index
		private HitType hitType;
		private bool resolverFlag;

		// additional point info for marker-manipulation:
		private GalleryProp galleryProp;
		private int markerSize; // marker-size
		private Rectangle markerRect; // marker hit-test rectangle

		// drag offset
		private double offsetY, offsetX;

		// ...........................................................................................

		public PointInteraction(Chart chart, int seriesIndex, int pointIndex, bool isPoint, bool resolverFlag) {
			ambient = chart;
			this.chart = chart;

			SeriesAttributesCollection seriesAttributes = chart.Series;
			PointAttributesCollection pointsAttributes = chart.Points;

			series = seriesIndex;
			point = pointIndex;
			hitType = isPoint ? HitType.Point : HitType.Shadow;
			this.resolverFlag = resolverFlag;

			if (pointsAttributes != null || seriesAttributes != null) {
				int cnt = 0;
				// Holds at most three entries, in priority order: the point within its series, the
				// point across all series (series -1), then the series. For example, series 2 and
				// point 5 give [points(2,5), points(-1,5), series[2]], while point -1 leaves only
				// series[2] in slot 0. Unused or null slots are skipped by readers.
				attributes = new PointAttributes[3];

				if (pointsAttributes != null && pointIndex != -1) {
					if (seriesIndex != -1) {
						attributes[cnt++] = pointsAttributes.GetAttributes(seriesIndex, pointIndex);
					}

					attributes[cnt++] = pointsAttributes.GetAttributes(-1, pointIndex);
				}

				if (seriesAttributes != null && seriesIndex != -1) {
					attributes[cnt++] = seriesAttributes.GetItemAt(seriesIndex);
				}
			}
		}

		private void Repaint(RepaintFlags flags) {
			if (chart != null) {
				chart.RequestRepaint(flags);
			}
		}

		// ...........................................................................................

		public object ReadAttribute(AttributeCode code) {
			if (attributes != null) {
				foreach (PointAttributes pa in attributes) {
					if (pa != null) {
						object attribute;
						attribute = pa.GetAttribute(code, false);
						if (attribute != null) {
							return attribute;
						}
					}
				}
			}

			// Reached when no collected holder has an explicit value for the code; resolution then
			// uses the series and point indices through AllSeries.
			return ((PointAttributes)chart.AllSeries).ResolveAttributeValue(code, series, point, this);
		}

		/// <summary>
		/// Writes to the first holder that already has an explicit value for the code, so an
		/// existing override is changed in place instead of being shadowed by a new one.
		/// </summary>
		private void WriteAttribute(AttributeCode code, object value) {
			if (attributes != null) {
				foreach (PointAttributes pa in attributes) {
					if (pa != null) {
						object attribute;
						attribute = pa.GetAttribute(code, false);
						if (attribute != null) {
							pa.SetAttribute(code, value);
							Repaint(RepaintFlags.Data | RepaintFlags.AxisMarkers);
							return;
						}
					}
				}
			}

			// When no holder had a color, it goes to the point when the chart is a single series
			// or each-bar, and to the series otherwise; every other code goes to the series.
			if (code == AttributeCode.Color) {
				if (chart.AllSeries.IsSingleSeriesOrEachBar()) {
					chart.Points[point].Color = (Color)value;
				} else {
					chart.Series[series].Color = (Color)value;
				}

				return;
			}

			chart.Series[series].SetAttribute(code, value);
		}

		// ...........................................................................................

		HitType IHitTestElement.HitType {
			get { return hitType; }
		}

		object IHitTestElement.ContextData {
			get { return new SeriesPointIndex(this.series, this.point); }
		}

		/// <summary>
		/// Gallery is enabled only when gallery changes are allowed, and the point-labels item is
		/// checked from the resolved visibility value.
		/// </summary>
		int IUIObject.GetCommandMenu() {
			ambient.GetCommand(CommandId.Gallery).Enabled =
				ambient.ScaleInfo.IsChangeAllowed(AllowChanges.SeriesGallery);

			ambient.GetCommand(CommandId.PointLabels).Checked = 
				(bool)this.ReadAttribute(AttributeCode.PointLabels_Visible);

			return (int)CommandMenu.Series;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool refresh) {
			switch (e.nID) {
				case (int)CommandId.BringSeriesToFront:
					this.chart.Series[this.series].BringToFront();
					return;

				case (int)CommandId.Color: {
						// same both for series and for point
						Color clr = (Color)this.ReadAttribute(AttributeCode.Color);
						// Keeps the alpha of the current color and takes the RGB from the palette
						// entry selected by nID2.
						this.WriteAttribute(AttributeCode.Color, Color.FromArgb(clr.A, this.ambient.GetPaletteColor(e.nID2)));
					}
					return;

				case (int)CommandId.Font: {
						Font fn, fnNew;
						fn = (Font)this.ReadAttribute(AttributeCode.PointLabels_Font);
						fnNew = AdornmentPainter.HandleFontDialog(fn, ref refresh);
						// This is a reference comparison, so a write happens only when the dialog
						// returned a different Font instance.
						if (fn != fnNew) {
							this.WriteAttribute(AttributeCode.PointLabels_Font, fnNew);
						}
					}
					return;

				case (int)CommandId.Gallery:
					// Notifications with a nonzero nNotify are ignored; only the plain command
					// applies a gallery.
					if (e.nNotify != 0) {
						return;
					}

					this.chart.ApplyGalleryValue(this.series, e.nID2);
					return;

				case (int)CommandId.Line:
					// The line variant is passed as the Line command id plus the offset in nID2.
					this.chart.ApplyGalleryValue(this.series, (int)CommandId.Line + e.nID2);
					return;

				case (int)CommandId.PointLabels:
					// Toggles label visibility from the resolved value, then requests a
					// command-state update with the Layout flag.
					this.WriteAttribute(AttributeCode.PointLabels_Visible, !(bool)this.ReadAttribute(AttributeCode.PointLabels_Visible));
					this.chart.UpdateCommandStates(RepaintFlags.Layout);
					return;

				case (int)CommandId.Options:
					// Setting refresh to false tells the caller not to refresh after the
					// properties dialog opens.
					refresh = false;
					this.ambient.ShowPropertiesDialog(this, 1);
					return;

				case (int)CommandId.SendSeriesToBack:
					this.chart.Series[this.series].SendToBack();
					return;

				case (int)CommandId.TextColor: // same both for series and for point
					{
						Color clr = (Color)this.ReadAttribute(AttributeCode.PointLabels_TextColor);
						this.WriteAttribute(AttributeCode.PointLabels_TextColor, Color.FromArgb(clr.A, this.ambient.GetPaletteColor(e.nID2)));
					}
					return;

				default:
					// Unhandled command ids set bContinue so that the caller can pass the event
					// on.
					e.bContinue = true;
					return;
			}
		}

		object IUIObject.GetValue(UIValue value) {
			switch (value) {
				case UIValue.Series:
					return this.series;

				case UIValue.Point:
					return this.point;

				case UIValue.BackColor:
					return (Color)this.ReadAttribute(AttributeCode.Color);

				case UIValue.Link:
					return (Link)this.ReadAttribute(AttributeCode.Link);
			}

			return null;
		}

		string IUIObject.GetString(UIString kind) {
			switch (kind) {
				case UIString.ToolTip:
					// A tooltip is produced only for non-negative series and point indices;
					// otherwise control falls through to return null.
					if (this.series >= 0 && this.point >= 0) {
						return chart.GetInfoString(chart.ToolTipFormat, this.hitType, this.series, this.point, GetInfoStringFlag.Title);
					}
					break;

				case UIString.Identity:
					// For example, series 1 and point 4 give "P,1,4".
					return String.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'P', this.series, this.point);
			}

			return null;
		}

		public void SetTrackState(Rectangle rect, GalleryProp prop, int size) { // marker-hit-test
			this.markerRect = rect;
			this.galleryProp = prop;
			this.markerSize = size;
		}

		bool IUIObject.MouseTrack(int x, int y) {
			ScaleInfoBase si = ambient.ScaleInfo;
			// Dragging is offered only when m_dataRaw and m_data are the same object, dragging is
			// allowed, and the gallery has the Axis flag. The hit test then uses the rectangle
			// given to SetTrackState.
			if (si.m_dataRaw == si.m_data && si.IsChangeAllowed(AllowChanges.AllowDrag)) {
				if ((this.galleryProp & GalleryProp.Axis) != 0) {
					return this.markerRect.Contains(x, y);
				}
			}
			return false;
		}

		UITrackDirection IUIObjectTrack.BeginMouseTrack(int x, int y) {
			ScaleInfoBase si = ambient.ScaleInfo;

			// On horizontal charts the coordinates are swapped, so x is always converted with the
			// X axis and y with the Y axis.
			if (si.m_bHorizontal) {
				AdornmentPainter.Swap(ref x, ref y);
			}

			AxisX axisX;
			AxisY axisY;
			ambient.GetSeriesAxes(this.series, out axisX, out axisY);
			//
			double valueX = axisX.PixelToValue(si, x);
			double valueY = axisY.PixelToValue(si, y);

			// The offset keeps the point from jumping to the pointer. Grabbing at 12.5 a point
			// stored as 12.0 gives an offset of 0.5, so a later pointer value of 15.5 stores 15.0.
			// On log axes the offset is 0.
			offsetY = axisY.LogBase == 0 ? valueY - si.m_data.Y[this.series, this.point] : 0; // !log.

			if (si.m_bUseXData) {
				offsetX = axisX.LogBase == 0 ? valueX - si.m_data.X[this.series, this.point] : 0; // !log.
			}

			// Label layout stays frozen until EndMouseTrack unfreezes it.
			chart.AllSeries.PointLabelOrganizer.Freeze();

			//
			if (si.m_bUseXData) {
				return (UITrackDirection.Horizontal | UITrackDirection.Vertical);
			}

			if (si.m_bHorizontal) {
				return UITrackDirection.Horizontal;
			}

			return UITrackDirection.Vertical;
		}

		void IUIObjectTrack.MouseTracking(int x, int y) {
			ScaleInfoBase si = ambient.ScaleInfo;

			if (si.m_bHorizontal) {
				AdornmentPainter.Swap(ref x, ref y);
			}

			bool changeX = false;
			AxisX axisX;
			AxisY axisY;
			ambient.GetSeriesAxes(this.series, out axisX, out axisY);
			double valueX = axisX.PixelToValue(si, x) - this.offsetX;
			double valueY = axisY.PixelToValue(si, y) - this.offsetY;
			CultureInfo info;
			info = this.ambient.Culture;

			PointLabelEventArgs args;
			// The new Y value is offered as text to the user-change event. If a handler sets
			// Handled, the stored value is kept and used for display.
			args = new PointLabelEventArgs(valueY.ToString(info), this.series, this.point, axisY);
			chart.OnDataChangedByUser(args);

			// temporarily suspend data updates
			si.m_data.SuspendUpdate();

			if (args.Handled) {
				valueY = si.m_data.Y[this.series, this.point];
			} else {
				si.m_data.Y[this.series, this.point] = valueY;
				changeX = true;
			}

			// X is only tracked and written when the chart uses X data; the same veto rule
			// applies.
			if (si.m_bUseXData) {
				args = new PointLabelEventArgs(valueX.ToString(info), series, point, axisX);
				chart.OnDataChangedByUser(args);
				if (args.Handled) {
					valueX = si.m_data.X[this.series, this.point];
				} else {
					si.m_data.X[this.series, this.point] = valueX;
					changeX = true;
				}
			}

			// resume data updates
			si.m_data.ResumeUpdate();

			// changeX becomes true when either Y or X was accepted, so if both are vetoed nothing
			// is shown or redrawn.
			if (!changeX) {
				return;
			}
			// With the tooltip style, the tracked value appears in the status as "x,y", or as y
			// alone.
			if (si.IsStyle(ChartStyles.ToolTips)) {
				string s;
				if (si.m_bUseXData) {
					s = String.Format(info, "{0},{1}",
						axisX.GetActiveValueFormat().FormatNumber(valueX), axisY.GetActiveValueFormat().FormatNumber(valueY));
				} else {
					s = axisY.GetActiveValueFormat().FormatNumber(valueY);
				}

				this.chart.DrawWindow.SetTrackStatus(s);
			}

			// With X data the point can move sideways, so the data and axes are repainted.
			// Otherwise only the point is invalidated. Line segments are included for connected
			// galleries when the point index differs from m_nScrollPos, and the marker size is
			// passed only for marker galleries.
			if (si.m_bUseXData) {
				this.Repaint(RepaintFlags.Data | RepaintFlags.Axis);
			} else {
				// repaint only one point and its line segments:
				((IDataAmbient)ambient).InvalidatePoint(this.point, this.galleryProp,
					((galleryProp & GalleryProp.Connected) != 0) && (this.point != si.m_nScrollPos),
					false, ((this.galleryProp & GalleryProp.Marker) != 0) ? this.markerSize : 0);
			}
		}

		void IUIObjectTrack.EndMouseTrack(int x, int y) {
			ScaleInfoBase si = ambient.ScaleInfo;

			// An empty rectangle makes MouseTrack fail until SetTrackState supplies a new one.
			this.markerRect = Rectangle.Empty;

			if (si.IsStyle(ChartStyles.ToolTips)) {
				this.chart.DrawWindow.ClearStatus();
			}

			chart.AllSeries.PointLabelOrganizer.Unfreeze();
		}

		// highlight of point:
		bool IHighlightObject.IsHighlight(Chart target, object context, HighlightEventArgs e) {
			// The context is expected to be the SeriesPointIndex produced by ContextData.
			SeriesPointIndex spi = (SeriesPointIndex)context;
			int si = spi.series, pi = spi.point;

			// Explicit per-point attributes win: a PointAttributesResolver is set and returned
			// before any series logic runs.
			if (chart.ShouldSerializePoint() && !this.chart.Highlight.IgnorePointAttributes) {
				// get point attribute based on point
				PointAttributes pa = chart.Points.GetAttributes(si, pi);
				if (pa != null) {
					e.Resolver = new PointAttributesResolver(chart, pa);
				}
			}

			if (e.Resolver != null) {
				return true;
			}

			// highlight the series
			Pane pane = null;
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			// Series -1 highlights the point across series, and point -1 highlights the whole
			// series. One-series galleries, too few series or a negative series index force the
			// point case with immediate mode. With panes, a single-series pane or each-bar gives
			// the point case, otherwise the series. Without panes, each-bar alone decides.
			if ((scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 ||
				scaleInfo.m_seriesCount <= chart.AllSeries.RequiredSeries || si < 0) {
				e.Mode = HighlightModes.Immediate;
				si = -1;
			} else if (scaleInfo.m_paneInfo != null) {
				pane = chart.Series[si].Pane;
				if (scaleInfo.m_paneInfo[pane.Index].seriesCount == 1 || scaleInfo.IsFlag(AttributesFlags.EachBar)) {
					si = -1;
				} else {
					pi = -1;
				}
			} else if (scaleInfo.IsFlag(AttributesFlags.EachBar)) {
				si = -1;
			} else {
				pi = -1;
			}

			// The pane is non-null only on the pane branch, and the original point index from the
			// context is passed alongside the adjusted one.
			e.Resolver = new SeriesPointResolver(chart, si, pi, pane, (hitType == HitType.Shadow), resolverFlag, spi.point);
			return true;
		}
		
		/// <summary>
		/// Exposes the stored series index unchanged, including -1.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int SeriesNumber() { return series; }
		[System.Runtime.CompilerServices.SpecialName]
		public int PointNumber() { return point; }
	} // PointInteraction
} // DravoTec.NetIEClient
