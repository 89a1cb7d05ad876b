/*
 * Keeps display settings for legend entries and defines user-made legend entries.
 * LegendItemAttributesCollection maps a pair of legend list and item index to a
 * LegendItemAttributes, where index -1 stands for the whole list. Its comparer orders lists by the
 * OrderIndex stored for them. Entries loaded while no ambient is set keep raw int pair keys;
 * SetAmbient resolves these into list references and then passes the ambient to every stored
 * value. LegendItemAttributes and CustomLegendItem turn property changes into repaint requests,
 * and CustomLegendItemCollection creates and returns typed CustomLegendItem entries.
 */
namespace DravoTec.NetIEClient
{
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Collections;
	using DravoTec.NetIEClient;
	using DravoTec.NetIEClient.Internal;

	// a list of attributes for some legend item instances

	public class LegendItemAttributesCollection: IRequiresAmbient, ICollection, IListPersist
	{
		/// <summary>
		/// Orders legend lists by the OrderIndex of their whole-list attributes, read through
		/// GetItem(list), which uses index -1; a list with no stored attributes counts as -1, so it
		/// sorts before any list with an order of 0 or more.
		/// </summary>
		class OrderIndexComparer: IComparer
		{
			LegendItemAttributesCollection m_owner;
			internal OrderIndexComparer(LegendItemAttributesCollection owner)
			{
				m_owner = owner;
			}

			public int Compare(object x, object y)
			{
				LegendItemAttributes la0 = m_owner.GetItem(x as ILegendBoxItemCollection);
				LegendItemAttributes la1 = m_owner.GetItem(y as ILegendBoxItemCollection);

				int order0 = -1;
				int order1 = la1 == null? -1: la1.OrderIndex;

				if (la0 != null) order0 = la0.OrderIndex;

				// Example: order0 = 2 and order1 = -1 give 3, so x sorts after y.
				return order0 - order1;
			}
		}

		/// <summary>
		/// Hashtable key for one legend entry; Equals compares the list with Equals and the index
		/// by value, so two separately built keys for the same pair find the same entry.
		/// </summary>
		class ListItemKey
		{
//	constructors
			public ListItemKey(ILegendBoxItemCollection list, int index)
			{
				m_legendListItemCollection = list;
				m_index = index;
			}
//	methods: fields
			public override bool Equals(Object obj)
			{
				ListItemKey that = obj as ListItemKey;
				return that == null? false: 
					(that.m_legendListItemCollection.Equals(m_legendListItemCollection) == true &&
					that.m_index == m_index);
			}
			public override int GetHashCode()
			{
				// Keys that are equal under Equals give the same sum, as Hashtable needs; the list
				// must not be null or this throws.
				return m_legendListItemCollection.GetHashCode() + m_index.GetHashCode();
			}
//	methods: accessors
			public ILegendBoxItemCollection GetList()
			{
				return m_legendListItemCollection;
			}
			public int GetIndex() {return m_index;}
//	fields: private
			ILegendBoxItemCollection	m_legendListItemCollection;
			int						m_index;
		}


////////////////////////////////////////////////////////////////////////////////
// Constructor
////////////////////////////////////////////////////////////////////////////////

		public LegendItemAttributesCollection(): this(null)
		{}
		/// <summary>
		/// With a null ambient, keys set through IListPersist stay as int arrays until SetAmbient
		/// resolves them.
		/// </summary>
		internal LegendItemAttributesCollection(IAmbient ambient)
		{
			m_ambient	= ambient;
			m_items		= new Hashtable();
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;

			// Pending keys are int[] pairs {list position, item index}; the table is rebuilt so
			// each becomes a ListItemKey resolved against the ambient, and a new table is filled
			// because a Hashtable cannot change while it is enumerated.
			if (m_pending == true)
			{
				Hashtable oldItems = m_items;
				m_items = new Hashtable();

				foreach (System.Collections.DictionaryEntry de in oldItems)
				{
					int[] index = (int[])de.Key;
					m_items[MakeKey(index)] = de.Value;
				}

				m_pending = false;
			}

			// Every stored value must implement IRequiresAmbient, or the cast throws.
			foreach (System.Collections.DictionaryEntry de in m_items)
			{
				DravoTec.NetIEClient.Internal.IRequiresAmbient ira = (DravoTec.NetIEClient.Internal.IRequiresAmbient)de.Value;
				ira.SetAmbient(ambient);
			}
		}

		internal IComparer CreateComparer()
		{
			return new OrderIndexComparer(this);
		}
#region IEnumerable implementation

////////////////////////////////////////////////////////////////////////////////
// IEnumerable implementation
////////////////////////////////////////////////////////////////////////////////

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Yields DictionaryEntry pairs of key and attributes, the shape EnumeratedItemToIndex
			// expects.
			return m_items.GetEnumerator();
		}
#endregion

#region ICollection implementation

////////////////////////////////////////////////////////////////////////////////
// ICollection implementation
////////////////////////////////////////////////////////////////////////////////

