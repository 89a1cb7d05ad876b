using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Class to provide embedded or internal scroll bars for a control. 
	/// This class represents a vertical or horizontal S-Bar (Embedded Scroll Bar). It is capable of drawing an 
	/// embedded scroll bar inside an existing container and allow the user to scroll its contents.
	/// </summary>
	public sealed class EmbeddedScrollBar : IDisposable
	{
		#region Constants
		public const int SizeInPixels	= 8;
		private const int ScrollTimerInitialPeriod	= 500;	// delay after mouse down before transition to repeated moves
		private const int ScrollTimerRepeatPeriod	= 100;	// timer repeat period
		#endregion Constants

		private Rectangle		BoxRectangleField = new Rectangle (0, 0, 0, 0);	// enclosing rectangle, including all buttons
		private Rectangle		ThumbRectangle = new Rectangle (0, 0, 0, 0);	// thumb bar rectangle
		private int				vThumbSize;					// length of thumb bar, in pixels
		private int				iScrollMax;					// range of ScrollPos, 0 to iScrollMax
		private int				ScrollTimerPeriod;		// scroll amount for a step in the track area
		private int				iScrollPos;					// scroll box position, 0 to iScrollMax
		private Flags			myFlags = Flags.None;			// horizontal, hidden, etc.
		private double			dViewPercentage;			// percentage of window visible at any time
		private IScrollBarContainer	ContainerField;			// container control using scroll bar
		private bool			bTracking;					// true tracking mouse movement
		private int				TrackOldScrollPos;			// value to restore if canceled
		private Point			BeginTerckingPoint;			// mouse position when track began
		private ScrollArrow HitButtonField;		// scroll bar button we are scrolling with
		private System.Windows.Forms.Timer TimerTrack;		// timer to periodically scroll for repeat events

		/// <summary>
		/// Creates the component and resets some of its dependencies to zero (Position = Size = 0)
		/// </summary>
		/// <param name="owner">The container control, which hosts the S-Bar</param>
		public EmbeddedScrollBar (IScrollBarContainer owner) 
		{
			ContainerField = owner;
		}

		// IDisposable
		public void Dispose () 
		{
			// should normally be null
			if (TimerTrack != null) {
				TimerTrack.Dispose();
			}
		}

		/// <summary>
		/// Determines if X,Y are on the scroll bar, and which part
		/// </summary>
		/// <param name="x">Mouse X position</param>
		/// <param name="y">Mouse Y position</param>
		/// <returns>true if the point is on the thumb, a button or its track area</returns>
		public bool IsHit (int x, int y) 
		{
			// IsHit must be called before BeginTrack; it records which arrow or track area was
			// hit, and a null value means the thumb.
			HitButtonField = null;
			// First, see if over the thumb bar
			if (ThumbRectangle.Contains (x, y))
				return true;

			// see if it is on a scroll button or its track area
			ScrollArrow Button;
			// Buttons are rebuilt from the last painted thumb rectangle, so hit tests reflect the
			// most recent Paint.
			ScrollArrow[] arrButtons = GenerateButtons ();
			for (int ii = 0; ii < arrButtons.Length; ii++)
			{
				Button = arrButtons[ii];
				if (Button.HitTest(x,y))
				{
					HitButtonField = Button;
					return true;
				}
			} 
			return false;
		}

		/// <summary>
		/// Handler for scroll positioning on Mouse down message
		/// </summary>
		/// <param name="x">Mouse X position</param>
		/// <param name="y">Mouse Y position</param>
		/// <returns>true if the event was cosumed</returns>
		public bool OnMouseDown (int x, int y) 
		{
			// see if clicked on scroll bar
			if (!Visible || !IsHit (x, y))
				return false;
			else
				BeginTrack (x, y);
			return true;
		}

		/// <summary>
		/// Handler for scroll positioning on Mouse move message
		/// </summary>
		/// <param name="x">Mouse X position</param>
		/// <param name="y">Mouse Y position</param>
		/// <returns>true if the event was cosumed</returns>
		public bool OnMouseMove (int x, int y) 
		{
			if (! bTracking)
				return false;
			else {
				Track (x, y);  // Move the position
				return true;
			}
		}

		/// <summary>
		/// Handler for scroll positioning on Mouse up message
		/// </summary>
		/// <returns>true if the event was cosumed</returns>
		public bool OnMouseUp () {
			if (! bTracking)
				return false;
			else {
				EndTrack ();
				bTracking = false;
				return true;
			}
		}

		/// <summary>
		/// Handles the scroll timer operation
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">Event arguments</param>
		private void OnScrollTimer(object sender, EventArgs e) 
		{
			if (HitButtonField == null)
				return;

			// paging in the track area stops once the thumb reaches the mouse position
			if (HitButtonField.IsHovered && ThumbRectangle.Contains (BeginTerckingPoint))
				return;

			Send_Scroll ();
			// The first tick comes after the longer initial delay; later ticks use the shorter
			// repeat period for auto-repeat.
			TimerTrack.Interval = ScrollTimerRepeatPeriod;
		}


		/// <summary>
		/// Start tracking sequence, save current position for restore, and start
		/// the repeat timer when a button was hit.
		/// </summary>
		/// <param name="x">The x-coordinate of the mouse</param>
		/// <param name="y">The y-coordinate of the mouse</param>
		/// <returns>UITrackDirection value indicating the way of tracking</returns>
		public UITrackDirection BeginTrack (int x, int y) 
		{
			TrackOldScrollPos = iScrollPos;	// save to restore
			bTracking = true;
			BeginTerckingPoint = new Point (x, y);

			// see if on scroll bar
			if (HitButtonField == null) { // no button, must be on thumb
				// No button was saved by IsHit, so the hit was on the thumb and the drag is
				// handled by Track.
				return (Horizontal) ? UITrackDirection.Horizontal : UITrackDirection.Vertical;
			}
			else {	// a button was hit
				// call timer to scroll while tracking inside button
				TimerTrack = new System.Windows.Forms.Timer ();
				TimerTrack.Interval = ScrollTimerInitialPeriod;
				TimerTrack.Tick += new EventHandler(OnScrollTimer);
				// One step is taken right away so a single click always moves, before the timer's
				// first tick.
				Send_Scroll ();	// scroll one increment to begin
				TimerTrack.Start ();
				return UITrackDirection.Click;
			}
		}

		/// <summary>
		/// Handle mouse movement of the thumb during tracking sequence. 
		/// If flag DelayMove is on, the container is notified only on EndTrack()
		/// </summary>
		/// <param name="x">New X position of mouse</param>
		/// <param name="y">New Y position of mouse</param>
		public void Track(int x, int y)
		{
			// buttons are scrolled by the timer
			if (HitButtonField != null)
				return;

			int NewScrollPos, vLength, vMove;
			bool IsHorz = ((myFlags & Flags.Horz) != 0);

			if (IsHorz)
				vLength = BoxRectangleField.Width;
			else
				vLength = BoxRectangleField.Height;

			if (IsHorz)
				NewScrollPos = TrackOldScrollPos + ((x - BeginTerckingPoint.X) * iScrollMax) / (vLength - 3 - vThumbSize);
			else
			{
				// Moving the mouse up increases the position by default, matching a bar whose
				// thumb is drawn from the bottom; Top2Bottom flips the sign.
				vMove = BeginTerckingPoint.Y - y;
				if ((myFlags & Flags.Top2Bottom) != 0) // top-to-bottom scroll
					vMove = -vMove;
				NewScrollPos = TrackOldScrollPos + (vMove * iScrollMax) / (vLength - 3 - vThumbSize);
			}

			// The result is clamped to 0..iScrollMax in case the drag went past either end.
			NewScrollPos = Math.Min (NewScrollPos, iScrollMax);
			NewScrollPos = Math.Max (NewScrollPos, 0);

			bool b = NewScrollPos != this.iScrollPos; 
			this.iScrollPos = NewScrollPos;
			if (b)
			{
				// With DelayMove the container is told only once, in EndTrack.
				if ((myFlags & Flags.DelayMove) == 0) {
					ContainerField.UpdateScrollPosition (this);
				}
			}
		}

		/// <summary>
		/// Ends the tracking sequence, notifies the container of a delayed move 
		/// and stops the repeat timer.
		/// </summary>
		public void EndTrack () {
			// Compares against the position saved by BeginTrack, so a drag that returns to its
			// start sends no update.
			if ((myFlags & Flags.DelayMove) != 0)
				// notify only if the position has changed
				if (this.iScrollPos != this.TrackOldScrollPos)
					ContainerField.UpdateScrollPosition (this);

			bTracking = false;
			// if have hit a button, kill timer
			if (TimerTrack != null)
			{
				TimerTrack.Stop ();
				TimerTrack.Dispose ();
				TimerTrack = null;
			}
		}

		/// <summary>
		/// Restores thumb position to where it was when BeginTrack() was called
		/// </summary>
		public bool CancelTrack () {
			// EndTrack runs first, so with DelayMove the container may already have been notified
			// before the position is restored here; the return value tells the caller whether a
			// repaint is needed.
			EndTrack ();
			bool b = this.iScrollPos != this.TrackOldScrollPos;
			this.iScrollPos = this.TrackOldScrollPos;
			return b;
		}

		/// <summary>
		/// Returns the tracking state
		/// </summary>
		/// <returns></returns>
		public bool IsTracking () 
		{
			return bTracking;
		}

		public int Position {get{return iScrollPos;} set{iScrollPos = value ;}}
		public int Size {get{return iScrollMax;}}
		public double ViewPercentage {get{return dViewPercentage;}}
		public Rectangle Box {get{return BoxRectangleField;}}
		public bool Horizontal {get{return (myFlags & Flags.Horz) != 0;}}
		public bool Visible	{get{return (myFlags & Flags.Hidden) == 0;} set{if (value) myFlags &= ~Flags.Hidden; else myFlags |= Flags.Hidden;}}
		public bool IsActive {get{return (iScrollMax > 0) && Visible;}}
		public Flags ScrollFlags {get{return this.myFlags;} set{this.myFlags = value;}}

		/// <summary>
		/// Paint the component with the Flags, set in Initialize method
		/// </summary>
		/// <param name="gx">Graphic object to be painted on</param>
		/// <param name="colorBox">Color to be used for the box</param>
		/// <param name="colorThumb">Color to be used for the thumb, the buttons and the box border</param>
		private void PaintHelper (IGraphicsEx gx, Color colorBox, Color colorThumb) 
		{
			bool IsHorz;			// is it horizontal?
			bool Reverse;
			int NewPos;
			int vLength;

			if (! IsActive)
				return;

			IsHorz =  (myFlags & Flags.Horz) != 0;
			Reverse = (myFlags & Flags.Top2Bottom) != 0;
			// A minimum thumb length keeps the thumb grabbable when the view percentage is tiny.
			if (vThumbSize < SizeInPixels)
				vThumbSize = SizeInPixels;

			int ThumbPos = SizeInPixels;
			ThumbPos += 2;	// borders
			if (IsHorz)
			{
				vLength = BoxRectangleField.Width - 18 - 2;
				// The thumb travels over the box length minus both arrows and borders. Example:
				// Width 120, thumb 20, pos 50 of max 100 gives vLength 100, offset 10 +
				// (80*50)/100 = 50 pixels from the box left. Division by iScrollMax is safe only
				// because IsActive requires iScrollMax > 0.
				NewPos = ThumbPos + ((vLength - vThumbSize) * iScrollPos) / iScrollMax;
				ThumbRectangle = new Rectangle (BoxRectangleField.X + NewPos, BoxRectangleField.Y + 2, vThumbSize, 5);
			}
			else
			{
				vLength = BoxRectangleField.Height - 18 - 2;
				NewPos = ThumbPos + ((vLength - vThumbSize) * iScrollPos) / iScrollMax;
				int vOther;
				if (Reverse)
					vOther = BoxRectangleField.Top + NewPos;
				else
					vOther = BoxRectangleField.Bottom - vThumbSize - NewPos;
				ThumbRectangle = new Rectangle (BoxRectangleField.X + 2, vOther, 5, vThumbSize);
			}

			SmoothFlags OldSmoothFlags =  gx.Smooth ;
			// Smoothing is turned off so the box and thumb are drawn with crisp pixel edges, then
			// the previous setting is restored.
			gx.Smooth = SmoothFlags.None;

			if ((myFlags & Flags.DrawBox) != 0)
			{
				using (Brush boxBrush = new SolidBrush (colorBox))
				{
					gx.FillRectangle (boxBrush, BoxRectangleField.X, BoxRectangleField.Y, BoxRectangleField.Width, BoxRectangleField.Height);
				}
				using (Pen pen = PenCreate (colorThumb, 1))
				{
					gx.DrawRectangle (pen, BoxRectangleField.X, BoxRectangleField.Y, BoxRectangleField.Width, BoxRectangleField.Height);
				}
			}

			Brush brush = new SolidBrush (colorThumb);
			gx.FillRectangle (brush, ThumbRectangle.X, ThumbRectangle.Y, ThumbRectangle.Width, ThumbRectangle.Height);
			gx.Smooth = OldSmoothFlags;

			// Buttons are built after ThumbRectangle is updated so their track areas lie on each
			// side of the new thumb.
			ScrollArrow[] arrButtons = GenerateButtons ();
			for (int ii = 0; ii < arrButtons.Length; ii++)
			{
				ScrollArrow b = arrButtons[ii];
				b.Draw (gx, brush);
			}
			brush.Dispose();
		}

		/// <summary>
		/// Paint the scroll bar into the given rectangle
		/// </summary>
		/// <param name="gx">The graphics object</param>
		/// <param name="colorBox">The background color of the S-bar</param>
		/// <param name="colorThumb">The color of the thumb bar</param>
		/// <param name="rBox">The area of the scroll bar</param>
		public void Paint (IGraphicsEx gx, Color colorBox, Color colorThumb, ref Rectangle rBox) 
		{
			this.BoxRectangleField = rBox;
			PaintHelper (gx, colorBox, colorThumb);
		}

		/// <summary>
		/// Sets up the scroll range, the view percentage and the flags.
		/// </summary>
		/// <param name="windowSize">The width or height (depends on component orientation) on the client area</param>
		/// <param name="viewPercentage">View percentage</param>
		/// <param name="scrollSize">The scroll range (from 0 to scrollSize)</param>
		/// <param name="flags">Flags for orientation and other settings</param>
		public void Initialize (int windowSize, 
			double viewPercentage,
			int scrollSize, 
			Flags flags) 
		{
			iScrollMax = scrollSize;
			// Clamps the current position to the new range; a negative position is not raised
			// here.
			iScrollPos = Math.Min (iScrollMax, iScrollPos);
			dViewPercentage = viewPercentage;
			this.myFlags = flags;

			// visibleScrollMax is the full content length in pixels for the given window size.
			// Example: window 200 at 0.5 gives 400. A viewPercentage of zero would make this
			// division overflow the int cast.
			int visibleScrollMax = (int) (windowSize /  dViewPercentage);
			// The 8 matches SizeInPixels, one arrow at each end.
			windowSize -= 8 * 2; // Subtract scroll bar size from both sides
			
			// Can't scroll if everything fits
			if (visibleScrollMax <= windowSize) 
				ScrollTimerPeriod = 0;
			else
				ScrollTimerPeriod = (windowSize * iScrollMax) / (visibleScrollMax - windowSize);

			// see how wide thumb should be
			vThumbSize = (int) (this.dViewPercentage * windowSize);
			if (vThumbSize > windowSize)
				vThumbSize = windowSize;
		}

		private ScrollArrow[] GenerateButtons () 
		{
			ScrollArrow[] Buttons;
			if (((this.myFlags) & Flags.Horz) != 0)
			{
				Buttons = new ScrollArrow[2];
				Buttons[0] = new ScrollArrow (BoxRectangleField, ThumbRectangle, ArrowDirection.Left);
				Buttons[1] = new ScrollArrow (BoxRectangleField, ThumbRectangle, ArrowDirection.Right);
			}
			else
			{
				Buttons = new ScrollArrow[2];
				Buttons[0] = new ScrollArrow (BoxRectangleField, ThumbRectangle, ArrowDirection.Up);
				Buttons[1] = new ScrollArrow (BoxRectangleField, ThumbRectangle, ArrowDirection.Down);
			}
			return Buttons;
		}

		private static Pen PenCreate (Color color, float width) 
		{
			return new Pen (color, width);
		}

		/// <summary>
		/// Registry of flags for tuning the component behavior
		/// </summary>
		[Flags]
		public enum Flags 
		{
			/// <summary>
			/// No flags
			/// </summary>
			None = 0,
			/// <summary>
			/// Display as horizontal scroll bar
			/// </summary>
			Horz = 1,
			/// <summary>
			/// Draw container box around the scroll bar
			/// </summary>
			DrawBox = 2,
			/// <summary>
			/// Vertical scroll bar increases from top to bottom
			/// </summary>
			Top2Bottom = 4,
			/// <summary>
			/// Don't paint the scroll bar
			/// </summary>
      Hidden = 8,
			/// <summary>
			/// Don't notify the container until end of tracking
			/// </summary>
      DelayMove = 16,
		}  // EmbeddedScrollBar.Flags

		private enum ArrowDirection
		{
			Up = 0,
			Down = 1,
			Left = 2,
			Right = 3,
		}

		sealed private class ScrollArrow
		{
			public const int ArrowLength = 9;
			private Rectangle myIconRect;
			private Rectangle myTrackRect;
			private ArrowDirection myPosition;
			private bool myIsHitInTrack;
			
			/// <summary>
			/// Creates the button at given position
			/// </summary>
			/// <param name="ContainerRectangle">The containter rectangle</param>
			/// <param name="ThumbRectangle">Thumb bar rectangle</param>
			/// <param name="Position">Button position</param>
			public ScrollArrow (Rectangle	ContainerRectangle, Rectangle	ThumbRectangle, ArrowDirection Position)
			{
				myPosition = Position;
				switch (myPosition)
				{
					case ArrowDirection.Down:
						this.myIconRect = new Rectangle (ContainerRectangle.X + 1, ContainerRectangle.Bottom - SizeInPixels + 1, ScrollArrow.ArrowLength - 3, ScrollArrow.ArrowLength - 3);
						// The track area below the thumb runs from just under the thumb to just
						// above the bottom arrow.
						this.myTrackRect = new Rectangle (ThumbRectangle.X, ThumbRectangle.Bottom + 1, ThumbRectangle.Width, ContainerRectangle.Bottom - ScrollArrow.ArrowLength - ThumbRectangle.Bottom - 2);
						break;
					case ArrowDirection.Up:
						this.myIconRect = new Rectangle (ContainerRectangle.X + 1, ContainerRectangle.Y + 1, ScrollArrow.ArrowLength - 3, ScrollArrow.ArrowLength - 3);
						this.myTrackRect = new Rectangle (ThumbRectangle.X, ContainerRectangle.Y + ScrollArrow.ArrowLength + 1, ThumbRectangle.Width, ThumbRectangle.Y - (ContainerRectangle.Y + ScrollArrow.ArrowLength) - 2);
						break;
					case ArrowDirection.Left:
						this.myIconRect = new Rectangle (ContainerRectangle.X + 1, ContainerRectangle.Y + 1, ScrollArrow.ArrowLength - 4, ScrollArrow.ArrowLength - 3);
						this.myTrackRect = new Rectangle (ContainerRectangle.X + ScrollArrow.ArrowLength + 1, ThumbRectangle.Y, ThumbRectangle.X - (ContainerRectangle.X + ScrollArrow.ArrowLength) - 2, ThumbRectangle.Height);
						break;
					case ArrowDirection.Right:
						this.myIconRect = new Rectangle (ContainerRectangle.Right - SizeInPixels + 2, ContainerRectangle.Y + 1, ScrollArrow.ArrowLength - 3, ScrollArrow.ArrowLength - 3);
						this.myTrackRect = new Rectangle (ThumbRectangle.Right + 1, ThumbRectangle.Y, ContainerRectangle.Right - ScrollArrow.ArrowLength - ThumbRectangle.Right - 2, ThumbRectangle.Height);
						break;
				}
			}

			public ArrowDirection Direction {get{return this.myPosition;}}

			/// <summary>
			/// Returns the sign of the scroll step for this button
			/// </summary>
			/// <param name="reverse">true if the vertical scroll bar goes from top to bottom</param>
			public int GetStep (bool reverse)
			{
				// Up and Right step +1, Down and Left step -1; Top2Bottom flips the sign for
				// vertical arrows. Example: Down with reverse gives -(-1) = +1.
				int nReturn = 1;
				if (reverse && (this.myPosition == ArrowDirection.Up || this.myPosition == ArrowDirection.Down))
					nReturn = -1;

				if (this.myPosition == ArrowDirection.Left || this.myPosition == ArrowDirection.Down)
					nReturn = -nReturn;

				return nReturn;
			}

			public Rectangle ArrowRect {get{return this.myIconRect;}}
			public Rectangle AreaRect {get{return this.myTrackRect;}}
			public bool IsHovered {get{return this.myIsHitInTrack;}}
			/// <summary>
			/// Paint the button symbols, based on direction and position
			/// </summary>
			/// <param name="gx">Graphics surface to draw the button symbol</param>
			/// <param name="brush">The brush to be used</param>
			public void Draw (IGraphicsEx gx, Brush brush)
			{
				Point[] arrow = null;
				Rectangle line = Rectangle.Empty;
				ArrowDirection pos = this.Direction;
				switch (pos)
				{
					case ArrowDirection.Left:
						arrow = new Point[] {
															new Point (this.ArrowRect.X,     (this.ArrowRect.Y + this.ArrowRect.Bottom) / 2), 
															new Point (this.ArrowRect.Right, this.ArrowRect.Y),
															new Point (this.ArrowRect.Right, this.ArrowRect.Bottom)
						};
						line = new Rectangle (this.ArrowRect.Right + 1, this.ArrowRect.Y, 1, ScrollArrow.ArrowLength - 1);
						break;
					case ArrowDirection.Down:
						arrow = new Point[] {
																new Point ((this.ArrowRect.X + this.ArrowRect.Right) / 2,    this.ArrowRect.Bottom), 
																new Point (this.ArrowRect.Right,						     this.ArrowRect.Y),
																new Point (this.ArrowRect.X,									this.ArrowRect.Y)
						};
						line = new Rectangle (this.ArrowRect.X, this.ArrowRect.Y - 2, ScrollArrow.ArrowLength - 1, 1);
						break;
					case ArrowDirection.Right:
						arrow = new Point[] {
																new Point (this.ArrowRect.Right, (this.ArrowRect.Y + this.ArrowRect.Bottom) / 2), 
																new Point (this.ArrowRect.X, this.ArrowRect.Y),
																new Point (this.ArrowRect.X, this.ArrowRect.Bottom)
						};
						line = new Rectangle (this.ArrowRect.X - 2, this.ArrowRect.Y, 1, ScrollArrow.ArrowLength - 1);
						break;
					case ArrowDirection.Up:
						arrow = new Point[] {
																new Point ((this.ArrowRect.X + this.ArrowRect.Right) / 2,    this.ArrowRect.Y), 
																new Point (this.ArrowRect.Right,						     this.ArrowRect.Bottom),
																new Point (this.ArrowRect.X,									this.ArrowRect.Bottom)
						};
						line = new Rectangle (this.ArrowRect.X, this.ArrowRect.Bottom + 1, ScrollArrow.ArrowLength - 1, 1);
						break;
				}
				SmoothFlags OldSmoothFlags =  gx.Smooth ;
				gx.Smooth = SmoothFlags.None;
				gx.FillRectangle (brush, line);
				gx.Smooth = OldSmoothFlags;
				gx.FillPolygon (brush, arrow);
			}

			public bool HitTest (int x, int y)
			{
				// The hovered flag is reset on each test; true means the hit was in the track area
				// (page step) rather than the arrow (single step).
				this.myIsHitInTrack = false;
				if (this.ArrowRect.Contains (x, y))
					return true;
				this.myIsHitInTrack = this.AreaRect.Contains (x, y);
				return this.myIsHitInTrack;
			}
		}// scroll area

		/// <summary>
		/// Handle a scroll bar button movement
		/// </summary>
		private void Send_Scroll ()
		{
			if (HitButtonField == null)
				return;

			int vMove = HitButtonField.GetStep ((myFlags & Flags.Top2Bottom) != 0);
			// in the track area move by a page
			if (HitButtonField.IsHovered)
				vMove *= ScrollTimerPeriod;

			iScrollPos += vMove;
			// The position is clamped into 0..iScrollMax after every step, and the container is
			// notified even when clamping left it unchanged.
			iScrollPos = Math.Max (iScrollPos, 0);
			iScrollPos = Math.Min (iScrollPos, iScrollMax);

			if (ContainerField != null)
				ContainerField.UpdateScrollPosition  (this);
		}
	} // End of class EmbeddedScrollBar
}
