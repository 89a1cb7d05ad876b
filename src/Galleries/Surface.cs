/*
 * Paints a surface chart as bands of color between equally spaced Y levels, and lists those levels
 * as legend entries. The chart engine calls Paint for each point and series. The first call sizes
 * m_prevPos and fixes the band count. Every call records its point, and each point past the first
 * point and the first series draws a four-cornered patch joining it to its previous point and to
 * the neighbouring series. DrawBar cuts that patch into one polygon per band, colored by
 * DefaultColor from either a ColorBlender or the Colors array. GetStep supplies the band height
 * used by both painting and the legend.
 */
namespace DravoTec.NetIEClient.Galleries
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using DravoTec.NetIEClient;
	using DravoTec.NetIEClient.Internal;

	/// <summary>
	/// Surface gallery.
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3306.26549", typeof(CodeDomSerializer))]
	public sealed class Surface : IGalleryType, IRequiresAmbient, IPersistable, ILegendItemCollection
	{
		/// <summary>
		/// Set through IRequiresAmbient; while it is null, Repaint does nothing, and the legend
		/// methods other than ShowInLegend cannot be used.
		/// </summary>
		IAmbient m_ambient;

		/// <summary>
		/// Last pixel position and Y value seen for each series, indexed by series number; a Y of
		/// -1 marks a point that was not painted.
		/// </summary>
		Point[]		m_prevPos;
		/// <summary>
		/// Holds the current series' Y from the previous point, read by the next Paint call as the
		/// neighbouring series' corner, so it relies on consecutive calls visiting adjacent series
		/// at the same point.
		/// </summary>
		int			m_prevY;
		/// <summary>
		/// Yields band colors in sequence, used only while Colors is null or empty.
		/// </summary>
		ColorBlender m_cb;
		/// <summary>
		/// Number of bands, computed on the first Paint call as the Y range divided by the step,
		/// rounded up; for example, min 0, max 25 and step 10 give 3.
		/// </summary>
		int m_step;
		string m_name;

		/// <summary>
		/// A clone of the chart's border pen, kept only while grid or contour lines are shown;
		/// Reset disposes it.
		/// </summary>
		Pen m_penBorder;
		bool m_showContour;
		bool m_showGrid;
		/// <summary>
		/// Optional band colors used in a cycle; empty entries fall back to the ambient's default
		/// series colors.
		/// </summary>
		Color[] colors;

		/// <summary>
		/// A positive value is a step set by the user; zero or negative means GetStep derives it
		/// again on each call and stores it negated.
		/// </summary>
		double step;

		/// <summary>
		/// Surface constructor.
		/// </summary>
		public Surface()
		{
		}

		void IRequiresAmbient.SetAmbient( IAmbient ambient ) 
		{
			m_ambient = ambient;
		}

		void IPersistable.Serialize( bool saving, IPersistBase p )
		{
			// Only the two line flags and the colors are persisted here, not the step.
			p.Serialize( "ShowContourLines", ref m_showContour, false );
			p.Serialize( "ShowGridLines", ref m_showGrid, false );
			colors = (Color[])p.Serialize( "Colors", colors, (string)null, ObjFlags.Original|ObjFlags.Nullable );
		}

		void IGalleryType.Reset()
		{
			// Releases the cloned pen after the last point is painted, so the next paint pass
			// clones a fresh one.
			if( m_penBorder != null )
			{
				m_penBorder.Dispose();
				m_penBorder = null;
			}
		}

		int IGalleryType.GetNumSeries( int numPoints )
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties( int detail )
		{
			GalleryProp val = GalleryProp.MustCluster | GalleryProp.NoDetect |
				GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis |
				GalleryProp.NoMulti | GalleryProp.NoClip | GalleryProp.ConnectedZAxis |
				GalleryProp.CustomLegend;
			// Only a detail value of 10 leaves 3D allowed.
			if( detail != 10 )
				val |= GalleryProp.No3D;
			return val;
		}

		object IGalleryType.GetAttr( int detail, GalleryAttribute attr, object oIn, PaintMarkBase pmb )
		{
			switch( attr )
			{
				case GalleryAttribute.DesignObject:
					return new SineGalleryDesign();

				case GalleryAttribute.DesignString:
					// The stored name takes the place of the default text returned by ToString.
					this.m_name = oIn as string;
					break;
			}
			return null;
		}

		void IGalleryType.Paint( 
			int detail, 
			PaintMarkBase pmb, 
			out int barWidths, 
			out int radius )
		{
			if( pmb.m_bFirst )
			{
				// The array is reallocated only when the series count changes, so points recorded
				// earlier in the same pass survive.
				if( m_prevPos == null || m_prevPos.Length != pmb.m_scaleInfo.m_seriesCount+1 )
				{
					m_prevPos = new Point[pmb.m_scaleInfo.m_seriesCount+1];
				}
				Axis axisY = pmb.m_axisY;
				double step = GetStep(axisY, pmb.m_minY, pmb.m_maxY);
				m_step = (int)Math.Abs(Math.Ceiling((pmb.m_maxY - pmb.m_minY) / step));
			}

			// The first call also sets them, for a surface series that is not series 0.
			if( ( pmb.m_currentSeries == 0 || pmb.m_bFirst ) && pmb.m_currentPoint == pmb.m_firstPoint )
			{
				// Colors are reset here so that every pass, starting from the first point, blends
				// over exactly m_step bands.
				SetColors( 
					pmb.m_attributesThis.color, 
					pmb.m_attributesThis.alternateColor,
					m_step);

				if( m_showGrid || m_showContour )
				{
					m_penBorder = (Pen)pmb.m_penBorder.Clone();
				}
				else
				{
					m_penBorder = null;
				}
			}

			int pos = pmb.m_p3DMarker.x;
			int y = pmb.m_bPaint ? pmb.m_xyValue : -1;

			// A patch needs a previous point and a neighbouring series, so the first point and the
			// first series only record their positions.
			if( pmb.m_bPaint 
				&& pmb.m_currentSeries != pmb.m_firstSeries 
				&& pmb.m_currentPoint != pmb.m_firstPoint )
			{
				// The neighbouring series lies one step back along the direction the series run,
				// which is -1 when they are numbered downwards.
				int seriesSign = pmb.m_lastSeries < pmb.m_firstSeries ? -1 : 1;
				this.DrawBar(pmb, pos, m_prevPos[pmb.m_currentSeries].X, 
					y, m_prevPos[pmb.m_currentSeries].Y, m_prevY,
					m_prevPos[pmb.m_currentSeries-seriesSign].Y);
			}

			// Must be read before the overwrite below, because the next series' call uses this
			// value as its previous-point side corner.
			m_prevY = m_prevPos[pmb.m_currentSeries].Y;
			m_prevPos[pmb.m_currentSeries].X = pos;
			m_prevPos[pmb.m_currentSeries].Y = y;
			barWidths = 1;
			radius = 0;

			// The border pen is disposed once the final series at the final point is done.
			if( pmb.m_currentSeries == pmb.m_lastSeries 
				&& pmb.m_currentPoint == pmb.m_lastPoint )
			{
				((IGalleryType)this).Reset();
			}
		}

		private void DrawBar(PaintMarkBase pmb, int x, int prevX, int y, int prevY, int sidePrevY, int sideY)
		{
			// A missing value at any corner leaves a gap instead of a patch.
			if( y == -1 || prevY == -1 || sidePrevY == -1 || sideY == -1 )
			{
				return;
			}

			IEngine3D engine = pmb.m_engine3D;
			Point3D[] pts = new Point3D[4];
			Point3D[] res = new Point3D[8];

			int seriesSign = pmb.m_lastSeries < pmb.m_firstSeries ? -1 : 1;

			// depth of bars
			int zTop = pmb.m_p3DMarker.z + AdornmentPainter.MulDiv( pmb.m_zDist, pmb.m_currentSeries, pmb.m_scaleInfo.m_seriesCount );
			// The back edge sits on the opposite side of zTop from the direction the series run,
			// so patches extend toward the neighbouring series.
			int zBottom = zTop - seriesSign * (pmb.m_zDist + pmb.m_zDist/pmb.m_scaleInfo.m_seriesCount + 1);
			pts[0].x = prevX;
			pts[0].y = prevY;
			pts[0].z = zTop;
			pts[1].x = prevX;
			pts[1].y = sidePrevY;
			pts[1].z = zBottom;
			pts[2].x = x;
			pts[2].y = sideY;
			pts[2].z = zBottom;
			pts[3].x = x;
			pts[3].y = y;
			pts[3].z = zTop;

			// opposite corners both above or both below the other two: paint as two triangles
			bool split = (pts[0].y > pts[1].y && pts[0].y > pts[3].y && pts[2].y > pts[1].y && pts[2].y > pts[3].y)
				|| (pts[0].y < pts[1].y && pts[0].y < pts[3].y && pts[2].y < pts[1].y && pts[2].y < pts[3].y);

			Axis axis = pmb.m_axisY;
			double min = pmb.m_minY;
			double max = pmb.m_maxY;
			double step = GetStep(axis, min, max);
				
			// Bands start at the pixel of the axis minimum and climb by one step each; the last
			// one is clamped to max, so with min 0, max 25 and step 10 they end at 10, 20 and 25.
			int pos = pmb.m_minYPix;
			double end = min;

			this.StartBlending();

			for( int i=0; i<m_step; ++i )
			{
				Color color = this.DefaultColor(i);
				Brush brush = new SolidBrush( color );
				// With grid lines on, the shared border pen outlines every polygon and must not be
				// disposed; otherwise each band gets its own pen in its fill color, which is
				// disposed after the band.
				Pen pen = m_showGrid ? m_penBorder : new Pen( brush );
				Pen contourPen = ( m_showContour && !m_showGrid ) ? m_penBorder : null;

				end += step;
				if( end > max )
				{
					end = max;
				}

				int prevPos = pos;
				pos = axis.ValueToPixel( pmb.m_scaleInfo, end );
				// The band's lower limit starts one pixel past the previous band's upper limit.
				++prevPos;

				if( split )
				{
					// Restores corner 1 because the second triangle overwrote it in the previous
					// band; the triangles are corners 0, 1, 2 and then 0, 3, 2.
					pts[1].x = prevX;
					pts[1].y = sidePrevY;
					pts[1].z = zBottom;
					this.DrawBand(pmb, engine, pts, res, 3, pos, prevPos, brush, pen, contourPen);

					pts[1].x = x;
					pts[1].y = y;
					pts[1].z = zTop;
					this.DrawBand(pmb, engine, pts, res, 3, pos, prevPos, brush, pen, contourPen);
				}
				else
				{
					this.DrawBand(pmb, engine, pts, res, 4, pos, prevPos, brush, pen, contourPen);
				}

				brush.Dispose();
				if( !m_showGrid )
				{
					pen.Dispose();
				}
			}
		}

		private void DrawBand( PaintMarkBase pmb, IEngine3D engine, Point3D[] pts, Point3D[] res, int corners,
			int pos, int prevPos, Brush brush, Pen pen, Pen contourPen )
		{
			// ClipPolygon gets the band's pixel limits, and the count it returns is the number of
			// vertices written into res; zero means the patch has nothing inside this band.
			int count = Renderer3D.ClipPolygon(pts, res, pos, prevPos, corners);
			if( count != 0 )
			{
				engine.Polygon3D(pmb.m_gx, res, count, brush, pen);
				this.DrawBarBorders(
					pmb.m_gx, engine, res, count, prevPos, contourPen );
			}
		}

		private void DrawBarBorders( IGraphicsEx gp, IEngine3D engine, Point3D[] pos, int count, int prevPos, Pen pen )
		{
			// Grid mode already outlines every polygon, so contour lines are drawn only when
			// contours are on without the grid.
			if( !this.m_showContour || this.m_showGrid )
			{
				return;
			}

			for( int i=0; i < count; ++i ) 
			{
				int j = (i+1) % count;
				// Only edges lying flat on the band's lower pixel limit are drawn, which traces
				// the level line between two bands.
				if( pos[j].y == pos[i].y && pos[i].y == prevPos )
				{
					engine.DrawLine(gp, pen,
						pos[j].x, pos[j].y, pos[j].z,
						pos[i].x, pos[i].y, pos[i].z);
				}
			}
		}

		private bool UseColorBlender
		{
			get
			{
				return this.colors == null || this.colors.Length == 0;
			}
		}

		private void SetColors( Color from, Color to, int count )
		{
			if( this.UseColorBlender )
			{
				if( to.IsEmpty )
				{
					// With no alternate color, the blend ends at a color derived from the first
					// color.
					to = System.Windows.Forms.ControlPaint.Light(from, 0f);
				}
				m_cb = new ColorBlender(from, to, count);
			}
		}

		private void StartBlending()
		{
			if( this.UseColorBlender )
			{
				m_cb.StartBlending();
			}
		}

		private Color DefaultColor( int x )
		{
			if( this.UseColorBlender )
			{
				// The blender ignores x and returns the next color in sequence, so StartBlending
				// must run before each sequence of bands.
				return m_cb.NextColor();
			}
			else
			{
				// Colors cycle by index; for example, with 3 colors band 4 uses colors[1].
				Color color = this.colors[x % this.colors.Length];
				if( color.IsEmpty )
				{
					color = m_ambient.GetDefaultSeriesColor(x % this.colors.Length);
				}
				return color;
			}
		}

		private double GetStep( Axis axis, double minY, double maxY )
		{
			if( step <= 0d )
			{
				// A stored negative value is replaced on each call, so axis changes are picked up;
				// for example, with CurrentStep 0 and a range of 0 to 50, step becomes -5 and 5 is
				// returned.
				step = -axis.CurrentStep;
				if( step >= 0d )
				{
					step = -Math.Abs((maxY-minY)/10d);
				}
			}
			return Math.Abs(step);
		}

		bool ILegendItemCollection.ShowInLegend 
		{
			get
			{
				// Only the instance set as the chart's global gallery type adds band entries to
				// the legend.
				return m_ambient != null && (object)m_ambient.GlobalAttributes.galleryType==(object)this;
			}
		}

		int ILegendItemCollection.CountVisible()
		{
			Axis axis = m_ambient.GlobalAttributes.axisY;
			double minY, maxY;

			axis.GetRange( out minY, out maxY, true );
			double val = GetStep(axis, minY, maxY);
			// The count covers the axis' full Min to Max, rounded up, so a partial top band gets
			// its own entry.
			return (int)Math.Ceiling((axis.Max-axis.Min)/val);
		}

		bool ILegendItemCollection.HasKeyLegends 
		{
			get
			{
				return false;
			}
		}

		bool ILegendItemCollection.DrawLine( PaintMarkBase pmb )
		{
			return false;
		}

		void ILegendItemCollection.BeforeLoop( 
			PaintMarkBase pmb, 
			bool horizontal,
			bool backwardsX,
			ref bool seriesRev )
		{
			int numSteps = ((ILegendItemCollection)this).CountVisible();
			seriesRev = true;  // to force descending order
			// Legend entries are pseudo-series, one per band, walked from the highest band down
			// unless the legend is horizontal.
			pmb.m_firstSeries = numSteps-1;
			pmb.m_lastSeries = 0;

			if( horizontal )
			{
				AdornmentPainter.Swap( ref pmb.m_firstSeries, ref pmb.m_lastSeries );
			}

			pmb.m_seriesSign = horizontal ? 1 : -1;
			// Starts one step before the first entry because NextItem advances before it builds
			// each item.
			pmb.m_currentSeries = pmb.m_firstSeries - pmb.m_seriesSign;
			pmb.SelectSeries(0);

			if( horizontal )
			{
				this.SetColors( pmb.m_attributesThis.color, pmb.m_attributesThis.alternateColor, numSteps );
			}
			else
			{
				// Items run from the top band downwards here, so the blend is reversed to keep
				// each band's color matching the painted one.
				this.SetColors( pmb.m_attributesThis.alternateColor, pmb.m_attributesThis.color, numSteps );
			}
		}
		void ILegendItemCollection.AfterLoop( PaintMarkBase pmb )
		{
		}
		bool ILegendItemCollection.NextItem( PaintMarkBase pmb, bool horizontal,
			out string label, out string toolTip,
			out ILegendBoxItem box, out int index )
		{
			label = toolTip = null;
			box = null;
			index = -1;

			if( pmb.m_currentSeries == pmb.m_lastSeries )
			{
				return false;
			}

			pmb.m_currentSeries += pmb.m_seriesSign;
			index = pmb.m_currentSeries;

			Axis axis = pmb.m_axisY;
			double step = GetStep(axis, pmb.m_minY, pmb.m_maxY);
			ValueFormat vf = axis.GetActiveValueFormat();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Both ends of the range are padded to the wider of the formatted axis Min and Max;
			// for example, with Min 0, Max 100 and step 10, entry 3 reads " 30 -  40".
			int maxLength = Math.Max( vf.FormatNumber(axis.Max).Length, vf.FormatNumber(axis.Min).Length );
			double item = axis.Min+step*pmb.m_currentSeries;
			string s = vf.FormatNumber(item);
			s = s.PadLeft(maxLength,' ');
			sb.Append(s);
			sb.Append(" - ");
			item = axis.Min+step*(pmb.m_currentSeries+1);
			s = vf.FormatNumber(item);
			s = s.PadLeft(maxLength,' ');
			sb.Append(s);
			toolTip = sb.ToString();
			pmb.m_attributesThis.markerShape = MarkerShape.None;
			// Sets the color used for this entry's legend box.
			pmb.m_attributesThis.color = DefaultColor(pmb.m_currentSeries);
			pmb.CreateGDIObjects(true);
			return true;
		}

		Size ILegendItemCollection.GetTextExtent( IGraphicsEx gp, Font font, out bool drawBox, out Size lineSize )
		{
			lineSize = Size.Empty;

			Axis axis = m_ambient.GlobalAttributes.axisY;
			ValueFormat vf = axis.GetActiveValueFormat();
			int maxLength = Math.Max( vf.FormatNumber(axis.Max).Length, vf.FormatNumber(axis.Min).Length );
			// Sized for two values of the widest formatted length, measured as digit characters,
			// plus the separator.
			string s = string.Empty.PadLeft(maxLength*2, '9');
			s += " - ";
			drawBox = true;
			return gp.MeasureString( s, font ).ToSize();
		}

		bool ILegendItemCollection.GetHighlightArgs( Chart chart, int index,
			DravoTec.NetIEClient.Internal.Highlight.HighlightEventArgs e )
		{
			return false;
		}

		ILabelCollection ILegendItemCollection.Labels 
		{
			get
			{
				return null;
			}
		}

		private void Update()
		{
			Repaint( RepaintFlags.UpdateMarks );
		}

		private void Repaint( RepaintFlags flags )
		{
			if( m_ambient != null )
			{
				// Every repaint requested here also updates the data.
				m_ambient.Repaint( flags | RepaintFlags.UpdateData );
			}
		}

		public override string ToString()
		{
			if( m_name != null )
			{
				return m_name;
			}
			else
			{
				return "Surface";
			}
		}

		#region Gallery/Component properties

		/// <summary>
		/// Determines whether contour lines must be drawn for items.
		/// </summary>
		[EldevexDescription("Surface.ShowContourLines")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool ShowContourLines
		{
			get { return m_showContour; }
			set
			{
				m_showContour = value;
				Update();
			}
		}

		/// <summary>
		/// Determines whether grid lines must drawn.
		/// </summary>
		[EldevexDescription("Surface.ShowGridLines")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool ShowGridLines
		{
			get { return m_showGrid; }
			set
			{
				m_showGrid = value;
				Update();
			}
		}

		/// <summary>
		/// Determines colors used to paint items.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public Color[] Colors
		{
			get
			{
				return this.colors;
			}
			set
			{
				if( value == null )
				{
					this.colors = null;
				}
				else
				{
					this.colors = new Color[value.Length];
					// A copy is stored, so later changes to the caller's array have no effect.
					value.CopyTo( this.colors, 0 );
				}
				Repaint( RepaintFlags.UpdateAxes | RepaintFlags.UpdateData );
			}
		}

		/// <summary>
		/// Specifies increment between two adjacent values.
		/// </summary>
		/// <remarks>This property is backed by Axis.Step property.</remarks>
		/// <see cref="Axis.Step"/>
		[EldevexDescription("Surface.Step")]
		[NotifyParentProperty(true)]
		public double Step
		{
			get
			{
				// A negative stored step is a derived value and is reported as 0.
				return this.step < 0 ? 0 : this.step;
			}
			set
			{
				this.step = value;
				Repaint( RepaintFlags.UpdateAxes | RepaintFlags.UpdateData );
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStep()
		{
			// The designer writes Step only when it was set to a positive value.
			return step > 0d;
		}

		#endregion

	}

}