		int System.Collections.ICollection.Count {get{return m_items.Count;}}
		void System.Collections.ICollection.CopyTo(System.Array array, int index)
		{
			m_items.CopyTo(array, index);	
		}

		object System.Collections.ICollection.SyncRoot {get{return m_items.SyncRoot;}}
		bool System.Collections.ICollection.IsSynchronized {get{return m_items.IsSynchronized;}}
#endregion

		public void CopyTo(LegendItemAttributes[] items, int index)
		{
			// Copies only the values, in hashtable order rather than by OrderIndex.
			m_items.Values.CopyTo(items, index);
		}
#region IListPersist implementation

////////////////////////////////////////////////////////////////////////////////
// IListPersist implementation
////////////////////////////////////////////////////////////////////////////////

		int IListPersist.GetIndexes(out string[] a_attrItems)
		{
			// A persisted key has two integers: the list's position in the ambient's
			// LegendBoxItems and the item index within that list.
			a_attrItems = new string[] { "list", "index" };
			return 2;
		}

		void IListPersist.SetItem(int[] indexes, object item)
		{
			object key = MakeKey(indexes); // throws an exception if indexes is invalid !
			m_items[key] = item;
		}

		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object subItem)
		{
			// A null item yields indexes {0, 0} and no sub-item.
			if (item == null)
			{
				subItem = null;
				indexes = new int[2];

				return;
			}

			DictionaryEntry de = (DictionaryEntry)item;

			subItem = de.Value;
			// The indexes are null when the key's list is no longer in the ambient's
			// LegendBoxItems.
			indexes = MakeKey((ListItemKey)de.Key);
		}

		object IListPersist.ItemFromIndex(int[] indexes)
		{
			// Goes through the private indexer, which creates and stores default attributes for a
			// missing key, so this never returns null.
			return this[MakeKey(indexes)];
		}
#endregion

// helpers offering persistence
		object MakeKey(int [] indexes)
		{
			// indexes[0] selects the list in the ambient; indexes[1] is kept as the item index.
			if (m_ambient != null)
			{
				ILegendItemCollection lic = m_ambient.LegendBoxItems[indexes[0]];	// throws an exception if the index is invalid !

				return new ListItemKey(lic, indexes[1]);
			}

			// no ambient, this item cannot be resolved:
			// store it to be resolved later (when the ambient is set)

			m_pending = true;
			// Int arrays compare by reference, so this key can only be found by position after
			// SetAmbient rewrites it.
			return indexes;
		}

		int[] MakeKey(ListItemKey key)
		{
			// Reverse of the other MakeKey, by reference search; needs a non-null ambient.
			// Example: the key's list at position 2 with index 5 gives {2, 5}; a list that is not
			// found gives null.
			ILegendItemCollection[] legendListItemCollectionList = m_ambient.LegendBoxItems;
			ILegendBoxItemCollection legendListItemCollection = key.GetList();

			int ofs0 = -1;

			for (int i = 0; i < legendListItemCollectionList.Length; i++)
			{
				if (legendListItemCollectionList[i] == legendListItemCollection) 
				{
					ofs0 = i; break;
				}
			}

			return ofs0 < 0? null:
				new int[]{ofs0, key.GetIndex()};
		}
// setters
		void AddItem(object key, LegendItemAttributes attributes)
		{
			// The ambient is attached before storing, so later property changes on the attributes
			// reach the ambient as repaints.
			DravoTec.NetIEClient.Internal.AmbientUtils.SetAmbient(attributes, m_ambient);
			m_items[key] = attributes;
		}

		public LegendItemAttributes this[ILegendBoxItemCollection list, int index]
		{
			set
			{
				ListItemKey listItemKey = new ListItemKey(list, index);
				// A null value removes the entry instead of storing null.
				if (value == null)
					m_items.Remove(listItemKey);
				else
					AddItem(listItemKey, value);
			}
		}

		public LegendItemAttributes this[ILegendBoxItemCollection list]
		{
			set
			{
				// Whole-list attributes live under index -1.
				this[list, -1] = value;
			}
		}

// getters
		internal LegendItemAttributes GetItem(ILegendBoxItemCollection list, int index)
		{
			ListItemKey listItemKey = new ListItemKey(list, index);
			return (LegendItemAttributes)m_items[listItemKey];
		}

		internal LegendItemAttributes GetItem(ILegendBoxItemCollection list)
		{
			return GetItem(list, -1);
		}

		LegendItemAttributes this[object key]
		{
			get
			{
				// Reading a missing key creates default attributes (visible, OrderIndex -1, no
				// font style) and stores them.
				LegendItemAttributes result = (LegendItemAttributes)m_items[key];
				if (result == null)
				{
					result = new LegendItemAttributes();
					AddItem(key, result);
				}
				return result;
			}
		}
