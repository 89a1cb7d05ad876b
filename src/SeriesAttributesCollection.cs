using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Security.Permissions;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;


namespace DravoTec.NetIEClient
{

	/// <summary>
	/// Defines a collection of instances of the SeriesAttributes class.
	/// </summary>
	[PermissionSet(SecurityAction.LinkDemand, Name="FullTrust")]
	public sealed class SeriesAttributesCollection : LabelAwareCollection,
		IListPersist, ICollectionEditable, ILegendItemCollection, ILabelCollection
	{
		#region initialization

		/// <summary>
		/// Creates a new instance of the <see cref="SeriesAttributesCollection"/>
		/// </summary>
		public SeriesAttributesCollection() : this( null )
		{
		}

		internal SeriesAttributesCollection( IAmbient ambient )
			: base(ambient, true,
			RepaintFlags.AxesLayout |
			RepaintFlags.ExCalculateLayout |
			RepaintFlags.RepaintImage)
		{}

		#endregion

		#region methods

		/// <summary>
		/// Returns new object.
		/// </summary>
		/// <returns> New object.</returns>
		protected override object NewItem()
		{
            return new SeriesAttributes();
		}

		#endregion
		internal bool ApplyAttributeAt( int index, AttributesBase attrs )
		{
			// Indices past the end are ignored and report false rather than throwing. Negative
			// indices are not checked here.
			if( index >= this.Count ) return false;
			return this[index].Apply( attrs );
		}

		internal SeriesAttributes GetItemAt(int index)
		{
			// Returns null instead of throwing when the index is past the end.
			return index < this.Count ? this[index] : null;
		}

		internal bool RemoveAttributeFromAll(AttributeCode code)
		{
			int count = 0;
			SeriesAttributes sa = null;
			foreach( object o in this ) 
			{
				sa = (SeriesAttributes)o;
				if (sa.RemoveAttribute(code)) count++;
			}

			// True only when every entry had the attribute to remove. An empty collection also
			// returns true, since both counts are zero.
			return (count == this.Count);
		}

		/// <summary>
		/// Prepares item before to be added.
		/// </summary>
		/// <param name="item">Item, which should be added.</param>
		/// <param name="index">Index, at which item will be added.</param>
		protected override void PrepareItemBeforeAdding( object item, int index )
		{
			SeriesAttributes series;
			// An index of -1 means append, so it is turned into the slot the item will take at the
			// end before the base class sees it.
			if( index == -1 ) index = this.Count;
			base.PrepareItemBeforeAdding( item, index );
			series = item as SeriesAttributes;
			if( series != null ) series.MergeMultiMasks();
		}

		internal void SyncWithData(IData data)
		{
			int s, ss;
			s = data.Series;

			int len = this.Count;

			// Grows the collection until there is one entry per data series; entries added here
			// get the data defaults set in PrepareItemBeforeAdding.
			for( ; len < s; len++ )
				base.Add( NewItem() );

			// Each pass removes the entry at index s, so the tail shrinks from the front. With 5
			// entries and 3 series, the entry at index 3 is removed twice, leaving 3.
			for( ss = s; ss < len; ss++ )
				RemoveAt( s);
		}

		internal void RemoveAndRenumber( int seriesCount )
		{
			// Removes the entry at seriesCount, then shifts every later entry's Series and
			// OriginalPosition down by one so they match their new slots. Example: removing index
			// 1 of 4 turns Series 2 and 3 into 1 and 2.
			this.RemoveAt( seriesCount );

			for( int i = seriesCount, len = this.Count; i < len; i++ ) 
			{
				this[i].OriginalPosition--;
				this[i].Series--;
			}
		}

		void ICollectionEditable.EndEdit()
		{
			if( this.Ambient.DesignMode ) 
			{
				((Chart)this.Ambient).RandomData.Series = this.Count;
			}
		}



		#region Item-based		methods

		/// <summary>
		/// Adds sub-array to collection.
		/// </summary>
		/// <param name="array">Array to add.</param>
		public void AddRange( SeriesAttributes[] array )
		{
			base.AddRange( array );
		}


		/// <summary>
		/// Adds object to collection.
		/// </summary>
		/// <param name="series">Object to add.</param>
		public void Add( SeriesAttributes series )
		{
			base.Add( series );
		}



		/// <summary>
		/// Inserts object to collection.
		/// </summary>
		/// <param name="index">Index, at which value should be inserted.</param>
		/// <param name="item">Object to insert.</param>
		new public void Insert( int index, SeriesAttributes item )
		{
			base.Insert( index, item );
			this.Repaint( RepaintFlags.RepaintImage );
		}

		/// <summary>
		/// Removes object with specified index from collection.
		/// </summary>
		/// <param name="index">Index.</param>
		public override void RemoveAt( int index )
		{
			base.RemoveAt( index );
			this.Repaint( RepaintFlags.RepaintImage );
		}

		/// <summary>
		/// Removes object from collection
		/// </summary>
		/// <param name="item"></param>
		new public void Remove( SeriesAttributes item )
		{
			base.Remove( item );
			this.Repaint( RepaintFlags.RepaintImage );
		}


		/// <summary>
		/// Copies array to collection.
		/// </summary>
		/// <param name="items">Array to be copied .</param>
		/// <param name="index">Index, at which items should be placed.</param>
		public void CopyTo( SeriesAttributes[] items, int index )
		{
			base.CopyTo( items, index );
		}



		#endregion

		/// <summary>
		/// Resets order of series in collection.
		/// </summary>
		public void ResetOrder()
		{
			this.Sort( new SeriesOrderComparer() );
			this.Repaint( RepaintFlags.RepaintImage );
		}





		#region IListPersist implementation

		int IListPersist.GetIndexes( out string[] ids )
		{
			ids = new string[]{ "index" };
			return 1;
		}

		void IListPersist.SetItem( int[] index, object item )
		{
			base.Add( item );
		}

		void IListPersist.EnumeratedItemToIndex( object item,
			out int[] index, out object newItem )
		{
			index = new int[1];

			if (item != null)
			{
				// A null item keeps index 0, because the array starts zeroed.
				index[0] = ((SeriesAttributes)item).Series;
			}

			newItem = item;
		}

		object IListPersist.ItemFromIndex( int[] index )
		{
			// While loading, an index one past the end adds a new entry on the fly. Only a single
			// entry is added, so the index must not skip ahead of Count.
			if( index[0] >= this.Count )
				this.Add( new SeriesAttributes() );
			return ( this[ index[0] ] );
		}

		#endregion

		#region ILegendItemCollection

		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				// Series legend entries appear only when the gallery is neither one-series nor
				// custom-legend, and when colors are not assigned per bar.
				return ( this.Ambient.GlobalAttributes.typeProp &
					( GalleryProp.OneSeries | GalleryProp.CustomLegend ) ) == 0 &&
					!this.Ambient.GlobalAttributes.IsFlag(	AttributesFlags.EachBar	);
			}
		}

		int ILegendItemCollection.CountVisible()
		{
			ScaleInfoBase scale = this.Ambient.ScaleInfo;

			if( HasLegends )
			{
				// When only some series have text, the visible count is reduced by the number of
				// blank captions.
				int valuesCount = ((ILabelCollection)this).CountNotEmpty;
				bool hasEmptyValues = valuesCount != Count;

				if( !hasEmptyValues )
					return ( scale.m_visibleSeriesCount );

				// If every series is visible and the collection matches the series count, the
				// non-empty text count is the answer, so no walk is needed.
				if( scale.m_visibleSeriesCount == scale.m_seriesCount &&
					Count == scale.m_seriesCount )
					return ( valuesCount );

				int count = scale.m_visibleSeriesCount;
				// With no visible series, first and last may hold -1, so there is nothing to walk.
				if( count <= 0 )
					return ( 0 );
				int i = scale.m_firstSeries;
				// The layout can ask before it has set the scan direction, so the walk takes its
				// direction from first and last.
				int sign = ( scale.m_firstSeries <= scale.m_lastSeries ) ? 1 : -1;

				// The walk includes m_lastSeries, so every series in scan order is checked for
				// empty text.
				for( ; i != scale.m_lastSeries + sign; i += sign )
				{
					if( String.IsNullOrEmpty( this[ i ].Text ) )
						count--;
				}

				return ( count );
			}

			return ( scale.m_visibleSeriesCount );
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return false;
			}
		}

		bool ILegendItemCollection.DrawLine( PaintMarkBase mark )
		{
			return( 0 != ( mark.m_dwTypeProp & GalleryProp.NeedPen ) ) &&
				!mark.IsFlag( AttributesFlags.Show3D );
		}

		void ILegendItemCollection.BeforeLoop( PaintMarkBase mark, bool leftToRight, bool topInterlaced, ref bool firstDate )
		{
			// Entries are synced with the data first, so the indices used by the legend loop stay
			// in range.
			this.SyncWithData( this.Ambient.ScaleInfo.m_data );

			// With interlaced top legends, stacked or horizontal charts flip the scan direction.
			if( topInterlaced && ( mark.m_attributesThis.stacked != Stacked.No ||
				mark.m_scaleInfo.m_bHorizontal ) )
				leftToRight = !leftToRight;

			if( leftToRight )
			{
				mark.m_firstSeries = mark.m_scaleInfo.m_seriesCount - 1;
				mark.m_lastSeries = 0;
				mark.m_seriesSign = -1;
			}
			else
			{
				mark.m_firstSeries = 0;
				mark.m_lastSeries = mark.m_scaleInfo.m_seriesCount - 1;
				mark.m_seriesSign = 1;
			}

			// Starts one step before the first series, because getText advances before it reads.
			mark.m_currentSeries = mark.m_firstSeries - mark.m_seriesSign;
			mark.m_currentPoint = -1;
		}

		void ILegendItemCollection.AfterLoop( PaintMarkBase par0 )
		{
		}

		bool ILegendItemCollection.NextItem( PaintMarkBase mark, bool leftToRight,
			out string stringLeft, out string stringRight, out ILegendBoxItem boxItem, out int itemIndex )
		{
			stringLeft = null;
			stringRight = null;
			boxItem = null;
			itemIndex = -1;

			// The loop is finished once the cursor has reached the last series.
			if( mark.m_currentSeries == mark.m_lastSeries )
				return ( false );

			bool breakLoop;
			stringRight = getText( ref mark.m_currentSeries,
				mark.m_seriesSign < 0, leftToRight, mark.m_lastSeries, out breakLoop );

			if( breakLoop )
				return ( false );

			itemIndex = mark.m_currentSeries;
			boxItem = this[ mark.m_currentSeries ];

			// During hit detection only the item and index are needed, so the marker set-up and
			// GDI object creation are skipped.
			if( mark.m_bDetecting )
				return ( true );

			mark.SelectSeries( mark.m_currentSeries );

			// Galleries without markers, and 3D non-scatter markers, are drawn in the legend as
			// rectangles.
			if( 0 != ( mark.m_dwTypeProp & GalleryProp.Marker ) )
			{
				if( mark.IsFlag( AttributesFlags.Show3D ) &&
					mark.m_attributesThis.gallery != Gallery.Scatter )
				{
					mark.m_attributesThis.markerShape = MarkerShape.Rect;
				}
			}
			else
			{
				mark.m_attributesThis.markerShape = MarkerShape.Rect;
			}

			mark.CreateGDIObjects( false );

            return ( true );
		}

		Size ILegendItemCollection.GetTextExtent( IGraphicsEx graphics, Font font, out bool multipleItems, out Size iconExtent )
		{
			iconExtent = Size.Empty;
			if( HasLegends )
				return ((ILabelCollection)this).GetTextExtent( graphics, font, true, out multipleItems );

			// Without any series text, the extent is measured on the default caption built from
			// the total count, standing in for the widest caption.
			multipleItems = true;
			string mask = this.Ambient.GetStringFromTable( "LegMask.Series" );
			CultureInfo culture = this.Ambient.Culture;
			string str = String.Format( culture, mask, this.Count );
			return graphics.MeasureString( str, font ).ToSize();
		}

		bool ILegendItemCollection.GetHighlightArgs( Chart chart, int itemIndex, Internal.Highlight.HighlightEventArgs args )
		{
			args.Resolver = new Internal.Highlight.SeriesPointResolver( chart, itemIndex, -1 );
			return true;
		}
		#endregion

		#region ILabelCollection

		ILabelCollection ILegendItemCollection.Labels
		{
			get { return this; }
		}

		bool HasLegends
		{
			get { return ((ILabelCollection)this).CountNotEmpty != 0; }
		}

		void ILabelCollection.Clear()
		{
			this.ClearText();
		}

		string getText( ref int current, bool decrease, bool leftToRight, int last, out bool break_ )
		{
			int delta;
			string res;

			if( decrease )
				delta = -1;
			else
				delta = 1;

			break_ = false;

			// Advances the cursor, skipping hidden series unless leftToRight is set. break_
			// reports that the end was reached with no item found.
			do
			{
				if( current == last )
				{
					break_ = true;
					return ( null );
				}

				current += delta;
				res = this[current].Text;
			}
			while( !leftToRight && !this[current].Visible );

			// When no series has text, the caption is built from the localized mask using the
			// 1-based original position, so reordering does not change the captions.
			if( !HasLegends )
			{
				string mask;
				CultureInfo culture;


				mask = this.Ambient.GetStringFromTable( "LegMask.Series" );
				culture = this.Ambient.Culture;
				res = String.Format( culture, mask, this[current].OriginalPosition + 1 );
			}

			return res;
		}

		#endregion

		#region IList overridable methods

		/// <summary>
		/// Returns <b>true</b> if specified object is equal to this object, <b>false</b> otherwise.
		/// </summary>
		/// <param name="obj">Object to compare with this object.</param>
		/// <returns><b>true</b> if specified object is equal to this object, <b>false</b> otherwise.</returns>
		public override bool Equals(object obj)
		{
			// Any two instances of this collection type compare equal, whatever they contain, and
			// the hash code matches that rule.
			return obj != null && this.GetType().Equals(obj.GetType());
		}

		/// <summary>
		/// Returns hash code of this object.
		/// </summary>
		/// <returns>Hash code of this object.</returns>
		public override int GetHashCode()
		{
			return this.GetType().GetHashCode();
		}
        /// <summary>
		/// Returns string value of this object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return "Series Attributes";
		}

		/// <summary>
		/// Represents  indexer.
		/// </summary>
		public SeriesAttributes this[ int index ]
		{
			get
			{
				return (SeriesAttributes)base[ index ];
			}
		}
		#endregion
		/// <summary>
		/// Clears labels for each series.
		/// </summary>
		public void ClearText()
		{
			RemoveAttributeFromAll(AttributeCode.Text);
			this.ClearCount();
		}

		private class SeriesOrderComparer : IComparer
		{
			public int Compare( object par1, object par2 )
			{
				SeriesAttributes atr1;
				SeriesAttributes atr2;

				atr1 = (SeriesAttributes)par1;
				atr2 = (SeriesAttributes)par2;
						
				// Orders entries by ascending Series number. The subtraction cannot overflow as
				// long as the values are series indices.
				return ( atr1.Series - atr2.Series );
			}
		}

	}
}
