/*
 * Turns keyboard, wheel, focus, resize, paint and parent changes into chart actions, and passes
 * hit-test callbacks on to the chart's public hit-test events. Focus and key events are first
 * offered to the extensions object, and an extension that reports handling them stops the normal
 * path. Arrow, paging and wheel input is converted into AxisX/AxisY scroll position changes, and
 * each change is followed by OnUserScroll. Paint recomputes layout only while a ResetPositions
 * request is pending. Public events keep their handlers in fields, and the matching On* methods
 * raise them only when AllowEvents is true.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;
using DravoTec.NetIEClient.Internal.UI;


namespace DravoTec.NetIEClient
{
	public partial class Chart : Control, 
		DravoTec.NetIEClient.Internal.IContainerX,
		IDeserializationCallback,
		DravoTec.NetIEClient.Internal.IFrameClient,
		DravoTec.NetIEClient.Internal.IAdornmentHost,
		DravoTec.NetIEClient.Internal.IDualData,
		DravoTec.NetIEClient.Internal.IDataAmbient,
		DravoTec.NetIEClient.Internal.IPaintDCHost,
		DravoTec.NetIEClient.Internal.IPersistable,
		IHitTestHandler
	{
		#region IHitTestHandler

		/// <summary>
		/// Each IHitTestHandler member hands its arguments straight to the matching OnMouse* raiser
		/// below, so a hit-test callback reaches subscribers of the chart's own events, subject to
		/// AllowEvents.
		/// </summary>
		void IHitTestHandler.HandleHitDown( HitTestEventArgs hitTestArgs ) 
		{
			OnMouseDown( hitTestArgs );
		}

		void IHitTestHandler.HandleHitMove( HitTestEventArgs hitTestArgs ) 
		{
			OnMouseMove( hitTestArgs );
		}

		void IHitTestHandler.HandleHitUp( HitTestEventArgs hitTestArgs ) 
		{
			OnMouseUp( hitTestArgs );
		}

		void IHitTestHandler.HandleHitClick( HitTestEventArgs hitTestArgs ) 
		{
			OnMouseClick( hitTestArgs );
		}

		void IHitTestHandler.HandleHitDoubleClick( HitTestEventArgs hitTestArgs ) 
		{
			OnMouseDoubleClick( hitTestArgs );
		}

		#endregion IHitTestHandler

		#region Hooks for Control Overrides

		/// <summary>
		/// Raises the MouseEnter event.
		/// </summary>
		protected internal void OnMouseEnter(EventArgs e)
		{
			// Lets internal callers reach Control's protected raiser; the base call is what raises
			// MouseEnter.
			base.OnMouseEnter( e );
		}

		/// <summary>
		/// Raises the MouseLeave event.
		/// </summary>
		protected internal void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave( e );
		}

		/// <summary>
		///		Overridden - <see cref="Control.OnGotFocus"/>.
		///	</summary>
		protected override void OnGotFocus( EventArgs e )
		{
			// An extension registered for SetFocus in Step3 can consume the event, and then
			// GotFocus is not raised; the argument true means focus was gained.
			if( ( extensions != null ) && ( extensions.InvokeMatchingMethods( StepKind.Step3, DravoTec.NetIEClient.Internal.IKeyboardXMethod.SetFocus, new object[] { true } ) ) ) return;
			base.OnGotFocus( e );
		}

		/// <summary>
		///		Overridden - <see cref="Control.OnLostFocus"/>.
		///	</summary>
		protected override void OnLostFocus( EventArgs e )
		{
			// Mirrors OnGotFocus with false, meaning focus was lost; a consuming extension
			// suppresses LostFocus.
			if( ( extensions != null ) && ( extensions.InvokeMatchingMethods( StepKind.Step3, DravoTec.NetIEClient.Internal.IKeyboardXMethod.SetFocus, new object[] { false } ) ) ) return;
			base.OnLostFocus( e );
		}

		/// <summary>
		///		Overridden - <see cref="Control.OnMouseWheel"/>.
		///	</summary>
		protected override void OnMouseWheel( System.Windows.Forms.MouseEventArgs e )
		{
			base.OnMouseWheel( e );
			// One notch is 120 delta units, and integer division drops partial notches, so delta
			// 240 gives 2 and delta 60 gives 0. A horizontal chart adds and others subtract.
			// OnUserScroll is raised even when the step rounds to 0.
			if( scaleInfo.m_bHorizontal )
			{
				AxisX.ScrollPosition	+= ( e.Delta / 120 );
			}
			else
			{
				AxisX.ScrollPosition	-= ( e.Delta / 120 );
			}
			OnUserScroll( new AxisEventArgs( AxisX ) );
		}

		/// <summary>
		///		Overridden - <see cref="Control.IsInputKey"/>. The arrow keys reach
		///		<see cref="OnKeyDown"/>, which scrolls the axes with them.
		///	</summary>
		protected override bool IsInputKey( Keys keyData )
		{
			// Left through Down is the contiguous range Left, Up, Right, Down, so the arrow keys
			// reach OnKeyDown instead of moving focus between controls.
			return ( keyData >= Keys.Left && keyData <= Keys.Down ) || base.IsInputKey( keyData );
		}

		/// <summary>
		///		Overridden - <see cref="Control.OnKeyDown"/>.
		///	</summary>
		protected override void OnKeyDown( KeyEventArgs e )
		{
			// Extensions get the key first. The base call then raises KeyDown, and a KeyDown
			// subscriber that sets Handled stops the scrolling below.
			if( ( extensions != null ) && ( extensions.InvokeMatchingMethods( StepKind.Step3, IKeyboardXMethod.KeyDown, new object[] { e } ) ) ) return;

			base.OnKeyDown( e );

			int		nDeltaX	= 0;
			int		nDeltaY	= 0;

			if( e.Handled ) return;

			// While highlighting, keys go to the highlight settings with true meaning key down,
			// and no scrolling happens.
			if( highlightSettings.IsHighlighting )
			{
				highlightSettings.HandleKey( true, e, (IHighlightSource) dataSource );
				return;
			}

			Keys	key	= e.KeyCode;
			switch( key )
			{
				case Keys.End	:
					// The delta takes the position from its current value to ScrollSize.
					nDeltaX	= AxisX.ScrollSize - AxisX.ScrollPosition;
					break;

				case Keys.Next	:
					// A page is the mark count divided by the current step, truncated to int; for
					// example 10 marks at step 4 gives 2.
					nDeltaX	= (int)( scaleInfo.m_nNumMark / AxisX.CurrentStep );
					break;

				case Keys.Home	:
					// The negated position brings the axis back to 0.
					nDeltaX	= - AxisX.ScrollPosition;
					break;

				case Keys.Prior	:
					nDeltaX	= - (int)( scaleInfo.m_nNumMark / AxisX.CurrentStep );
					break;

				case Keys.Left	:
					nDeltaX	= -1;
					break;

				// Up moves the Y axis forward by one and Down moves it back by one; keys not
				// listed leave both deltas 0.
				case Keys.Up	:
					nDeltaY	= 1;
					break;

				case Keys.Right	:
					nDeltaX	= 1;
					break;

				case Keys.Down	:
					nDeltaY	= -1;
					break;
			}

			// In horizontal charts both deltas are passed by reference to AdornmentPainter.Swap
			// before being applied, so the keys are mapped for the rotated layout.
			if( scaleInfo.m_bHorizontal )
			{					
				AdornmentPainter.Swap( ref nDeltaX, ref nDeltaY );
			}

			// Each axis scrolls only when its own delta is nonzero and raises its own
			// OnUserScroll, so an unhandled key changes nothing.
			if( nDeltaX != 0 )
			{
				AxisX.ScrollPosition	+= nDeltaX;
				OnUserScroll( new AxisEventArgs( AxisX ) );
			}

			if( nDeltaY != 0 )
			{
				AxisY.ScrollPosition	+= nDeltaY;
				OnUserScroll( new AxisEventArgs( AxisY ) );
			}
		}

		/// <summary>
		///		Overridden - <see cref="Control.OnKeyUp"/>.
		///	</summary>
		protected override void OnKeyUp( KeyEventArgs e )
		{
			// Same extension-first order as OnKeyDown, but there is no Handled check; false tells
			// the highlight settings this is a key release.
			if( ( extensions != null ) && ( extensions.InvokeMatchingMethods( StepKind.Step3, IKeyboardXMethod.KeyUp, new object[] { e } ) ) ) return;

			base.OnKeyUp( e );

			if( highlightSettings.IsHighlighting )
			{
				highlightSettings.HandleKey( false, e, (IHighlightSource) dataSource );
			}
		}

		/// <summary>
		///		Overridden - <see cref="Control.OnHandleDestroyed"/>.
		///	</summary>
		protected override void OnHandleDestroyed( EventArgs e )
		{
			// Personalization is saved only when the handle goes away outside disposal, there are
			// unsaved changes and AutoSave is on. Destroying the handle during Dispose skips the
			// save.
			if( !Disposing && Dirty && personalization.AutoSave )
			{
				personalization.Save();
			}
			base.OnHandleDestroyed( e );
		}

		/// <summary>
		///		Overridden - <see cref="Control.OnResize"/>.
		///	</summary>
		protected override void OnResize( EventArgs e )
		{
			// The frame is marked as sized before base.OnResize raises Resize, and a layout reset
			// is requested so the next paint recomputes positions.
			frame.HasSize	= true;
			base.OnResize( e );			
			RequestRepaint( RepaintFlags.ResetPositions );
		}

		/// <summary>
		///		Overridden - <see cref="Control.OnPaint"/>.
		///	</summary>
		protected override void OnPaint( System.Windows.Forms.PaintEventArgs e )
		{			
			// Nothing is drawn while serializing. The whole client rectangle is painted rather
			// than e.ClipRectangle. The layout flag passed is true only when both Arrange flags
			// are pending; ArrangeVertically alone gives false.
			if( IsSerializing ) return;
			IGraphicsEx	graphics	= new GraphicsEx( e.Graphics );
			System.Drawing.Rectangle	clipRectangle	= ClientRectangle;
			if( ( scaleInfo.m_pendingUpdates & RepaintFlags.ResetPositions ) != 0 )
			{
				UpdateLayout( graphics, ( scaleInfo.m_pendingUpdates & ( RepaintFlags.ArrangeVertically | RepaintFlags.ArrangeHorizontally ) ) == ( RepaintFlags.ArrangeVertically | RepaintFlags.ArrangeHorizontally ) );
			}
			frame.Paint( graphics, ref clipRectangle, PaintBar.SystemDouble );
		}

		/// <summary>
		///		Called when a backcolor of a parent has been changed.
		///	</summary>
		private void OnParentBackColorChanged( object sender, System.EventArgs e )
		{
			Invalidate();
		}

		/// <summary>
		///		Overridden - <see cref="Control.OnParentChanged"/>.
		///	</summary>
		protected override void OnParentChanged( EventArgs e )
		{
			// A SecurityException is swallowed, so where parent access is denied the chart simply
			// stops following the parent's back color.
			try
			{
				if( Parent != null )
				{
					// The delegate is created once and reused so that the same instance can be
					// removed later. hostControl remembers the parent so it can be unsubscribed
					// after Parent has become null.
					if( parentBackColorHandler == null )
					{
						parentBackColorHandler	= new EventHandler( OnParentBackColorChanged );
					}
					Parent.BackColorChanged	+= parentBackColorHandler;
					hostControl				= Parent;
				}
				else
				{
					if( hostControl != null )
					{
						hostControl.BackColorChanged	-= parentBackColorHandler;
						hostControl					= null;
					}
				}
				Invalidate();
			}
			catch( System.Security.SecurityException )
			{
			}
		}

		#endregion Hooks for Control Overrides
		
		/// <summary>
		/// Option10 in internalFlags records that this already ran, so later calls do nothing until
		/// ClearPendingFlag resets it. It is skipped in design mode. The current settings become
		/// the default only when restore is enabled and nothing can be restored.
		/// </summary>
		internal void ApplyPersonalization()
		{
			if( DesignMode )
			{
				return;
			}

			if( ( internalFlags & ImageFlags.Option10 ) != 0 )
			{
				return;
			}

			if( ( !personalization.CanRestore ) && ( personalization.EnableRestore ) )
			{
				personalization.SetAsDefault();
			}
			internalFlags	|= ImageFlags.Option10;
		}

		internal void ClearPendingFlag()
		{
			internalFlags	&= ~ImageFlags.Option10;
		}

        /// <summary>
        ///		Returns the string representation of the <see cref="System.Windows.Forms.Control"/>.
        ///	</summary>
        public override string ToString()
        {
            // Returns Name, so designers and debuggers show the control's name.
            return Name;
        }

		/// <summary>
		///		Do not use.
		///	</summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),Browsable( false )]
		public System.Drawing.Size ExportImageSize
		{
			get{ return cachedSize; }
			set{ cachedSize = value; }
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public void Export(FileFormat format, System.IO.Stream stream)
		{
			// Writes the chart to the caller's stream in the requested format through
			// SerializeToStream.
			SerializeToStream( format, stream );
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public void Export(FileFormat format)
		{
			// Text values are written as UTF-16 little-endian without a byte order mark and
			// decoded with Encoding.Unicode. Only the first Length bytes are read, because
			// GetBuffer can return extra capacity. Passing true to SetDataObject keeps the data
			// after the application exits.
			switch( format )
			{
				case FileFormat.Text		:
					System.IO.MemoryStream	stream	= new System.IO.MemoryStream();
					WriteValues( stream, new UnicodeEncoding( false, false ) );
					char[]	buffer	= System.Text.Encoding.Unicode.GetChars( stream.GetBuffer(), 0, (int)stream.Length );
					StringBuilder	builder	= new StringBuilder( buffer.Length );
					builder.Append( buffer );
					Clipboard.SetDataObject( new DataObject( DataFormats.UnicodeText, builder.ToString() ), true );
					stream.Close();
					break;

				case FileFormat.Bitmap		:
					Bitmap	bitmap	= ExportBitmap( null );
					// The clipboard gets a copy: Mono keeps the object itself, and this one is disposed.
					Clipboard.SetDataObject( new DataObject( DataFormats.Bitmap, new Bitmap( bitmap ) ), true );
					bitmap.Dispose();
					break;

				case FileFormat.Metafile	:
					// The metafile handle goes to the clipboard through
					// AdornmentPainter.SetClipboardData with this control as owner.
					Metafile	metaFile	= ExportMetafile( null );
					AdornmentPainter.SetClipboardData( this, 14, metaFile.GetHenhmetafile() );
					break;

				default						:
					// Any format other than Text, Bitmap or Metafile throws
					// InvalidEnumArgumentException.
					throw new InvalidEnumArgumentException( string.Format( Culture, "Format not supported for the Clipboard ({0})", new object[] { format.ToString() } ) );
			}
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public HitTestEventArgs HitTest(int x, int y, bool absoluteLocation)
		{
			// Relative coordinates are taken as already local to dataSource. Absolute ones are
			// shifted into the child under the point; for example (150,80) over a child at
			// (100,50) becomes (50,30). If no child is found, the coordinates stay unchanged and
			// dataSource is tested.
			Control				control	= null;
			if( !absoluteLocation )
			{
				control	= dataSource;
			}
			else
			{
				try
				{
					control	= GetChildAtPoint( new Point( x, y ) );
				}
				catch( System.Security.SecurityException )
				{
				}
				if( control != null )
				{
					x-= control.Left;
					y-= control.Top;
				}
			}
			// The mouse arguments describe a single left click at the local point. A
			// DockableBarControl delegates the test to its dock bar instead of dataSource.
			System.Windows.Forms.MouseEventArgs		mouseArgs	= new System.Windows.Forms.MouseEventArgs( MouseButtons.Left, 1, x, y, 0 );
			DockableBarControl	pane		= ( control as DockableBarControl );
			IHitTest	hitTestObject	= dataSource;
			if( pane != null )
			{
				hitTestObject	= pane.GetDockBar();
			}
			IHitTestElement		hitTestElement	= hitTestObject.HitTest( x, y );
			return new HitTestEventArgs( mouseArgs, control, hitTestElement );
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public HitTestEventArgs HitTest(int x, int y)
		{
			return HitTest( x, y, false );
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public void UpdateSizeNow()
		{
			RefreshAll();
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public bool ShowPropertiesDialog( object context, int pageNumber )
		{
			// A context that is not an IUIObject becomes null because of the as cast.
			return OptionsDialog.Show( dataSource, this, context as IUIObject, pageNumber, LoadResourceSet( "UI.PropertyFrame", typeof( ResourceSetOptimized ) ) );
		}

		/// <summary>
		///		Overridden - <see cref="Control.Dispose(bool)"/>.
		///	</summary>
		protected override void Dispose( bool disposing )
		{
			// Resources are released only when disposing, but the parent's BackColorChanged
			// subscription is removed on both paths.
			if( disposing )
			{
				ReleaseResources();
			}
			if( hostControl != null )
			{
				hostControl.BackColorChanged	-= parentBackColorHandler;
				hostControl					= null;
			}
			base.Dispose( disposing );
		}

		/// <summary>
		///		Handles change of the font.
		///	</summary>
		protected override void OnFontChanged( System.EventArgs e )
		{
			// A font change only requests a layout reset, and the layout is redone on the next
			// paint.
			RequestRepaint( RepaintFlags.ResetPositions );
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public new bool Focus()
		{
			// Hides Control.Focus so that a SecurityException returns false instead of
			// propagating.
			try
			{
				return base.Focus();
			}
			catch( System.Security.SecurityException )
			{
				return false;
			}
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public override void Refresh()
		{
			// Requests a layout reset, a state change and a refresh of children before the base
			// call repaints.
			RequestRepaint( RepaintFlags.ResetPositions | RepaintFlags.ChangedState | RepaintFlags.ChildrenMask );
			base.Refresh();
		}


		#region Events

		/// <summary>
		///		Do not use.
		///	</summary>
		public event ProcessUrlEventHandler ProcessUrl
		{
			// Synchronized accessors lock on the chart instance, so add and remove calls from
			// different threads are serialized.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				processUrlHandler += value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				processUrlHandler -= value;
			}
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public event HitTestEventHandler MouseClick
		{
			// MouseClick uses hitTestHandler. Likewise, MouseDoubleClick, MouseDown, MouseUp and
			// MouseMove use hitTestTipHandler, hitTestLegendHandler, hitTestAxisHandler and
			// hitTestPaneHandler, and the raisers below read the same fields.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				hitTestHandler += value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				hitTestHandler -= value;
			}
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public event HitTestEventHandler MouseDoubleClick
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				hitTestTipHandler += value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				hitTestTipHandler -= value;
			}
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public event HitTestEventHandler MouseDown
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				hitTestLegendHandler	+= value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				hitTestLegendHandler	-= value;
			}
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public event HitTestEventHandler MouseUp
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				hitTestAxisHandler	+= value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				hitTestAxisHandler	-= value;
			}
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public event HitTestEventHandler MouseMove
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				hitTestPaneHandler	+= value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				hitTestPaneHandler	-= value;
			}
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public event GetTipEventHandler GetTip
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				getTipHandler	+= value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				getTipHandler	-= value;
			}
		}


		/// <summary>
		///		Do not use.
		///	</summary>
		public event PointLabelEventHandler DataChangedByUser
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				dataChangedByUserHandlers += value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				dataChangedByUserHandlers -= value;
			}
		}

		/// <summary>
		///		Do not use.
		///	</summary>
		public event HighlightingEventHandler Highlighting
		{
		    add
		    {
				// Subscriptions are stored by highlightSettings rather than by the chart, and
				// these accessors are not synchronized.
				highlightSettings.Highlighting	+= value;
		    }
		    remove
		    {
				highlightSettings.Highlighting	-= value;
		    }
		}

		/// <summary>
		///		Raises the <see cref="ProcessUrl"/> event.
		///	</summary>
		protected internal void OnProcessUrl(IUIObject uiObject)
		{
			// ApplyUiLink runs before the event whether or not events are allowed or anyone is
			// subscribed.
			ApplyUiLink( uiObject );
			if( ( AllowEvents ) && ( processUrlHandler != null ) )
			{
				processUrlHandler( this, new ProcessUrlEventArgs( uiObject ) );
			}
		}

		/// <summary>
		///		Raises the <see cref="MouseClick"/> event.
		///	</summary>
		protected internal void OnMouseClick( HitTestEventArgs args )
		{
			// Each raiser checks AllowEvents and null before invoking, so turning AllowEvents off
			// silences every event in this region except Highlighting.
			if ((AllowEvents) && (hitTestHandler != null))
			{
				hitTestHandler( this, args );
			}
		}

		/// <summary>
		///		Raises the <see cref="MouseDoubleClick"/> event.
		///	</summary>
		protected internal void OnMouseDoubleClick( HitTestEventArgs args )
		{
			if ((AllowEvents) && (hitTestTipHandler != null))
			{
				hitTestTipHandler( this, args );
			}
		}

		/// <summary>
		///		Raises the <see cref="MouseDown"/> event.
		///	</summary>
		protected internal void OnMouseDown( HitTestEventArgs args )
		{
			if ((AllowEvents) && (hitTestLegendHandler != null))
			{
				hitTestLegendHandler( this, args );
			}
		}
	
		/// <summary>
		///		Raises the <see cref="MouseUp"/> event.
		///	</summary>
		protected internal void OnMouseUp( HitTestEventArgs args )
		{
			if ((AllowEvents) && (hitTestAxisHandler != null))
			{
				hitTestAxisHandler( this, args );
			}
		}

		/// <summary>
		///		Raises the <see cref="MouseMove"/> event.
		///	</summary>
		protected internal void OnMouseMove( HitTestEventArgs args )
		{
			if ((AllowEvents) && (hitTestPaneHandler != null))
			{
				hitTestPaneHandler( this, args );
			}
		}

		/// <summary>
		///		Raises the <see cref="DataChangedByUser"/> event.
		///	</summary>
		protected internal void OnDataChangedByUser( PointLabelEventArgs e )
		{
			if ((AllowEvents) && (dataChangedByUserHandlers != null))
			{
				dataChangedByUserHandlers( this, e );
			}
		}

		/// <summary>
		///		Raises the <see cref="GetTip"/> event.
		///	</summary>
		protected internal void OnGetTip( GetTipEventArgs e ) 
		{
			if ((AllowEvents) && (getTipHandler != null))
			{
				getTipHandler( this, e );
			}
		}
	

		#endregion Events


		#region Disabled members

		/// <summary>
		///		Do not use - <see cref="Control.Text"/>.
		///	</summary>
		[EditorBrowsable( EditorBrowsableState.Never ), Bindable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ), Browsable( false )]
		public override string Text
		{
			// Text always reads as empty (Mono cannot create a window with a null caption), and
			// setting it always throws.
			get{ return string.Empty; }
			set{ throw new NotSupportedException( "Use Titles property instead." ); }
		}

		#endregion Disabled members

    }
}
