/*
 * Holds the chart's panes, persists them as a list addressed by one integer index, and runs the
 * layout, painting and hit-testing passes over every pane in collection order. LayoutPanes and
 * ArrangePanes size and draw the panes' axes, CollectAxisPaint and ApplyAdornment drive painting,
 * and FindUIObject, HitTest and CreatePaneTrack resolve mouse positions. A PaneSplitTrack returned
 * by CreatePaneTrack handles dragging between two neighbouring panes by moving proportion from one
 * to the other while keeping their sum fixed.
 */
using System;
using System.Drawing;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// The first pane is pinned: Clear keeps it, RemoveAt(0) and Remove of a pane whose Index is 0
	/// do nothing, Add of such a pane replaces slot 0, and Insert at 0 lands at 1.
	/// </summary>
	public sealed class PaneCollection : RequiresAmbientCollection, IListPersist, ICollectionEditable
	{
		public Pane this [int index]
		{
			get { return (Pane)base[index]; }
		}
		/// <summary>
		/// With create true the collection starts with one pane built by NewItem, so slot 0 exists;
		/// with false it starts empty.
		/// </summary>
		internal PaneCollection(IAmbient ambient, bool create)
			: base(ambient, true, (RepaintFlags)4143)
		{
			if (create)
				base.Add(NewItem());
		}
		internal PaneCollection(IAmbient ambient)
			: this(ambient, true)
		{
		}

		/// <summary>
		/// Returns the serialized names and how many of them are needed
		/// to serialize the collection.
		/// </summary>
		/// <param name="indexNames">
		/// The names used for serialization
		/// </param>
		/// <returns>
		/// The number of names returned
		/// </returns>
		int IListPersist.GetIndexes(out string[] indexNames)
		{
			// A single index dimension, so EnumeratedItemToIndex and ItemFromIndex each use only
			// indexes[0].
			indexNames = new string[]{"index"};
			return 1;
		}

		/// <summary>
		/// Called when an element must be serialized or deserialized at indexes.
		/// </summary>
		/// <param name="indexes">Serialized indexes plan.</param>
		/// <param name="item">Item that need to be serialized.</param>
		void IListPersist.SetItem(int[] indexes, object item)
		{
			// Goes through Add(Pane), so a loaded pane whose Index is 0 overwrites slot 0 instead
			// of being appended.
			this.Add((Pane)item);
		}

		/// <summary>
		/// Converts an enumerated item to is serialized representation.
		/// </summary>
		/// <param name="enumerated">Item to convert</param>
		/// <param name="newIndexes">New serialization plan for this item.</param>
		/// <param name="newEnumerated">New object to store.</param>
		void IListPersist.EnumeratedItemToIndex(object enumerated, out int[] newIndexes, out object newEnumerated)
		{
			// One slot to match the single index name; a null item keeps index 0.
			newIndexes = new int[1];
			newEnumerated = enumerated;
			if (enumerated != null)
				newIndexes[0] = ((Pane)enumerated).Index;
		}

		/// <summary>
		/// Resolves a collection item at indexes.
		/// </summary>
		object IListPersist.ItemFromIndex(int[] indexes)
		{
			int i = indexes[0];
			// Grows the list with plain Pane instances until the index exists; with Count 1 and
			// index 3, three panes are added and this[3] is returned.
			while (i >= this.Count)
				this.Add(new Pane());
			return this[i];
		}

		/// <summary>
		/// Called after ending edit
		/// </summary>
		void ICollectionEditable.EndEdit()
		{
			// After editing, any series still pointing at a pane no longer in this collection has
			// its Pane set to null.
			Chart chart = (Chart)Ambient;
			foreach (SeriesAttributes sAt in chart.Series)
			{
				if (IndexOf(sAt.Pane) == -1)
					sAt.Pane = null;
			}
		}

		/// <summary>
		/// Creates a new Pane.
		/// </summary>
		/// <returns>newly created Pane</returns>
		protected override object NewItem()
		{
			return new Pane(Ambient);
		}

		/// <summary>
		/// Scales all the panes
		/// </summary>
		/// <param name="gr">An IGraphics.</param>
		/// <param name="flags">Repaint flags.</param>
		/// <param name="rect">System.Drawing.Rectangle</param>
		internal void LayoutPanes(ScaleInfoBase scaleInfo, IGraphicsEx gr, DravoTec.NetIEClient.Internal.RepaintFlags flags, ref Rectangle rect)
		{
			Rectangle rc = rect;
			foreach (Pane pane in this)
			{
				// Each pane gets a fresh copy of the incoming rect, and rc keeps the largest value
				// per field; results (10,0,100,50) and (20,5,90,60) give (20,5,100,60), which is
				// written back to rect.
				Rectangle rcTmp = rect;
				pane.PaintAxes(scaleInfo, gr, flags, ref rcTmp);
				rc.X = Math.Max(rc.X, rcTmp.X);
				rc.Y = Math.Max(rc.Y, rcTmp.Y);
				rc.Width = Math.Max (rc.Width, rcTmp.Width);
				rc.Height = Math.Max(rc.Height, rcTmp.Height);
			}
			AdornmentPainter.CopyRectangle(out rect, ref rc);
		}

		/// <summary>
		/// Sizes the visible panes and repaints them
		/// </summary>
		/// <param name="gr">An IGraphics.</param>
		internal void ArrangePanes(ScaleInfoBase scaleInfo, IGraphicsEx gr, int nLastPane, int nTotalPanes)
		{
			int PixelPanes = 0, PixelFirstPane = 0;
			double ProportionTotal = 0;
			bool noFixedPanes = true;

			foreach (Pane pane in this)
			{
				if (pane.Visible)
				{
					pane.DockTitle (scaleInfo);
					// noFixedPanes is true only for the first visible pane; heights of visible
					// panes add up in PixelPanes and their proportions in ProportionTotal.
					PixelPanes += pane.ComputeHeight (gr, noFixedPanes);
					ProportionTotal += pane.Proportion;
					noFixedPanes = false;
				}
			}

			if (nTotalPanes > 0)
			{
				// pixelsLeft is the space not taken by computed heights; fProportion drops after
				// each visible pane, so with proportions 1, 2, 1 the panes see 4, 3 and 1, while
				// PixelFirstPane and PixelPanes carry over by ref.
				int pixelsLeft = nTotalPanes - PixelPanes;
				double fProportion = ProportionTotal;
				foreach (Pane pane in this)
				{
					if (pane.Visible)
					{
						pane.UpdateOffsets (pixelsLeft, fProportion, ProportionTotal, ref PixelFirstPane, ref PixelPanes);
						fProportion -= pane.Proportion;
					}
				}
			}
			else
			{
				// With no space to share, every pane, visible or not, has its offsets reset.
				foreach (Pane pane in this)
				{
					pane.ResetOffsets();
				}
			}

			// Draws every pane...
			foreach (Pane pane in this)
			{
				pane.PaintAxesWithOffsets(scaleInfo, gr, nLastPane, nTotalPanes);
			}
		}

		internal AxisPaint CollectAxisPaint(SeriesPaintMark paintMark, System.Drawing.Rectangle [] deviceRectangle, AxisPaint axisPaint)
		{
			// deviceRectangle1 is a snapshot of the input, so every pane starts from the same
			// rectangles; each pane's result is merged back into the caller's array and the flags
			// are OR-ed.
			System.Drawing.Rectangle[] deviceRectangle1 = new Rectangle [deviceRectangle.Length];
			deviceRectangle.CopyTo(deviceRectangle1, 0);
			System.Drawing.Rectangle[] deviceRectangle2 = new Rectangle [deviceRectangle.Length];
			AxisPaint axisPaintResult = AxisPaint.None;
			foreach (Pane pane in this)
			{
				deviceRectangle1.CopyTo(deviceRectangle2, 0);
				axisPaintResult |= pane.GetAxisPaint(paintMark, deviceRectangle2, axisPaint);
				AdornmentPainter.RectangleUnion(deviceRectangle, deviceRectangle2);
			}
			return axisPaintResult;
		}

		internal void ApplyAdornment (SeriesPaintMark paintMark, Internal.IAdornment adornment, bool paintToolTips)
		{
			foreach (Pane pane in this)
				pane.PaintPane(paintMark, adornment, paintToolTips);
		}

		internal IUIObject FindUIObject(SeriesPaintMark paintMark, System.Drawing.Rectangle [] deviceRectangle, int x, int y, bool ctrlKey)
		{
			IUIObject obj = null;
			System.Drawing.Rectangle[] deviceRectangle2 = new Rectangle [deviceRectangle.Length];
			// Same snapshot pattern as CollectAxisPaint; the first pane that returns a hit ends
			// the search before its rectangles are merged.
			deviceRectangle.CopyTo(deviceRectangle2, 0);
			System.Drawing.Rectangle[] deviceRectangle1 = new Rectangle [deviceRectangle.Length];
			foreach (Pane pane in this)
			{
				deviceRectangle2.CopyTo(deviceRectangle1, 0);
				obj = pane.HitTest (paintMark, deviceRectangle1, x, y, ctrlKey);
				if (obj != null)
					return obj;
				AdornmentPainter.RectangleUnion(deviceRectangle, deviceRectangle1);
			}
			return null;
		}

		internal PaneSplitTrack CreatePaneTrack(int x, int y)
		{
			// Points outside the chart rectangle, or inside any pane's bounding box, give no split
			// track.
			if (this.Ambient.ScaleInfo.m_rcChart.Contains(x, y))
			{
				bool isHorz = this.Ambient.ScaleInfo.m_bHorizontal;
				Pane previousPane = null;
				foreach (Pane pane in this)
				{
					Rectangle rect = pane.BoundingRectangle;
					if (rect.Contains(x, y))
						return null;
					if (previousPane != null)
					{
						// Vertical layout: the point lies above the current pane and within its
						// horizontal span, so it sits in the gap after the previous pane; the
						// horizontal case tests x against the left edge and y against the vertical
						// span.
						if (!isHorz && (rect.Y > y) && (x > rect.X) && (x < rect.Right))
							return new PaneSplitTrack(previousPane, pane, isHorz);
						if (isHorz && (rect.X < x) && (y > rect.Y) && (y < rect.Bottom))
							return new PaneSplitTrack(previousPane, pane, isHorz);
					}
					previousPane = pane;
				}
				return null;
			}
			return null;
		}
		public override string ToString()
		{
			return "Panes";
		}
		public Pane HitTest(int x, int y)
		{
			Pane bestPane = null;
			// Returns the first pane in collection order whose bounding rectangle contains the
			// point, or null.
			foreach (Pane pane in this)
			{
				Rectangle rect = pane.BoundingRectangle;
				if (rect.Contains(x, y))
				{
					bestPane = pane;
				}
				else
				{
					continue;
				}
				return bestPane;
			}
			return null;
		}

		public override void Clear()
		{
			// The first pane is read before clearing and added back afterwards, so the collection
			// ends with exactly that pane.
			Pane Pane0 = this[0];
			base.Clear();
			base.Add(Pane0);
		}
		public override void RemoveAt(int index)
		{
			if (index != 0)
				base.RemoveAt (index);
		}

		public void AddRange(Pane [] items)
		{
			foreach (Pane item in items)
				this.Add(item);
		}
		public void Add(Pane pane)
		{
			if (pane.Index != 0)
				base.Add(pane);
			else 
				base[0] = pane;
		}
		public void Insert(int index, Pane pane)
		{
			// Index 0 is moved to 1 so the pinned first pane stays first.
			if (index == 0)
				index = 1;
			base.Insert(index, pane);
		}
		public void CopyTo(Pane [] items, int index)
		{
			base.CopyTo (items, index);
		}
		public void Remove(Pane pane)
		{
			if (pane.Index != 0)
				base.Remove(pane);
		}
	}

	#region Helper UI Object classes
	internal class PaneSplitTrack : IUIObjectTrack
	{
		private Pane _smallPane;
		private Pane _bigPane;
		private double _totalSize;
		private Rectangle _bounding;
		private bool _horz;
		internal PaneSplitTrack (Pane smallPane, Pane bigPane, bool horz)
		{
			_smallPane = smallPane;
			_bigPane = bigPane;
			// The two proportions' sum stays fixed during the drag, and the union of both boxes
			// maps pointer positions to a split.
			_totalSize = _smallPane.Proportion + _bigPane.Proportion;
			_bounding = Rectangle.Union(smallPane.BoundingRectangle, bigPane.BoundingRectangle);
			_horz = horz;
		}
		#region IUIObjectTrack Members

		public HitType HitType
		{
			get 
			{
				return (HitType)0;
			}
		}
		public object ContextData
		{
			get
			{
				return null;
			}
		}

		public string GetString(DravoTec.NetIEClient.Internal.UIString nString)
		{
			return null;
		}

		public object GetValue(DravoTec.NetIEClient.Internal.UIValue nValue)
		{
			return null;
		}

		public int GetCommandMenu()
		{
			return -1;
		}

		public void OnCommandEvent(object objSender, DravoTec.NetIEClient.Internal.CommandsEventArgs command, ref bool changed)
		{
		}
		#endregion

		#region IUIObject Members

		public bool MouseTrack(int x, int y)
		{
			return true;
		}

		#endregion

		#region IUIObjectTrack Members

		public UITrackDirection BeginMouseTrack(int x, int y)
		{
			return (UITrackDirection)4;
		}

		public void MouseTracking(int x, int y)
		{
			double pos;
			if (_horz)
			{
				if (x < _bounding.Left)
					x = _bounding.Left;
				else if (x > _bounding.Right)
					x = _bounding.Right;
				// Positions are clamped to the box first; horizontally, with total 2, width 200
				// and x 50 past the left edge, pos is 2 - 0.5 = 1.5.
				pos = _totalSize - ((x - _bounding.Left) * _totalSize / _bounding.Width);
			}
			else
			{
				if (y < _bounding.Top)
					y = _bounding.Top;
				else if (y > _bounding.Bottom)
					y = _bounding.Bottom;
				// Vertically the share grows downward: y 50 below the top with height 200 and
				// total 2 gives 0.5.
				pos = (y - _bounding.Top) * _totalSize / _bounding.Height;
			}
			// Keeps each pane between 1% and 99% of the total, and the other pane takes the rest,
			// so the sum is unchanged.
			pos = Math.Min(Math.Max(pos, _totalSize * 0.01), _totalSize * 0.99);
			_smallPane.Proportion = pos;
			_bigPane.Proportion = _totalSize - _smallPane.Proportion;
		}

		public void EndMouseTrack(int x, int y)
		{
		}

		#endregion
	}
	#endregion
}
