using System;
using System.Collections;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Places point labels so that they do not overlap. While the series paint, Paint only
	/// collects each label; ArrangeAndPaint then moves every label that would cover one already
	/// placed away from its point, in steps of the label height, and draws it. While a point is
	/// dragged the layout is frozen: labels keep the offsets of the last arrangement, so they do
	/// not jump around under the mouse.
	/// </summary>
	public class PointLabelOrganizer : IPersistable, IRequiresAmbient
	{
		// How many label heights a label may be moved before it is left where it was.
		private const int MaxSteps = 10;

		private sealed class PendingLabel
		{
			public DrawText text;
			public string s;
			public Point pt;
			public int zOffset;
			public Font font;
			public Brush back;
			public Pen border;
		}

		private IAmbient ambient;
		private bool enabled;
		private bool frozen;
		private int labelIndex;
		private readonly ArrayList pending = new ArrayList();
		private readonly ArrayList placed = new ArrayList();
		private readonly ArrayList offsets = new ArrayList();
		// The painter may dispose its label objects before the labels are drawn, so each label
		// keeps a copy; the key is the painter's object.
		private readonly Hashtable copies = new Hashtable();

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Enabled", ref enabled, false);
		}

		/// <summary>
		/// Whether point labels are arranged so that they do not overlap.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				if (ambient != null)
					ambient.Repaint(RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Starts a paint pass: no label is placed yet.
		/// </summary>
		internal void Begin()
		{
			labelIndex = 0;
			placed.Clear();
			pending.Clear();
			if (!frozen)
				offsets.Clear();
		}

		/// <summary>
		/// Ends a paint pass and frees the copies of the label objects.
		/// </summary>
		internal void End()
		{
			pending.Clear();
			placed.Clear();
			foreach (object copy in copies.Values)
				((IDisposable)copy).Dispose();
			copies.Clear();
		}

		/// <summary>
		/// Keeps the label offsets of the last arrangement until Unfreeze.
		/// </summary>
		internal void Freeze()
		{
			frozen = true;
		}

		internal void Unfreeze()
		{
			frozen = false;
		}

		/// <summary>
		/// Collects one label. zOffset is the distance the label keeps from its point so that it
		/// does not cover the marker.
		/// </summary>
		internal void Paint(DrawText text, string s, Point pt, int zOffset, Font font, Brush back, Pen border)
		{
			PendingLabel label = new PendingLabel();
			label.text = (DrawText)Copy(text);
			label.s = s;
			label.pt = pt;
			label.zOffset = zOffset;
			label.font = font;
			label.back = (Brush)Copy(back);
			label.border = (Pen)Copy(border);
			pending.Add(label);
		}

		private object Copy(object original)
		{
			if (original == null)
				return null;
			object copy = copies[original];
			if (copy == null)
			{
				DrawText text = original as DrawText;
				copy = text != null ? new DrawText(text, text.Color) : ((ICloneable)original).Clone();
				copies[original] = copy;
			}
			return copy;
		}

		/// <summary>
		/// Places and draws the labels collected since the last call. Labels of connected series
		/// (lines) may move to either side of their point; other labels only move further out on
		/// their own side.
		/// </summary>
		internal void ArrangeAndPaint(IGraphicsEx gx, bool connected)
		{
			foreach (PendingLabel label in pending)
			{
				Rectangle bounds = GetBounds(gx, label);
				int offset;
				if (frozen && labelIndex < offsets.Count)
					offset = (int)offsets[labelIndex];
				else
				{
					offset = FindFreeOffset(label, bounds, connected);
					if (labelIndex < offsets.Count)
						offsets[labelIndex] = offset;
					else
						offsets.Add(offset);
				}
				labelIndex++;
				bounds.Offset(0, offset);
				placed.Add(bounds);
				Draw(gx, label, new Point(label.pt.X, label.pt.Y + offset));
			}
			pending.Clear();
		}

		/// <summary>
		/// The vertical offset of the first position, tried in order, where the label covers no
		/// label placed before it. The first position keeps zOffset pixels off the point on the
		/// label's own side; if every position is taken, that one is used.
		/// </summary>
		private int FindFreeOffset(PendingLabel label, Rectangle bounds, bool connected)
		{
			StringAlignment side = label.text.LineAlignment;
			// Near text hangs below its point and Far text stands above it.
			int dir = side == StringAlignment.Near ? 1 : -1;
			int first = side == StringAlignment.Center ? 0 : dir * label.zOffset;
			int step = bounds.Height + 1;
			// Distance from the first position to the mirror position on the other side.
			int flip = side == StringAlignment.Center ? step : 2 * label.zOffset + bounds.Height;
			for (int n = 0; n <= MaxSteps; n++)
			{
				int offset = first + dir * n * step;
				if (IsFree(bounds, offset))
					return offset;
				offset = first - dir * (flip + n * step);
				if (connected && IsFree(bounds, offset))
					return offset;
			}
			return first;
		}

		private bool IsFree(Rectangle bounds, int offset)
		{
			bounds.Offset(0, offset);
			foreach (Rectangle other in placed)
			{
				if (bounds.IntersectsWith(other))
					return false;
			}
			return true;
		}

		private static Rectangle GetBounds(IGraphicsEx gx, PendingLabel label)
		{
			Rectangle bounds;
			Point[] corners = label.text.GetTextBounds(gx, label.font, label.s, label.pt, out bounds);
			// A rotated label takes the box around its corners.
			if (corners != null)
			{
				int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
				foreach (Point corner in corners)
				{
					left = Math.Min(left, corner.X);
					top = Math.Min(top, corner.Y);
					right = Math.Max(right, corner.X);
					bottom = Math.Max(bottom, corner.Y);
				}
				bounds = Rectangle.FromLTRB(left, top, right, bottom);
			}
			return bounds;
		}

		/// <summary>
		/// Draws the label's background and border, when it has them, and then its text.
		/// </summary>
		private static void Draw(IGraphicsEx gx, PendingLabel label, Point pt)
		{
			object oldObject = gx.CurrentObject;
			gx.CurrentObject = null;
			if (label.back != null || label.border != null)
			{
				Rectangle rect;
				Point[] corners = label.text.GetTextBounds(gx, label.font, label.s, pt, out rect);
				if (corners != null)
				{
					if (label.back != null) gx.FillPolygon(label.back, corners);
					if (label.border != null) gx.DrawPolygon(label.border, corners);
				}
				else
				{
					if (label.back != null) gx.FillRectangle(label.back, rect);
					if (label.border != null) gx.DrawRectangle(label.border, rect);
				}
			}
			label.text.DrawString(gx, label.font, label.s, pt);
			gx.CurrentObject = oldObject;
		}
	}
}
