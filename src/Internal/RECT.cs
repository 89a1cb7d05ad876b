using System;
using System.Globalization;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{

	///
	/// <summary>
	///	RECT class, similar to System.Drawing.Rectangle, but with nicer functions
	//  for Inflating (InflateRect).
	/// </summary>
	public struct RECT
	{

		// *** FIELDS ***

		public int left;

		public int top;

		public int right;

		public int bottom;

		//*** Operators ***

		/// <summary>
		/// Initialiser.
		/// </summary>
		/// <param name="l">Left.</param>
		/// <param name="t">Top.</param>
		/// <param name="r">Right.</param>
		/// <param name="b">Bottom.</param>
		///
		public RECT( int l, int t, int r, int b )
		{
			left = l;
			top = t;
			right = r;
			bottom = b;
		}

		///
		/// <summary>
		/// Checks whether RECT is empty.
		/// </summary>
		public bool IsEmpty()
		{
			// Only the two corner pairs are compared, so a zero-width rectangle of nonzero height,
			// e.g. (0,0,0,10), is not empty.
			return( left == right && top == bottom ); 
		}


		/// <summary>
		/// Calculates the width of this RECT using (Right - Left).
		/// </summary>
		public int Width
		{
			get
			{
				// Not clamped: a RECT with right less than left gives a negative width.
				return right - left;
			}
		}


		/// <summary>
		/// Calculates the height of this RECT using (Bottom - Top).
		/// </summary>
		public int Height
		{
			get
			{
				return bottom - top;
			}
		}


		/// <summary>
		///	Allow quick and simple inflation (using current coordinates left and right).
		/// </summary>
		public void Inflate( int nx, int ny )
		{
			// Each side moves by nx, so the width grows by twice nx; negative values shrink the
			// rectangle.
			left -= nx;
			right += nx;
			top -= ny;
			bottom += ny;
		}


		/// <summary>
		/// Allow easy conversion to System.Drawing.Rectangle.
		/// </summary>
		public static implicit operator Rectangle( RECT r )
		{
			// Width and height are taken as right minus left and bottom minus top, so the
			// conversion keeps the same edges.
			return new Rectangle( r.left, r.top, r.right-r.left, r.bottom-r.top );
		}

		// *** Functions ***

		/// <summary>
		///	Return result of member variables in string.
		/// </summary>
		public override string ToString()
		{
			return String.Format(
				CultureInfo.CurrentCulture, "{0},{1},{2},{3}",
				this.left, this.top, this.right, this.bottom );
		}


		/// <summary>
		///	Sets all coordinates to zero.
		/// </summary>
		public void SetEmpty()
		{
			left = top = right = bottom = 0;
		}


		/// <summary>
		/// Allow easy setting of rect in one go.
		/// </summary>
		/// <param name="l">Left.</param>
		/// <param name="t">Top.</param>
		/// <param name="r">Right.</param>
		/// <param name="b">Bottom.</param>
		public void SetRect( int l, int t, int r, int b )
		{
			left = l;
			top = t;
			right = r;
			bottom = b;
		}

		///
		/// <summary>
		/// Check a coordinate against this RECT, to see whether it is within the RECT.
		/// Returns true if it is and false if not.
		/// </summary>
		///
		public bool Contains( int x, int y )
		{
			// Both edges are inclusive, unlike Rectangle.Contains, so a point on the right or
			// bottom edge counts as inside.
			return( x >= this.left && x <= this.right &&
					y >= this.top && y <= this.bottom );
		}

		/// <summary>
		/// Inflate the bounds of a rectangle by the bounds of this RECT.
		/// </summary>
		/// <param name="r">The rectangle to inflate.</param>
		public void InflateRectangle( ref Rectangle r )
		{
			// Inflate rectangle.
			r.X -= left;
			// Here the four fields act as margins rather than coordinates: left 2 and right 3 turn
			// X 10, Width 50 into X 8, Width 55.
			r.Y -= top;
			r.Width += ( left + right );
			r.Height += ( top + bottom );
		}


		/// <summary>
		/// Deflate the bounds of a rectangle by the bounds of this RECT.
		/// </summary>
		/// <param name="r">The rectangle to deflate.</param>
		public void DeflateRectangle( ref Rectangle r )
		{
			// Deflate rectangle.
			r.X += left;
			// With left 2 and right 3 this turns X 10, Width 50 into X 12, Width 45; the width can
			// become negative when the margins exceed it.
			r.Y += top;
			r.Width -= ( left + right );
			r.Height -= ( top + bottom );
		}

		/// <summary>
		/// Deflates the rect either vertically or horizontally -- or both
		/// </summary>
		public void DeflateRectangle( ref Rectangle r, bool bHorz, bool bVert )
		{
			if ( bHorz )
			{
				r.X += left;
				r.Width -= ( left + right );
			}

			if ( bVert )
			{
				r.Y += top;
				r.Height -= ( top + bottom );
			}
		}

		
		/// <summary>
		/// Equal RECTs always hash alike, but many unequal ones collide, since only the sum of the
		/// fields is used.
		/// </summary>
		public override int GetHashCode()
		{
			return (left + top + right + bottom);
		}
		public override bool Equals(object obj)
		{
			if (null == obj)
				return false;
			// A boxed value of any other type, even a Rectangle with the same edges, compares
			// unequal.
			if (GetType() != obj.GetType())
				return false;
			RECT r = (RECT)obj;
			return Equals(ref r);
		}
		/// <summary>
		/// Passing by reference avoids copying the struct; the argument is only read.
		/// </summary>
		public bool Equals(ref RECT r)
		{
			if (left != r.left)
				return false;
			if (top != r.top)
				return false;
			if (right != r.right)
				return false;
			if (bottom != r.bottom)
				return false;
			return true;
		}
		public static bool operator == (RECT a, RECT b)
		{
			return a.Equals(ref b);
		}
		public static bool operator != (RECT a, RECT b)		
		{
			return !a.Equals(ref b);
		}
	}
}
