/*
 * Lays out and paints a frame made of an optional border adornment, an optional background
 * adornment and a z-ordered list of docked bars around a client area, both on screen and into a
 * bitmap, a metafile or another graphics target. LayoutContent shrinks the outside rectangle by
 * the border and lets each visible bar take its share. It then hands what is left to the frame
 * client as the inside rectangle. Paint draws background, border and bars from the rectangles that
 * layout left in the fields, and the state bits carry results between the two. Off-screen output
 * calls BeginPaint, DoPaint and EndPaint in that order, so the frame is laid out for the target
 * and then laid out again for the screen.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Imaging;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Adornments;

namespace DravoTec.NetIEClient.Internal {
	// DockableFrame implementation
	public abstract class DockableFrameCore : IPersistable, IFrame
	{
		public abstract Rectangle OutsideRectangle { get; set;}
		public abstract void PostAdd( IDockableBar bar );

		protected DockableFrameCore( IFrameClient frameClient )
		{
            // frameClient receives the layout and paint callbacks and supplies adornment info;
            // adornmentHost is the same object as IAdornmentHost, or null when the client does not
            // implement that interface.
            this.frameClient = frameClient;

            adornmentHost = frameClient as IAdornmentHost;

            origin = new Point( 0, 0 );
            bars = new ArrayList();
		}

		// Destruction

		public void Dispose()
		{
            // Raising the counter makes every later LayoutContent call return at once, so no
            // layout runs against the disposed adornments.
            ++IgnoreLayout;

            if( border != null )
            {
                ( ( IDisposable )border ).Dispose();
                border = null;
            }

            if( background != null )
            {
                ( ( IDisposable )background ).Dispose();
                background = null;
            }
		}

		// Adornments

		public IAdornment Border
		{
			get
            {
                return border;
            }
            set
            {
                border = value;

                // Attaching the host, refreshing the out-border bit and asking the host for a new
                // layout keep the cached rectangles in step with the new border; a null border
                // clears the out-border bit.
                if(border != null)
                    border.Host = adornmentHost;

                GetAdornmentInfo( border );

                adornmentHost.RecalcLayout( true );
            }
		}

		public IAdornment Background
		{
			get
            {
                return background;
            }
            set
            {
                background = value;

                // Only the background's own layout is refreshed, from the rectangles of the last
                // LayoutContent call; no frame layout is requested.
                if(background != null)
                    background.RecalcLayout( AdornmentItem.Background, ref drawRect, ref backRect, 0 );
            }
		}

		// Properties

		public IFrameAmbient Ambient
		{
			get{ return frameClient; }
		}

		public bool FullBorder
		{
			// Set by LayoutContent when the draw rectangle was settled; Paint then draws the
			// border and PaintInClient draws nothing.
			get{ return 0 != ( state & ClipOptions.Shadow ); }
		}

		public bool HasSize
		{
			get
			{
				// Until this bit is set, LayoutContent only remembers a requested full layout;
				// PaintToGraphics sets it before painting.
				return 0 != ( state & ClipOptions.Outline );
			}
			set
			{
				if( value )
					state |= ClipOptions.Outline;
				else
					state &= ~ClipOptions.Outline;
			}
		}

		public int IgnoreLayout
		{
			get
			{
				return ignoreLayout;
			}
			set
			{
				ignoreLayout = value;
			}
		}

		public Point Origin
		{
			get{ return origin; }
		}

		public Rectangle InsideRectangle
		{
			get{ return insideRect; }
		}

		public RECT Gaps
		{
			get{ return gaps; }
		}

		// Others

		public IAdornment GetAdornmentInfo( ref AdornmentInfo info )
		{
			// Unlike the protected overload, this only asks the frame client for info and returns
			// the stored border, never a temporary default border.
			frameClient.GetAdornmentInfo( ref info );

			return border;
		}

		public void RecalcLayout( IGraphicsEx gx, LayoutFlag flags )
		{
			// The rectangle is a copy, so the layout does not change OutsideRectangle.
			Rectangle r = OutsideRectangle;

			LayoutContent( gx, flags, ref r );
		}

		internal void LayoutContent( IGraphicsEx gx, LayoutFlag flags, ref Rectangle rect )
		{
			if( 0 != ignoreLayout )
				return;

			IAdornment adornment = border;

			// Without a size, a full layout request is kept as the Fill bit, so the next sized
			// layout still refreshes the out-border bit.
			if( ( state & ClipOptions.Outline ) == 0 )
			{
				if( ( flags & LayoutFlag.FullLayout ) != 0 )
					state |= ClipOptions.Fill;

				return;
			}

			if( rect.Width == 0 || rect.Height == 0 )
				return;

			// Print and image painting can swap in a temporary SimpleBorder; because it differs
			// from the stored border, a full layout is forced.
			if( ( flags & LayoutFlag.BuiltinBorder ) != 0 )
			{
				adornment = CreateDefaultBorder();
				flags |= LayoutFlag.FullLayout;
			}

			if( ( flags & LayoutFlag.FullLayout ) != 0 || ( state & ClipOptions.Fill ) != 0 )
			{
				state &= ~ClipOptions.Fill;

				GetAdornmentInfo( adornment );
			}

			// The old gaps are kept so the client gets a PreLayout notification only when some
			// bar's external gap changed.
			RECT r = gaps;
			RecalcGaps();

			bool outBorder = ( ( state & ClipOptions.Clip ) != 0 );
			bool fix = outBorder;

			drawRect = rect;
			backRect = rect;

			// The border shrinks rect to the area inside it and sets backRect, using mode 0 here
			// against mode 1 in the print-like step below.
			if( adornment != null )
				adornment.RecalcLayout(
					AdornmentItem.Self, ref rect, ref backRect, 0 );

			BarLayoutEventArgs layout = new
				BarLayoutEventArgs( adornment, adornmentHost, ref rect, gx, flags );
			layout.m_rectBack = backRect;

			if( outBorder )
				layout.m_bFixDraw = false;

			if( !gaps.Equals( r ) )
				frameClient.LayoutClient( layout, LayoutClientState.PreLayout );

			if( ( flags & LayoutFlag.IgnoreBars ) == 0 )
			{
				// Bars are visited in list order, which Add keeps sorted by ZOrder, so lower
				// z-orders take their space first. The first bar that leaves m_bCalcDraw false
				// fixes drawRect to its m_rectDraw, and later bars cannot move it.
				foreach( IDockableBar bar in bars )
				{
					if( bar != null && bar.Visible && bar.PaintTest( (PaintBar)flags ) )
					{
						bar.RecalcLayout( layout );

						if( !fix && !layout.m_bCalcDraw )
						{
							fix = true;
							drawRect = layout.m_rectDraw;
						}
					}
				}
			}

			// If the bars left the draw rectangle to be computed and the border is not drawn
			// outside, the event args compute it once all bars have run.
			if( !outBorder && layout.m_bCalcDraw )
			{
				layout.UpdateDrawRect();

				fix = true;
				drawRect = layout.m_rectDraw;
			}

			// For print-like layouts with nothing settled, the border is fitted around the space
			// left after the bars, recalculated in mode 1.
			if( ( flags & LayoutFlag.PrintLike ) != 0 && !outBorder && !fix )
			{
				Rectangle rectDraw = layout.m_rect;
				drawRect = layout.m_rect;

				if( adornment != null )
					adornment.RecalcLayout(
						AdornmentItem.Self, ref layout.m_rect, ref rectDraw, 1 );
			}

			// The bit records whether drawRect was settled; Paint reads it to decide on drawing
			// the border and PaintInClient to skip it.
			if( fix )
				state |= ClipOptions.Shadow;
			else
				state &= ~ClipOptions.Shadow;

			if( background != null )
				background.RecalcLayout( AdornmentItem.Background, ref drawRect, ref backRect, 0 );

			origin = layout.m_rect.Location;

			// Off-screen layouts take the whole remaining rectangle, location included, and do not
			// repaint. Screen layouts repaint through IAmbientDisplay and change only the size of
			// insideRect, so its old location is kept.
			if( ( flags & LayoutFlag.NoVisible ) != 0 )
			{
				frameClient.LayoutClient( layout, LayoutClientState.LayoutPaint );

				insideRect = layout.m_rect;
			}
			else
			{
				frameClient.LayoutClient( layout, LayoutClientState.Layout );

				( ( IAmbientDisplay )frameClient ).Repaint();

				insideRect.Size = layout.m_rect.Size;
			}
		}

		/// <summary>
		/// Paints from the rectangles of the last layout; on return r holds insideRect, and when
		/// the background was painted the returned flags lack CF1_SAVE.
		/// </summary>
		public PaintBar Paint( IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase )
		{
			PaintInfo info = new PaintInfo();
			info.gx = gx;
			info.rMain = insideRect;

			bool bClientBorder = ( 0 != ( state & ClipOptions.Clip ) );
			IAdornment adornment = border;

			// When printing or imaging without a built-in border, a border that is not image-based
			// is replaced by a plain SimpleBorder treated as a client border, matching the
			// BuiltinBorder layout chosen in BeginPaint.
			if( ( paintBarBase & PaintBar.CF1_BUILTIN_BORDER ) == 0 &&
				( paintBarBase & ( PaintBar.CF1_PAINT_PRINT | PaintBar.CF1_PAINT_IMAGE1 ) ) != 0 &&
				null != adornment &&
				( adornment.Flags & AdornmentFlags.Image ) == 0 )
			{
				adornment = CreateDefaultBorder();
				bClientBorder = true;
			}

			// CF1_SAVE stays in paintBarBase, which the bars receive, but it is removed from the
			// returned value below.
			if( ( paintBarBase & PaintBar.CF1_PAINT_BACKGROUND ) != 0 )
				paintBarBase |= PaintBar.CF1_SAVE;

			PaintBar paint = paintBarBase;

			info.adornment = adornment;

			frameClient.GetAdornmentInfo( ref info.adornmentInfo );

			Color clr = info.adornmentInfo.clrBack;
			IAdornment adornmentBack = info.adornmentInfo.adornmentBack;
			info.adornmentBack = adornmentBack;

			if( ( paintBarBase & PaintBar.CF1_PAINT_BACKGROUND ) != 0 )
			{
				paint &= ~PaintBar.CF1_SAVE;
				info.paintBar = paintBarBase | PaintBar.CF1_RESET;

				// Painting the background releases the title completely, so the partial release
				// further down is skipped.
				if( null != title )
					ReleaseTitle( true );

				if( null == adornment )
				{
					AdornmentPainter.PaintAdornment( ref info, ref backRect, background, clr );
				}
				else if( bClientBorder )
				{
					// For a client border the background rectangle is recomputed from r in mode 1,
					// and its corner becomes the paint offset; back-adornment painting is switched
					// on only for this call.
					info.adornmentInfo.rBack = r;

					Rectangle rBorder = r;
					adornment.RecalcLayout(
						AdornmentItem.Self, ref rBorder, ref info.adornmentInfo.rBack, 1 );
					info.adornmentInfo.ptOffset = info.adornmentInfo.rBack.Location;

					info.paintBar |=
						PaintBar.CF1_PAINT_BACK_ADORNMENT | PaintBar.CF1_RESET_BACKCOLOR;

					AdornmentPainter.PaintAdornment( ref info, ref backRect, background, clr );

					info.paintBar &=
						~( PaintBar.CF1_PAINT_BACK_ADORNMENT | PaintBar.CF1_PAINT_FOREGROUND );
				}
			}

			if( 0 != ( state & ClipOptions.Shadow ) ||
				0 != ( paintBarBase & PaintBar.CF1_PAINT_BORDER ) )
			{
				info.adornmentInfo.clrBack = clr;
				info.adornmentInfo.bNoBack = bClientBorder;
				// The border itself is drawn only when CF1_PAINT_BORDER is asked; if only the
				// settled-draw bit is set, Draw runs with bNoAdornment true.
				info.adornmentInfo.bNoAdornment = 0 == ( paintBarBase & PaintBar.CF1_PAINT_BORDER );

				if( bClientBorder )
					info.adornmentInfo.adornmentBack = adornmentBack;

				info.adornmentInfo.dockBorder = DockBorder.None;
				r = drawRect;

				if( null != adornment )
					adornment.Draw( AdornmentItem.Self, info.gx, ref r, ref info.adornmentInfo, ref info );
			}

			if( null != title )
				ReleaseTitle( false );

			// Bars always get CF1_RESET and CF1_BUILTIN_BORDER on top of the caller's flags, plus
			// CF1_RESET_BACKCOLOR after a client border.
			info.paintBar = paintBarBase | PaintBar.CF1_RESET | PaintBar.CF1_BUILTIN_BORDER;

			if( bClientBorder )
				info.paintBar |= PaintBar.CF1_RESET_BACKCOLOR;

			info.r = r;

			PaintSubBars( paintBarBase, ref info );

			r = insideRect;

			return paint;
		}

		void PaintSubBars( PaintBar paint, ref PaintInfo info )
		{
			// A frame-only paint request skips the bars altogether; otherwise each visible bar
			// decides through PaintTest.
			if( 0 != ( paint & PaintBar.CF1_PAINT_FRAME ) )
				return;

			foreach( IDockableBar bar in bars )
			{
				if( bar != null && bar.Visible )
				{
					if( bar.PaintTest( paint ) )
						bar.Paint( info.paintBar, ref info );
				}
			}
		}

		public void SendBarEvent( BarEvent barEvent, object objParam )
		{
			foreach( object o in bars )
			{
				// Entries that are not IDockableBar, nulls included, are skipped.
				IDockableBar bar = o as IDockableBar;

				if( bar != null )
					bar.BarEvent( barEvent, objParam );
			}
		}

		public virtual void Add( IDockableBar bar, bool designMode )
		{
			AmbientUtils.SetFrameAmbient( bar, frameClient );

			// A ZOrder of 0 appends the bar; any other value places it after every leading bar
			// with an equal or lower ZOrder.
			int i = GetBarPosition( bar );

			if( -1 != i )
				bars.Insert( i, bar );
			else
				bars.Add( bar );

			bar.AddToFrame( this );
		}

		public virtual void RemoveBar( IDockableBar barImpl )
		{
			bars.Remove( barImpl );

			// Layout runs with null graphics, and the full layout refreshes the out-border bit.
			RecalcLayout( null, LayoutFlag.FullLayout );
		}

		public virtual void DeleteAll( bool disposing, object controlMain )
		{
			bars.Clear();

			RecalcLayout( null, LayoutFlag.FullLayout );
		}

		// Paint functions

		public virtual PaintBar PaintInClient( IGraphicsEx gx, ref Rectangle r, PaintBar paint )
		{
			// Draws the stored border inside the client area only when layout did not settle the
			// draw rectangle; otherwise Paint draws it.
			if( ( state & ClipOptions.Shadow ) != 0 )
				return paint;

			if( null == border )
				return paint;

			PaintInfo info = new PaintInfo();

			info.gx = gx;
			info.paintBar = paint | PaintBar.CF1_PAINT_BACK_ADORNMENT;

			GetAdornmentInfo( ref info.adornmentInfo );

			if( null != title )
				ReleaseTitle( true );

			border.Draw( AdornmentItem.Self, gx, ref r, ref info.adornmentInfo, ref info );

			return paint;
		}

		// Persistence

		void IPersistable.Serialize( bool bSaving, IPersistBase ar ){
			// Each saved bar is preceded by a _Pos marker of 1, and a 0 marker ends the list;
			// loading reads markers until it finds 0. Example: two bars save as 1, bar, 1, bar, 0.
			short pos = 1;

			if( bSaving ){
				foreach( IDockableBar bar in bars ){
					if( bar != null ){
						ar.Serialize( "_Pos", ref pos, ( short )0 );
						ar.Serialize( "_Contents", ( object )bar, ( string )null, ObjFlags.Create | ObjFlags.NoEmptyObject );
					}
				}

				pos = 0;
				ar.Serialize( "_Pos", ref pos, ( short )0 );
			}
			else{
				while( true ){
					ar.Serialize( "_Pos", ref pos, ( short )0 );

					if( pos == 0 )
						break;

					IDockableBar bar = ( IDockableBar )ar.Serialize( "_Contents", ( object )null, ( string )null, ObjFlags.Create | ObjFlags.NoEmptyObject );

					// Loaded bars go through Add, so they are sorted again by ZOrder and attached
					// to this frame.
					Add( bar, false );
				}
			}

			// The adornments follow the bars when saving and loading alike; after loading, the
			// host is reattached and the out-border bit refreshed, but no layout is requested.
			border = ( IAdornment )ar.Serialize( "_Adornment", ( object )border, ( string )null, ObjFlags.Create | ObjFlags.NoEmptyObject );
			background = ( IAdornment )ar.Serialize( "_AdornmentBack", ( object )background, ( string )null, ObjFlags.Create | ObjFlags.NoEmptyObject );

			if( !bSaving ){
				if( null != border )
					border.Host = adornmentHost;

				GetAdornmentInfo( border );
			}
		}

		// Print & Server side painting

		public void BeginPaint( IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset )
		{
			// layoutPaint lays the frame out for the target without repainting. layoutReset is
			// what EndPaint lays out with afterwards, and it gains FullLayout whenever a default
			// border may have been used, so the out-border bit is recomputed from the stored
			// border.
			layoutPaint = LayoutFlag.NoVisible |
				LayoutFlag.ClientImage |
				LayoutFlag.PrintLike;
			layoutReset = LayoutFlag.NoVisible;

			if( ( paintBar & PaintBar.CF1_PAINT_PRINT ) != 0 )
				layoutPaint |= LayoutFlag.Print;

			if( ( paintBar & PaintBar.CF1_BUILTIN_BORDER ) == 0 &&
				( paintBar & ( PaintBar.CF1_PAINT_PRINT | PaintBar.CF1_PAINT_IMAGE1 ) ) != 0 )
			{
				if( null != border )
					if( 0 == ( border.Flags & AdornmentFlags.Image ) )
						layoutPaint |= LayoutFlag.BuiltinBorder;

				layoutReset |= LayoutFlag.FullLayout;
			}

			Rectangle region = r;

			LayoutContent( gx, layoutPaint, ref region );

			// The client's pre-paint notification gets insideRect from the layout just made.
			BarLayoutEventArgs layout = new BarLayoutEventArgs( border, adornmentHost, ref insideRect, gx, layoutPaint );

			frameClient.LayoutClient( layout, LayoutClientState.PreLayoutPaint );
		}

		public void DoPaint( IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint )
		{
			PaintBar paint = Paint( gx, ref r,
				paintBar | PaintBar.CF1_PAINT_FOREGROUND );

			// The client paints into insideRect as BeginPaint's layout left it.
			frameClient.PaintClient( paint, gx, ref insideRect );
		}

		public void EndPaint( IGraphicsEx gx, LayoutFlag layoutReset )
		{
			// Lays the frame out again over OutsideRectangle with the reset flags; with NoVisible,
			// insideRect takes the whole result and no repaint is triggered.
			RecalcLayout( gx, layoutReset );
		}

		public void AddObjectToShow( object objToShow )
		{
			title = objToShow as Title;
		}

		// Properties

		public IEnumerable Bars
		{
			get{ return bars; }
		}

		// Impl

		internal IAdornment CreateDefaultBorder()
		{
			IAdornment adornment = new SimpleBorder();
			adornment.Host = adornmentHost;

			return adornment;
		}

		internal void ReleaseTitle( bool release )
		{
			// Requires a non-null title. A full release clears both flags and drops the reference,
			// while a partial one clears only Option2.
			if( release )
			{
				title.Flags &= ~( RenderFlags.Option2 | RenderFlags.Primary );
				title = null;
			}
			else
				title.Flags &= ~RenderFlags.Option2;
		}

		protected void RecalcGaps()
		{
			// Gaps restart at zero, and each side takes the ExternalGap of the last visible bar
			// docked there. Example: two visible top bars with gaps 4 and 2 give top = 2.
			gaps.left = gaps.top = gaps.right = gaps.bottom = 0;

			foreach( IDockableBar bar in bars ){
				if( bar != null && bar.Visible ){
					switch (bar.Dock) {
						case DockArea.Left:
							gaps.left = bar.ExternalGap;
							break;

						case DockArea.Top:
							gaps.top = bar.ExternalGap;
							break;

						case DockArea.Right:
							gaps.right = bar.ExternalGap;
							break;

						case DockArea.Bottom:
							gaps.bottom = bar.ExternalGap;
							break;
					}
				}
			}
		}

		protected void GetAdornmentInfo( IAdornment adornment )
		{
			// When set, LayoutContent treats the draw rectangle as settled from the start, and
			// Paint treats the border as a client border.
			if( adornment != null && ( adornment.Flags & AdornmentFlags.OutBorder ) != 0 )
				state |= ClipOptions.Clip;
			else
				state &= ~ClipOptions.Clip;
		}

		protected int GetBarPosition( IDockableBar barNew )
		{
			// Returns -1 for ZOrder 0, and otherwise the count of leading bars whose ZOrder is at
			// most z, stopping at the first null. Example: ZOrders 1, 3, 5 and a new 3 give 2, so
			// the new bar lands after the existing 3.
			int z = barNew.ZOrder;

			if( z == 0 )
				return -1;

			int l = 0;

			foreach( IDockableBar bar in bars )
			{
				if( bar == null )
					break;

				if( bar.ZOrder <= z )
					++l;
				else
					return l;
			}

			return l;
		}

		// print & screen server side

		public void PaintToGraphics( IGraphicsEx gx, ref Rectangle r, PaintBar paintBar )
		{
			// Without HasSize, LayoutContent would skip the layout.
			HasSize = true;

			LayoutFlag layout;
			LayoutFlag layoutReset;

			this.BeginPaint( gx, ref r, paintBar, out layout, out layoutReset );
			this.DoPaint( gx, ref r, paintBar, layout );
			this.EndPaint( gx, layoutReset );
		}

		public Bitmap PaintToBitmap( Size size, PaintBar paintBar )
		{
			GraphicsBuffer buffer = new BitmapGraphicsBuffer();

			Rectangle r = new Rectangle( 0, 0, size.Width, size.Height );
			Graphics g = buffer.RequestBuffer( null, size.Width, size.Height );
			GraphicsEx gx = new GraphicsEx( g );

			PaintToGraphics( gx, ref r, paintBar );

			// The bitmap is taken from the buffer before the wrapper and the buffer are disposed.
			Bitmap bitmap = buffer.PaintBuffer( true );
			gx.Dispose();

			buffer.Dispose();

			return bitmap;
		}

		public void PaintToMetafile( Metafile mf, Size size )
		{
			Graphics g = System.Drawing.Graphics.FromImage( mf );
			GraphicsEx gx = new GraphicsEx( g );

			Rectangle r = new Rectangle( 0, 0, size.Width, size.Height );

			// The area is first cleared one pixel beyond the size on the right and bottom edges,
			// and the frame is then painted with a fixed set of flags.
			gx.FillRectangle( Brushes.Transparent, 0, 0, size.Width + 1, size.Height + 1 );

			PaintToGraphics( gx, ref r,
				PaintBar.CF1_PAINT_BACKGROUND |
				PaintBar.CF1_PAINT_BORDER |
				PaintBar.CF1_BUILTIN_BORDER |
				PaintBar.CF1_PAINT_DATA_AREA |
				PaintBar.CF1_PAINT_IMAGE1 );

			gx.Dispose();
		}

		// Fields

		private IFrameClient frameClient;
		private RECT gaps;
		private IAdornmentHost adornmentHost;
		private IAdornment border;
		private IAdornment background;
		/// <summary>
		/// Where the border and background are drawn; LayoutContent sets them, and Paint and the
		/// Background setter read them.
		/// </summary>
		private Rectangle drawRect;
		private Rectangle backRect;
		private Point origin;
		/// <summary>
		/// Bits shared by layout and paint: Outline is HasSize, Fill a pending full layout, Clip an
		/// outward-drawing border, Shadow a settled draw rectangle.
		/// </summary>
		private ClipOptions state;
		private Rectangle insideRect;
		/// <summary>
		/// Any nonzero value blocks layout; Dispose raises it.
		/// </summary>
		private int ignoreLayout;
		/// <summary>
		/// Set by AddObjectToShow, and cleared or partly reset by ReleaseTitle during painting.
		/// </summary>
		private Title title;
		/// <summary>
		/// Bars in ZOrder order, as Add keeps them.
		/// </summary>
		private ArrayList bars;
	}
}
