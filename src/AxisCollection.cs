/*
 * Keeps a chart's axes in index order, and the axis at index 0 is always present. The constructor
 * creates the main axis, RemoveAt refuses index 0 and Clear stops at one item. Painting, layout
 * and hit testing each loop over the axes in collection order. IListPersist maps each axis to one
 * "index" value, and on load the collection grows until that index exists.
 */
namespace DravoTec.NetIEClient
{
	using System;
	using System.Globalization;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.NetIEClient.Internal;

	/// <summary>
	/// Summary description for AxisCollection.	
	/// </summary>
	public abstract class AxisCollection : RequiresAmbientCollection, IListPersist
	{
		protected abstract Axis NewMainAxis();

		/// <summary>
		/// NewMainAxis is called here from the base constructor, before any constructor body of the
		/// derived class has run.
		/// </summary>
		internal AxisCollection(IAmbient ambient) : base(ambient,true,RepaintFlags.RepaintAll)
		{
			Axis main = NewMainAxis();
			this.Add(main);
		}

		#region IListPersist
		int IListPersist.GetIndexes(out string[] indexNames)
		{
			indexNames = new string[] {"index"};
			return 1;
		}
		void IListPersist.SetItem(int[] indexes,object item)
		{
			// Goes through Add, so a loaded axis whose Index is 0 replaces the main axis instead
			// of being appended.
			this.Add((Axis)item);
		}

		void IListPersist.EnumeratedItemToIndex(object item,out int[] indexes,out object subItem)
		{
			indexes = new int[1];
			subItem = item;
			if(item!=null)
			{
				indexes[0] = ((Axis)item).Index;
			}
		}
		
		object IListPersist.ItemFromIndex(int[] indexes)
		{
			int index = indexes[0];
			while(index>=Count) base.Add(NewItem());
			return this[index];
		}
		#endregion

		internal void PaintAxes(ScaleInfoBase scaleInfo, IGraphicsEx gr, RepaintFlags repaint, ref Rectangle rect)
		{
			Rectangle rectTemp = rect;
			// Each axis gets the rectangle as the previous axis left it, and the final rectangle
			// is copied back to the caller.
			foreach(Axis axis in this)
			{
				axis.PaintAxis(scaleInfo,gr,ref rectTemp,repaint);
			}
			AdornmentPainter.CopyRectangle(out rect,ref rectTemp);
		}

		internal Internal.AxisPaint ComputeAxisPaint(SeriesPaintMark paintMark, Rectangle[] clientRects, Internal.AxisPaint paint)
		{
			Internal.AxisPaint ret = Internal.AxisPaint.None;
			// One flags value is shared across all axes, and each axis's section output is
			// discarded.
			RepaintFlags flags = 0;
			foreach(Axis axis in this)
			{
				AxisSection section;
				ret |= axis.PaintAxis(paintMark,clientRects,ref flags,paint, out section);
			}
			return ret;
		}

		internal void LayoutAxes(SeriesPaintMark paintMark)
		{
			foreach(Axis axis in this)
			{
				axis.PaintSections(paintMark);
			}
		}

		internal IUIObject HitTestAxes(SeriesPaintMark paintMark, Rectangle[] clientRects, int xx, int yy, bool testOnlyScrollBars)
		{
			IUIObject uiObject = null;
			RepaintFlags flags = 0;
			foreach(Axis axis in this)
			{
				uiObject = axis.HitTest(paintMark,xx,yy,clientRects,ref flags,testOnlyScrollBars);
				// The first axis in index order that reports a hit wins.
				if(uiObject!=null) break;
			}
			return uiObject;
		}

		public override void RemoveAt(int index)
		{
			// Index 0 is ignored, which keeps the main axis.
			if(index!=0) base.RemoveAt(index);
		}

		protected void Add(Axis axis)
		{
			// Axis 0 o guardan en el indexador, no estas...
			if(axis.Index != 0) 
				base.Add(axis);
			else
				this[0] =  axis;
		}

		public override void Clear()
		{
			// The main axis is kept across Clear so the collection is never empty, not even
			// during the repaint that each removal requests.
			while(Count > 1)
				base.RemoveAt(Count - 1);
		}

		internal void SetAxis(int index,Axis value)
		{
			if(index>=this.Count) 
				throw new ArgumentOutOfRangeException("index");
			if(value==null)
				throw new ArgumentNullException();
			Axis axisOld = (Axis)base[index];
			base[index] = value;
			// The new axis takes over the old axis's Position before the ambient is told to swap
			// the two.
			value.Position = axisOld.Position;
			this.Ambient.ReplaceAxis(axisOld,value);
		}
	}
}