// remove all attributes
		public void Clear() {m_items.Clear();}
// re-does the keys
		public void RemoveItemFromList(ILegendBoxItemCollection list, int index)
		{
			// Removes the entry at index, then moves every entry of the same list with a greater
			// index down by one, so keys keep matching positions. Example: entries 1, 3, 4 with
			// index 3 removed leave 1 and 3, the latter holding the old 4.
			ListItemKey lik = new ListItemKey(list, index);
			m_items.Remove(lik);

			ArrayList al = new ArrayList();

			foreach (DictionaryEntry item in m_items)
			{
				// Requires every key to be a ListItemKey; an unresolved int[] key would make this
				// cast throw.
				lik = (ListItemKey)item.Key;
				if (lik.GetList() != list) continue;

				if (lik.GetIndex() <= index) continue;

				al.Add(item);
			}

			// All moved entries are removed before any is re-added, because Hashtable.Add throws
			// on a key that still exists, as 5 moving to 4 would meet the old 4.
			foreach(DictionaryEntry item in al)
			{
				m_items.Remove(item.Key);
			}

			foreach(DictionaryEntry item in al)
			{
				lik = (ListItemKey)item.Key;

				m_items.Add(
					new ListItemKey(lik.GetList(), lik.GetIndex()-1),
					item.Value
					);
			}

		}

		IAmbient		m_ambient;
		Hashtable		m_items;
		/// <summary>
		/// True while some keys are unresolved int[] pairs.
		/// </summary>
		bool			m_pending;
	}

	public class LegendItemAttributes: IRequiresAmbient, IPersistable
	{
		IAmbient			m_ambient	= null;
		bool				m_show;
		Color				m_textColor;
		int					m_orderIndex= -1;
		bool				m_inverted	= false;
		FontStyle			m_fontStyle;
		/// <summary>
		/// One below Regular, a value that marks no font style set; used as the default and as the
		/// serialization default.
		/// </summary>
		const FontStyle		c_no_style = FontStyle.Regular - 1;

		public LegendItemAttributes()
		{
			m_fontStyle = c_no_style;
			m_show		= true;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Visible"		, ref m_show			, true);
			persist.Serialize("Inverted"	, ref m_inverted		, false);
			persist.Serialize("OrderIndex"	, ref m_orderIndex		, -1);
			persist.Serialize("TextColor"	, ref m_textColor);

			m_fontStyle = (FontStyle)persist.Serialize("FontStyle", m_fontStyle, c_no_style);
		}

		/// <summary>
		/// Without an ambient, changes are stored but cause no repaint.
		/// </summary>
		void Repaint(DravoTec.NetIEClient.Internal.RepaintFlags flags)
		{
			if (m_ambient != null)
				m_ambient.Repaint(flags);
		}

		public bool Visible
		{
			set
			{
				m_show = value;
				// Visible and OrderIndex also request Update and Layout, while TextColor,
				// FontStyle and Inverted request only LegendItems.
				Repaint(DravoTec.NetIEClient.Internal.RepaintFlags.LegendItems | DravoTec.NetIEClient.Internal.RepaintFlags.Update | DravoTec.NetIEClient.Internal.RepaintFlags.Layout);
			}
			get
			{
				return m_show;
			}
		}

		public Color TextColor
		{
			set
			{
				m_textColor = value;
				Repaint(DravoTec.NetIEClient.Internal.RepaintFlags.LegendItems);
			}
			get
			{
				return m_textColor;
			}
		}

		public FontStyle FontStyle
		{
			set
			{
				m_fontStyle = value;
				Repaint(DravoTec.NetIEClient.Internal.RepaintFlags.LegendItems);
			}
			get
			{
				return m_fontStyle;
			}
		}

		public int OrderIndex
		{
			set
			{
				m_orderIndex = value;
				Repaint(DravoTec.NetIEClient.Internal.RepaintFlags.LegendItems | DravoTec.NetIEClient.Internal.RepaintFlags.Update | DravoTec.NetIEClient.Internal.RepaintFlags.Layout);
			}
			get
			{
				return m_orderIndex;
			}
		}

		public bool Inverted
		{
			set
			{
				m_inverted = value;
				Repaint(DravoTec.NetIEClient.Internal.RepaintFlags.LegendItems);
			}
			get
			{
				return m_inverted;
			}
		}
	}

	/// <summary>
	/// Legend entry defined by the user; most properties forward to a wrapped PointAttributes,
	/// which also carries its repaints.
	/// </summary>
	public sealed class CustomLegendItem: MarshalByRefObject, IRequiresAmbient, IRequiresIndex, IPersistable, IDisposable, ILegendItem, ITextSource
	{
		PointAttributes	m_attributes;
		int				m_index;
		ICaptionSetter	m_captionSetter;
		bool			m_showLine	= false;
		/// <summary>
		/// One below HatchStyle.Min, a value that marks no pattern.
		/// </summary>
		const HatchStyle	c_no_pattern = HatchStyle.Min - 1;

		void Repaint()
		{
			m_attributes.Repaint(DravoTec.NetIEClient.Internal.RepaintFlags.LegendItems | DravoTec.NetIEClient.Internal.RepaintFlags.Update);
		}

		public CustomLegendItem(): this(null)
		{}
		internal CustomLegendItem(IAmbient ambient)
		{
			m_attributes	= new PointAttributes(ambient);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			AmbientUtils.SetAmbient(m_attributes, ambient);
		}
		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			((IPersistable)m_attributes).Serialize(saving, persist);
			// ShowLine is read or written only for file version 7 or later; older files leave it
			// false.
			if (persist.FileVersion >= 7)
			{
				persist.Serialize("ShowLine", ref m_showLine, false);
			}
		}
		void IDisposable.Dispose()
		{
			((IDisposable)m_attributes).Dispose();
		}
		/// <summary>
		/// Position in the owning collection, passed to the caption setter when Text changes.
		/// </summary>
		void IRequiresIndex.SetIndex(int index)
		{
			m_index = index;
		}

		void ITextSource.SetSource(ICaptionSetter source)
		{
			m_captionSetter = source;
		}

		PointAttributes ILegendItem.Attributes {get{return m_attributes;}}

		public Color		Color			{get {return m_attributes.Color;}			set {m_attributes.Color = value;}}
		public MarkerShape	MarkerShape		{get {return m_attributes.MarkerShape;}		set {m_attributes.MarkerShape = value;}}
		public BorderAttributes Border		{get {return m_attributes.Border;}}

		public string		Text			{
			get {return m_attributes.Text;}
			set
			{
				// The caption setter is told of the new text with this item's index before the
				// text is stored.
				if (m_captionSetter != null)
					m_captionSetter.SetCaption(m_index, value);
				m_attributes.Text = value;
			}}

		/// <summary>
		/// Setting a picture also switches the marker shape to Picture.
		/// </summary>
		public Image		Picture			{get {return m_attributes.Picture;}			set {m_attributes.Picture = value; m_attributes.MarkerShape = MarkerShape.Picture;}}
		public Color		AlternateColor	{get {return m_attributes.AlternateColor;}	set {m_attributes.AlternateColor = value;}}
		public HatchStyle	Pattern			{get {return m_attributes.Pattern;}	set {m_attributes.Pattern = value; 
			// The pattern chooses the fill mode: c_no_pattern gives solid fill, any other value
			// gives pattern fill.
			if (value == c_no_pattern)
				m_attributes.FillMode = FillMode.Solid;
			else
				m_attributes.FillMode = FillMode.Pattern;
		}}
		public Link			Link	{get {return m_attributes.Link;}}
		public bool ShowLine{get {return m_showLine;}	set {m_showLine = value; Repaint();}}
		/// <summary>
		/// Replaces the wrapped attributes; all forwarding properties then use the new object.
		/// </summary>
		public PointAttributes Attributes{get{return m_attributes;} set{m_attributes = value; Repaint();}}
	}

	public sealed class CustomLegendItemCollection: PointAttributesAwareCollection, ILegendItemCollection
	{
		public CustomLegendItemCollection(): this(null)
		{}
		/// <summary>
		/// The base collection receives CustomLegendItems and Update as its repaint flags.
		/// </summary>
		internal CustomLegendItemCollection(IAmbient ambient): base(ambient, DravoTec.NetIEClient.Internal.RepaintFlags.CustomLegendItems | DravoTec.NetIEClient.Internal.RepaintFlags.Update)
		{
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase aSource){
			// Looks up the item at the paint source's current series index; when the indexer
			// yields null, no line is drawn, else ShowLine decides.
			CustomLegendItem r=this[aSource.m_currentSeries];
			if(r==null)return false;
			return r.ShowLine;
		}

		new public CustomLegendItem this[int index]
		{
			get
			{
				return (CustomLegendItem)base[index];
			}
		}

		protected override object NewItem()
		{
			// New items share the collection's ambient.
			return new CustomLegendItem(Ambient);
		}

		public void CopyTo(CustomLegendItem[] items, int index)
		{
			base.CopyTo(items, index);
		}
		public void Add(CustomLegendItem item){base.Add(item);}
		public void Insert(int index, CustomLegendItem item){base.Insert(index, item);}
		public int IndexOf(CustomLegendItem item){return base.IndexOf(item);}
		public bool Contains(CustomLegendItem item){return base.Contains(item);}
		public void Remove(CustomLegendItem item){base.Remove(item);}
	}
}
