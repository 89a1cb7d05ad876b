/*
 * Holds titles as TitleDockable items and drives their layout, painting and hit testing. A frame
 * ambient, from IRequiresFrameAmbient or SetAmbient, is kept and pushed to current items and to
 * each item added later. Painting and hit testing both draw every title in collection order
 * through the same paint mark.
 */
namespace DravoTec.NetIEClient
{
	using System;
	using DravoTec.NetIEClient.Internal;
    using System.Drawing;

	public sealed class TitleCollection:RequiresAmbientCollection,IRequiresFrameAmbient
	{
		private IFrameAmbient m_FrameAmbient;

		public TitleCollection():this((IAmbient)null)
		{
		}

		public TitleCollection(IAmbient ambient):
			base(ambient,true,RepaintFlags.RegenerateAppearanceAll|RepaintFlags.RegenerateLayoutScene|RepaintFlags.RegenerateLayoutTitles)
		{
		}

		void IRequiresFrameAmbient.SetAmbient(IFrameAmbient fambient)
		{
			m_FrameAmbient = fambient;
			foreach (object obj in this)
				AmbientUtils.SetFrameAmbient(obj,fambient);
		}

		protected override void SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
			// The general ambient also serves as the frame ambient here, so a null ambient clears
			// the stored one too.
			m_FrameAmbient = ambient;
		}

		protected override void PrepareItemBeforeAdding(object item,int index)
		{
			// Applied before the base step so the item already has the frame ambient when the base
			// preparation runs.
			if (m_FrameAmbient != null)
				AmbientUtils.SetFrameAmbient(item,m_FrameAmbient);
			base.PrepareItemBeforeAdding(item,index);
		}

		protected override object NewItem()
		{
			return new TitleDockable();
		}

		internal void PaintItems(SeriesPaintMark paintMark, Rectangle[] availableRect)
		{
            if (this.Count == 0)
				return;

            foreach (TitleDockable title in this)
            {
                Rectangle rect = Rectangle.Empty;
                // The rectangle is a fresh empty one per title, and whatever DrawTitle writes to
                // it is discarded.
                title.DrawTitle
                    (
                        paintMark,
                        availableRect,
                        ref rect,
                        false,
                        HighlightState.Normal
                    );
            }
		}

		internal int MeasureItems(IGraphicsEx windowContext, RepaintFlags repaintFlags, ref Rectangle availableRect)
		{
            int spaceCatcherSize = 0;
			foreach (TitleDockable title in this)
			{
				// Null entries are skipped; because both values go by ref, each title sees
				// availableRect and spaceCatcherSize as the previous title left them.
				if (title != null)
					title.UpdateLayout(windowContext,repaintFlags,ref availableRect,ref spaceCatcherSize);
			}
            return spaceCatcherSize;
		}

		internal TitleDockable FindTitleByDock(DockArea dock, RenderFlags flagsNeeded)
		{
			TitleDockable resultTitle = null;
			foreach (TitleDockable title in this)
			{
				if (title.Dock != dock)
					continue;
				// Picks the first title at this dock whose Flags share no bit with flagsNeeded;
				// null if there is none.
				if((title.Flags & flagsNeeded)==0)
				{
					resultTitle = title;
					break;
				}
			}
			return resultTitle;
		}

        internal IUIObject FindHitItem(SeriesPaintMark paintMark, Rectangle[] availableRect)
        {
            if (this.Count == 0)
                return null;

            foreach (TitleDockable title in this)
            {
                Rectangle rect = Rectangle.Empty;
                title.DrawTitle
                    (
                        paintMark,
                        availableRect,
                        ref rect,
                        false,
                        HighlightState.Normal
                    );

                // The hit check follows each draw, so the first title in collection order for
                // which it succeeds is returned.
                if (!paintMark.DetectCheck())
                    continue;

                return title;
            }
            return null;
        }      

        public TitleDockable this[int index] 
		{
			get 
			{
                return (TitleDockable)base[index];
			}
		}

		public void AddRange(TitleDockable[] items)
		{
            base.AddRange((Array)items);
		}

		public void Add(TitleDockable title)
		{
		    base.Add(title);
		}

		public void Insert(int index,TitleDockable title)
		{
            base.Insert(index, title);
		}

		public void CopyTo(TitleDockable[] items, int index)
		{
			base.CopyTo(items, index);
		}
	}
}
