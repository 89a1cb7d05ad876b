/*
 * Saves and loads object graphs as XML, with a reader over a loaded XmlDocument and a writer that
 * streams indented text. The writer buffers each opening tag in m_buffer and writes it only when a
 * value inside it is written, so elements with no content vanish or become self-closing. Child
 * value names are prefixed by the caption of enclosing caption-only objects, and the reader
 * matches that prefix case-insensitively. Elements read are recorded in a table, so a name that
 * occurs more than once is consumed in document order.
 */
using System;
using System.Xml;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Reflection;
using System.Globalization;
using System.ComponentModel;
using System.Security;
using System.IO;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Walks a node's children by index and returns itself as the enumerable, so each instance
	/// gives one pass; GetChildren builds a new one per call.
	/// </summary>
	internal sealed class XmlNodeEnumerator : IEnumerator, IEnumerable
	{
		private XmlNodeList m_list;
		private int m_index;

		public XmlNodeEnumerator( XmlNode node )
		{
			m_index = -1;
			m_list = node.ChildNodes;
		}

		object IEnumerator.Current
		{
			get
			{
				return m_list[ m_index ];
			}
		}

		bool IEnumerator.MoveNext()
		{
			m_index ++;
			return m_index < m_list.Count;
		}

		void IEnumerator.Reset()
		{
			m_index = -1;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this;
		}
	} // XmlNodeEnumerator

	internal sealed class XmlPersistReader : PersistenceBase, DravoTec.NetIEClient.Internal.IPersistBase
	{
		private XmlDocument m_doc = null;
		private XmlNode m_node;
		// Elements already read; a name saved more than once is read back in order, each once.
		private Hashtable m_read = new Hashtable();

		/// <summary>
		/// A stream that fails to parse leaves m_doc null instead of throwing, and the reader then
		/// behaves as an empty file; exceptions other than XmlException still propagate.
		/// </summary>
		public XmlPersistReader( Stream stream, object base_object, CultureInfo culture ) : 
			base( base_object, culture )
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			doc.XmlResolver = null;
			try 
			{
				doc.Load( stream );
				m_node = doc.DocumentElement;
			} 
			catch( System.Xml.XmlException )
			{
				doc = null;
			}
			m_doc = doc;        
		}

		/// <summary>A document that is not XML, or has another root, is no chart file.</summary>
		public override bool Start( object obj, string root_name, PersFlags flags )
		{
			// The root name is compared case-insensitively with the invariant culture, so "chart"
			// matches "<CHART>".
			return m_doc != null && String.Compare( m_node.Name, root_name, true, CultureInfo.InvariantCulture ) == 0 && base.Start( obj, root_name, flags );
		}

		protected override object FindElement( string name )
		{
			if( m_doc == null )
				return null;

			// The writer writes a caption-prefixed name such as AXISCOLOR for Color under caption
			// AXIS, so the lookup joins the current element name and the requested name before
			// comparing.
			string item_name = GetCurrentElementName();
			if( item_name == null )
				item_name = name;
			else
				item_name += name;

			foreach( XmlNode node in m_node )
			{
				if( !m_read.Contains( node ) && String.Compare( item_name, node.Name, true, ((IPersistBase)this).Culture ) == 0 )
					return node;
			}

			return null;
		}

		protected override string GetRawValue( string name )
		{
			XmlNode obj = m_node;
			// Marking the node as read makes a later lookup of the same name return the next
			// sibling with that name.
			if( name != null )
			{
				obj = (XmlNode) FindElement( name );
				if( obj == null )
					return null;
				m_read[ obj ] = obj;
			}
			// A bare value is the node's own text; a node holding elements has none.
			else if( obj.FirstChild is XmlElement )
				return null;
			return obj.InnerText.Trim();
		}

		protected override object ReadObject( object obj )
		{
			// The previous node is returned so that passing it to CloseObject later restores the
			// parent as the current node.
			XmlNode node = m_node;
			m_node = (XmlNode) obj;
			m_read[ obj ] = obj;
			return node;
		}

		protected override void CloseObject( object obj )
		{
			m_node = (XmlNode) obj;
		}

		protected override string GetElementName( object obj )
		{
			return ((XmlNode)obj).Name;
		}

		protected override string GetAttribute( string name )
		{
			XmlAttribute a = m_node.Attributes[ name ];
			if( a != null ) 
				return a.Value;
			else
				return null;
		}

		protected override IEnumerable GetChildren()
		{
			return new XmlNodeEnumerator( m_node );
		}

		protected override void FinishObject( object obj ) {}
	} // XmlPersistReader

	internal sealed class XmlPersistWriter : Internal.IPersistBase
	{
		private TextWriter m_writer;
		private PersFlags m_flags;
		private int m_contents;
		private string m_caption;
		private StringBuilder m_buffer;
		private int m_indent_count;
		private int m_fileversion;
		private CultureInfo i_Culture;
		private string m_root;
		private ElementStack m_elements;

		private class ElementRecord
		{
			public string ElementName;
			public string OpenTag;

			public ElementRecord( string key, string header ) 
			{
				this.ElementName = key;
				this.OpenTag = header;
			}
		} // ElementRecord

		private class ElementStack
		{
			private Stack m_stack;

			public ElementStack() 
			{
				m_stack = new Stack();
			}

			public void Push( ElementRecord element )
			{
				m_stack.Push( element );
			}

			public ElementRecord Pop() 
			{
				return (ElementRecord) m_stack.Pop();
			}

			public void Clear()
			{
				m_stack.Clear();
			}
		} // ElementStack

		/// <summary>
		/// EncodeTypes is always added to the caller's flags; a null culture falls back to the
		/// current culture.
		/// </summary>
		public XmlPersistWriter( Stream stream, CultureInfo culture, PersFlags flags )
		{
			m_writer = new StreamWriter( stream, System.Text.Encoding.UTF8 );
			m_flags = (PersFlags.EncodeTypes | flags );
			m_buffer = new StringBuilder( 256 );
			i_Culture = ( culture == null ? CultureInfo.CurrentCulture : culture );
			m_elements = new ElementStack();
		}

		/// <summary>
		/// Writes the XML declaration and root start tag straight away and sets the indent to one
		/// level for the children; Dispose writes the matching end tag.
		/// </summary>
		public bool Start( object obj, string root_name, PersFlags flags )
		{
			m_root = root_name;
			m_writer.WriteLine( "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" );
			m_writer.WriteLine( "<{0}>", m_root );
			m_indent_count ++;
			m_elements.Clear();
			return true;
		}

		private void WriteLine( string format, params object[] args )
		{
			StringBuilder str = new StringBuilder();
			str.Append( '\t', m_indent_count );
			m_writer.Write( str );
			m_writer.WriteLine( format, args );
		}

		private bool CommonSerialize( string name, object obj, object def  )
		{
			// An empty name cannot form an element; the reader finds no such element either.
			if( obj == null || name == string.Empty )
				return false;

			// Values equal to their default are skipped; boxed equality means an int 5 equals a
			// default of 5, and a null default never matches.
			if( obj.Equals( def ) )
				return false;

			// Flushing first writes any pending opening tags of enclosing elements, now that they
			// are known to have content.
			FlushBuffer();

			if( name == null )
				WriteLine( "{0}", SecurityElement.Escape( Convert.ToString( obj, i_Culture ) ) );
			else
				WriteLine( "<{2}{0}>{1}</{2}{0}>", name.ToUpper( i_Culture ), SecurityElement.Escape( Convert.ToString( obj, i_Culture ) ), this.m_caption );

			return true;
		}

		private void FlushBuffer()
		{
			while( m_buffer.Length > 0 )
			{
				m_writer.Write( m_buffer );
				m_buffer.Length = 0;
			}
		}

		public bool Serialize( string name, ref bool value_, bool def )
		{
			return CommonSerialize( name, value_, def );
		}

		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize( string name, ref int value_, int def )
		{
			return CommonSerialize( name, value_, def );
		}

		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize( string name, ref short value_, short def )
		{
			return CommonSerialize( name, value_, def );
		}

		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize( string name, ref double value_, double def )
		{
			return CommonSerialize( name, value_, def );
		}

		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize( string name, ref float value_, float def )
		{
			return CommonSerialize( name, value_, def );
		}

		public bool Serialize( string name, ref string value_ )
		{
			return CommonSerialize( name, value_, null );
		}

		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize( string name, ref Color value_ )
		{
			if( value_.IsEmpty )
				return false;
			// Unnamed colors have a hex ARGB Name, written with a leading '#'; named colors keep
			// their name.
			if( !value_.IsNamedColor )
				return CommonSerialize( name, "#" + value_.Name, null );
			else
				return CommonSerialize( name, value_.Name, null );
		}

		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize( string name, ref Point value_ )
		{
			if( value_.IsEmpty )
				return false;
			// Point.ToString gives the form {X=1,Y=2}.
			return CommonSerialize( name, value_.ToString(), null );
		}

		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize( string name, ref Image value_ )
		{
			return false;
		}

		bool DravoTec.NetIEClient.Internal.IPersistBase.Serialize( string name, ref Font value_ )
		{
			if( value_ == null )
				return false;

			int pos = m_buffer.Length;
			// The opening tag goes into the buffer, not the stream, so it reaches the output only
			// if a property below differs from its default.
			m_buffer.Append( (char) 9, m_indent_count ++ );
			string caption = name.ToUpper( i_Culture );
			m_buffer.Append( string.Format( i_Culture, "<{0}>\r\n", caption ) );
			string fnt_Name = value_.Name;
			float fnt_Size = value_.Size;
			bool fnt_Bold = value_.Bold;
			bool fnt_Italic = value_.Italic;
			bool fnt_Underline = value_.Underline;
			bool fnt_Strikeout = value_.Strikeout;
			CommonSerialize( "Name", fnt_Name, "Arial" );
			// Size is cast to double so the boxed value can equal the boxed 8.0d default.
			CommonSerialize( "Size", (double)fnt_Size, 8.0d );
			CommonSerialize( "Bold", fnt_Bold, false );
			CommonSerialize( "Italic", fnt_Italic, false );
			CommonSerialize( "Underline", fnt_Underline, false );
			CommonSerialize( "Strikeout", fnt_Strikeout, false );
			m_indent_count --;
			// An empty buffer means a property was written and flushed the opening tag, so the
			// element needs a closing tag.
			if( m_buffer.Length == 0 )
			{
				WriteLine( "</{0}>", caption );
				return true;
			}
			// no object written so empty node optimization is applied
			m_buffer.Length = pos;
			return true;
		}

		public Enum SerializeEnum( string name, Enum value_, Enum def )
		{
			CommonSerialize( name, value_, def );
			return value_;
		}

		Enum Internal.IPersistBase.Serialize( string name, Enum value_, Enum def )
		{
			return SerializeEnum( name, value_, def );
		}

		public object Serialize( string name, object obj, string type, ObjFlags flags )
		{
			return ObjectCore( name, obj, type, null, flags );
		}

		PersFlags Internal.IPersistBase.Flags
		{
			get
			{
				return m_flags;
			}
			set
			{
				m_flags = value;
			}
		}
		
		FileContents Internal.IPersistBase.FileContents
		{
			get
			{
				return (FileContents)m_contents;
			}
			set
			{
				m_contents = (int)value;
			}
		}

		int Internal.IPersistBase.FileVersion
		{
			get
			{
				return m_fileversion;
			}
			set
			{
				m_fileversion = value;
			}
		}

		CultureInfo Internal.IPersistBase.Culture
		{
			get
			{
				return i_Culture;
			}
			set
			{
				i_Culture = value;
			}
		}

		/// <summary>
		/// Drops the indent back to zero, writes the root end tag and flushes the writer; the
		/// stream itself is not closed here.
		/// </summary>
		public void Dispose()
		{
			m_indent_count --;
			m_writer.WriteLine( "</{0}>", m_root );
			m_writer.Flush();
		}

		public bool CanSerialize( string name )
		{
			return true;
		}

		EventHandler Internal.IPersistBase.CreateObjectDelegate
		{
			set {}
			get
			{
				return null;
			}
		}

		public bool OpenElement( string name )
		{
			return OpenElement( name, string.Empty );
		}

		private bool OpenElement( string name, string type )
		{
			if( type == null )
				type = string.Empty;

			name = name.ToUpper();

			// The tab count is the indent before it is raised, which CloseElement relies on when
			// it trims an unused tag.
			m_buffer.Append( (char) 9, m_indent_count ++ );
			string element = String.Format( i_Culture, "<{0}{1}>\r\n", name, type );
			m_buffer.Append( element );
			m_elements.Push( new ElementRecord( name, element ) );
			return true;
		}

		public void CloseElement()
		{
			CloseElement( true );
		}

		/// <summary>
		/// An empty buffer means the opening tag was flushed by content, so a closing tag is
		/// written; otherwise nothing was written inside this element.
		/// </summary>
		private bool CloseElement( bool remove_empty )
		{
			ElementRecord element = m_elements.Pop();
			m_indent_count --;

			if( m_buffer.Length == 0 )
			{
				WriteLine( "</{0}>", element.ElementName );
				return true;
			}
			else
			{
				if( remove_empty )
				{
					// After the pop the indent equals the tabs written before this tag; at indent
					// 1 with "<COLOR>\r\n" (9 chars), 10 characters are removed, and an empty
					// parent can then be trimmed the same way.
					m_buffer.Length -= ( element.OpenTag.Length + m_indent_count );
					return false;
				}
				else 
				{
					// Length-3 is the '>' before "\r\n", so "<ITEM index=\"0\">\r\n" becomes
					// "<ITEM index=\"0\"/>\r\n" and keeps its attributes.
					m_buffer.Insert( m_buffer.Length - 3, '/' );
					FlushBuffer();
				}
				return true;
			}
		}

		private object ObjectCore( string name, object obj, string type, string attributes, ObjFlags flags )
		{
			if( obj == null )
				return null;

			bool opened = false;

			if( name != null )
				name = name.ToUpper( i_Culture );

			// CaptionRequired and Inline objects get no element of their own; a caption-required
			// object instead prefixes its children's names.
			if( name != null && ( flags & ( ObjFlags.CaptionRequired | ObjFlags.Inline ) ) == 0 )
			{
				string type_header = ( attributes != null ? attributes : string.Empty );

				if( type == null && ( flags & ObjFlags.OmitType ) == 0 )
				{
					Type t = obj.GetType();
					type = t.ToString();
					Assembly assembly = t.Assembly;
					// The assembly attribute is added only for types from another assembly than
					// the writer's and only when the actual type is requested.
					if( ( flags & ObjFlags.SerializeActualType ) != 0 && assembly != GetType().Assembly )
						type_header += String.Format( i_Culture, " type=\"{0}\" assembly=\"{1}\"", type, Serialize( assembly ) );
					else
						type_header += String.Format( i_Culture, " type=\"{0}\"", type );
				}

				OpenElement( name, type_header );
				opened = true;
			}

			IPersistable per = obj as IPersistable;
			if( per != null )
			{
				string saved_caption = null;
				// The caption is extended for the object's own members and restored afterwards, so
				// nested captions stack, e.g. AXIS then AXISLABEL.
				if( ( flags & ObjFlags.CaptionRequired ) != 0 )
				{
					saved_caption = m_caption;
					if( m_caption == null )
						m_caption = name;
					else
						m_caption += name;
				}

				per.Serialize( true, this );

				if( ( flags & ObjFlags.CaptionRequired ) != 0 )
					m_caption = saved_caption;
			}

			if( ( flags & ( ObjFlags.Collection | ObjFlags.ListNeedsIndex ) ) != 0 )
				SerializeItems( obj, flags );

			if( opened )
				CloseElement( ( flags & ObjFlags.SerializeActualType ) == 0 && string.IsNullOrEmpty( attributes ) );

			return obj;
		}

		private string Serialize( Assembly obj )
		{
			return SerializationHelpers.GetAssemblyName( obj, ( ( m_flags & PersFlags.FullAssemblyName ) != 0 ) );
		}

		private void SerializeItems( object obj, ObjFlags flags )
		{
			IEnumerable list = obj as IEnumerable;
			IListPersist list_per = obj as IListPersist;
			// Item elements omit the type attribute unless the list is flagged as generic.
			ObjFlags item_flags = ( ( flags & ObjFlags.GenericType ) == 0 ? ObjFlags.OmitType : 0 );

			if( list == null )
				return;

			string[] index_names = null;
			int index_count = 0;
			if( list_per != null )
				index_count = list_per.GetIndexes( out index_names );

			int index = 0;
			foreach( object item in list )
			{
				// Null items write nothing but still advance the index, so later items keep their
				// positions.
				if( item == null )
				{
					index ++;
					continue;
				}

				object value_ = item;
				Type item_type = item.GetType();
				StringBuilder attributes = new StringBuilder();

				if( list_per != null )
				{
					int[] indexes;
					// For indexed lists each index name becomes an attribute; with names
					// {"row","col"} and indexes {2,3} the attributes are row="2" col="3", and with
					// no index array the running position is used for each.
					list_per.EnumeratedItemToIndex( item, out indexes, out value_ );
					for( int i = 0; i < index_count; i ++ )
					{
						int position = ( indexes != null ? indexes[ i ] : index );
						attributes.Append( String.Format( i_Culture, " {0}=\"{1}\"", index_names[ i ], position ) );
					}
					ObjectCore( "ITEM", value_, null, attributes.ToString(), item_flags );
				}
				else
				{
					if( ( flags & ObjFlags.ListNeedsIndex ) != 0 ) 
						attributes.Append( String.Format( i_Culture, " index=\"{0}\"", index ) );

					if( SerializationHelpers.IsSimpleType( item_type ) )
					{
						TypeConverter converter = TypeDescriptor.GetConverter( item_type );
						OpenElement( "ITEM", attributes.ToString() );
						// The converted text is written bare inside ITEM, and CloseElement(false)
						// leaves a self-closing ITEM if nothing was written.
						CommonSerialize( null, converter.ConvertTo( null, i_Culture, value_, typeof( string ) ), null );
						CloseElement( false );
					}
					else
					{
						// A nested array (e.g. a row of double[][]) writes its own items.
						ObjectCore( "ITEM", value_, null, attributes.ToString(), item_flags | ( value_ is Array ? ObjFlags.Array : 0 ) );
					}
				}
				index ++;
			}
		}
	} // XmlPersistWriter
}
