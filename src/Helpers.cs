/*
 * Provides two unrelated helpers: a wrapper that drives a hosted HTML page, and a static-only set
 * of angle and ellipse routines. ScriptNavigator keeps the HtmlDocument given at construction and
 * uses it to set input values, show status text, call script functions and navigate. GeometryMath
 * takes most angle inputs in degrees. Its EllipseRadiusAt measures how far a point lies inside an
 * ellipse along the ray from the centre, and AdjustRectangleOverlap applies that test to a
 * rectangle's four corners before shifting it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.NetIEClient 
{
	sealed internal class ScriptNavigator
	{
		public ScriptNavigator(HtmlDocument doc)
		{
			m_Document = doc;
		}

        public void Reset()
        {
        }

        public void SetElementValue(string id, string value)
        {
            HtmlElement element = m_Document.GetElementById(id);
            // An id with no matching element is ignored without error.
            if (element == null)
                return;

            element.SetAttribute("value", value);
        }

        private HtmlDocument m_Document;

        public void SetStatusText(string value)
        {
            m_Document.Window.StatusBarText = value;
        }

        public void RunScript(string functionName)
        {
            m_Document.InvokeScript(functionName);
        }

        public void Navigate(string value, string target)
        {
            if (target == null || target.Length == 0)
                target = "_self";

            if (target == "_self")
            {
                // The prefix check is case-sensitive. On a match, the text after the prefix goes
                // to the page's eval; otherwise the window navigates to the URL.
                if (value.StartsWith("javascript:"))
                {
                    m_Document.InvokeScript("eval", new object[] { value.Substring("javascript:".Length) });
                }
                else
                {
                    m_Document.Window.Navigate(value);
                }
            }
            else
            {
                // Any other target name opens the URL in that named window, with no feature
                // string.
                m_Document.Window.Open(value, target, null, false);
            }
        }
    }

	internal class GeometryMath
	{
		/// <summary>
		/// Tolerance for the rounding helpers: RoundDown(2.9999999999999996) gives 3 instead of 2,
		/// and RoundUp(3.0000000000000004) gives 3 instead of 4.
		/// </summary>
		internal const double Epsilon = 1e-13;

		private GeometryMath() {}
		internal static double RoundDown(double value) {return Math.Floor(value + Epsilon);}
		internal static double RoundUp(double value) {return Math.Ceiling(value - Epsilon);}
		internal static double ToRadians(double degree) { return degree * Math.PI / (180.0); } 
		internal static double ToDegrees(double rad) { return rad * 180.0 / Math.PI; }

		//	Required to compute the intersection of a 
		//	ray and a ellipse
		internal static double EllipseRadiusAt(int rX, int rY, int cX, int cY, int w, int h)
		{
			double angle;
			double result;

			//	Focal ray :
			//	Translated to the beginning of the reference system
			rX -= cX; 
			rY -= cY;
            // On either axis the angle formula is skipped and the matching semi-axis minus the
            // distance is returned.
            if (rX == 0)
                return h - System.Math.Abs((double)rY);
            if (rY == 0)
                return w - System.Math.Abs((double)rX);

			//	After point translation its slope happens to be the same
			angle = 0;
			// Atan only covers -90 to 90 degrees, which is enough because the squared sin and cos
			// below are the same for opposite directions. Example: w=10, h=5, offset (3,4):
			// sin=0.8, cos=0.6, p1=2500/73≈34.25, ellipse radius≈5.85, distance 5, result≈0.85. A
			// negative result means the point is outside the ellipse.
			angle = Math.Atan((double)rY/rX);
			//	Compute slope parameters
			var sin = Math.Sin(angle);
			var cos = Math.Cos(angle);

			var wp = (double)w * (double)w;
			var hp = (double)h * (double)h;

			var p1 = wp*hp/(wp * sin * sin + hp * cos * cos);
			var s1 = Math.Sqrt((double)rX * (double)rX + (double)rY * (double)rY);

			result = Math.Sqrt(p1) - s1;
			return result;
		}


		internal static bool AdjustRectangleOverlap(ref Rectangle rectangle, ref Rectangle ellipse, double rotationAngle)
		{
            int w = ellipse.Width / 2;
            int h = ellipse.Height / 2;

            int cX = (ellipse.X + ellipse.Right)/ 2;
            int cY = (ellipse.Y + ellipse.Bottom) / 2;

            // Each corner is tested in turn, and the first one outside the ellipse returns false
            // with the rectangle unchanged.
            double margin = EllipseRadiusAt(rectangle.Right, rectangle.Y, cX, cY, w, h);
            if (margin < 0)
                return false;
            double minMargin = margin;

            margin = EllipseRadiusAt(rectangle.Right, rectangle.Bottom, cX, cY, w, h);
            if (margin < 0)
                return false;
            if (margin < minMargin)
                minMargin = margin;

            margin = EllipseRadiusAt(rectangle.X, rectangle.Bottom, cX, cY, w, h);
            if (margin < 0)
                return false;
            if (margin < minMargin)
                minMargin = margin;

            margin = EllipseRadiusAt(rectangle.X, rectangle.Y, cX, cY, w, h);
            if (margin < 0)
                return false;
            if (margin < minMargin)
                minMargin = margin;

            // The rectangle moves by half the smallest corner margin along rotationAngle. That
            // angle goes straight to Math.Cos and so is in radians, and the int casts truncate
            // toward zero.
            rectangle.X += (int)(minMargin * Math.Cos(rotationAngle) / 2);
            rectangle.Y += (int)(minMargin * Math.Sin(rotationAngle) / 2);
            return true;
		}


		/// <summary>
		/// Normalizes an angle between 0 and 360 degrees
		/// </summary>
		/// <param name="angle">The angle to normalize</param>
		internal static void NormalizeAngle(ref double angle)
		{
            // Uses loops rather than a remainder: -30 becomes 330 and 720 becomes 0.
            while (angle >= 360.0)
            {
                angle -= 360.0;
            }

            while (angle < 0.0)
            {
                angle += 360.0;
            }
        }

        internal static void NormalizeAngle(ref short angle)
        {
            while (angle < 0)
            {
                angle += 360;
            }

            while (angle >= 360)
            {
                angle -= 360;
            }
        }

		internal static void NormalizeAngle(ref int angle)
		{
            while (angle < 0)
            {
                angle += 360;
            }

            while (angle >= 360)
            {
                angle -= 360;
            }
        }

        internal static double ComputeEllipseAngle(double perpendicularRayAngle, int w, int h)
        {
            double result;

            // A width within 2 of the height is treated as a circle, where the polar angle equals
            // the parametric one.
            if (Math.Abs(w - h) <= 2)
            {
                return perpendicularRayAngle;
            }

            RotatePoint(perpendicularRayAngle, w, h, 0, 0, out double rX, out double rY);

            // Example: 45 degrees with w=20 and h=10 gives the point (14.14, 7.07), whose polar
            // angle is about 26.57. Atan2 yields -180 to 180, so a negative result for a positive
            // input is raised by 360.
            result = Atan2Degrees(rX, rY);

            if (result < 0 && perpendicularRayAngle > 0)
                result += 360;

            return result;
        }

        /// <summary>
        /// Takes x first, the reverse of Math.Atan2's argument order.
        /// </summary>
        internal static double Atan2Degrees(double x, double y)
        {
            return ToDegrees(Math.Atan2(y, x));
        }

        internal static void RotatePointRounded(double angle, int w, int h, int cX, int cY, out int rX, out int rY)
		{
			RotatePoint(angle, w, h, cX, cY, out var fX, out var fY);

			// Floor of the value plus 0.5 rounds halves upward, so 2.5 gives 3 and -2.5 gives -2.
			rY = (int)(Math.Floor(fY + 0.5));
			rX = (int)(Math.Floor(fX + 0.5));
		}

		internal static void RotatePoint(double angle, int w, int h, int cX, int cY, out double rx, out double ry)
		{
			angle = ToRadians(angle);

			double sin = Math.Sin(angle);
			double cos = Math.Cos(angle);

            if (sin == 0 && cos == 0)
            {
                sin = 0;
                cos = 1;
            }
			// Gives the point at a parametric angle in degrees on an ellipse with semi-axes w and
			// h centred at (cX, cY).
			ry = cY + h*sin;
			rx = cX + w*cos;
		}

		internal static void IntegerSqrtBounds(int n, out int outotx, out int outoty)
		{
            double sq;

			sq = Math.Sqrt((double)n);
			outotx = (int)Math.Floor(sq);
			outoty = (int)Math.Ceiling(sq);
			
			// The first value is floor(sqrt n), and the second grows from the ceiling until the
			// product reaches n: n=7 gives 2 and 4, n=9 gives 3 and 3.
			while (outotx*outoty < n)
			{
				outoty++;
			}
		}

		internal static double Distance(Point a, Point b)
		{
			return (Math.Sqrt((double)((a.X - b.X)*(a.X - b.X) + (a.Y - b.Y)*(a.Y - b.Y))));
		}

		internal static double ProjectEllipseAngle(double rayAngle, double w, double h, bool loops)
		{
			double tg, sc;

            if (Math.Abs(w - h) <= 2)
            {
                return rayAngle;
            }

            tg = ToRadians(rayAngle);
            sc = Math.Atan2(-(h*h*Math.Tan(tg)), w*w);

            var cse = Math.Sin(sc);
            var ccs = Math.Cos(sc);
            var tX = w*h*Math.Cos(sc + tg)/Math.Sqrt(w*w*cse*cse + h*h*ccs*ccs);
            var tY = w*h*Math.Sin(sc + tg)/Math.Sqrt(w*w*cse*cse + h*h*ccs*ccs);

			// Math.Tan repeats every 180 degrees, so sc is the same for ray angles 180 apart. The
			// 180 shift is applied when loops is set or the ray angle is at least -270 and below
			// -90.
			if (loops || (rayAngle < -90 && rayAngle >= -270))
			{
				rayAngle -= 180;
			}

			//	Substract the slope of the ellipse at the desired point
			//	to the focal ray angle
			return rayAngle - Atan2Degrees(tX, tY);
		}
	}

}
