/*
 * Holds the shared state of an axis section: an ambient reference, an ambient-backed text color,
 * grid settings and a lazily created link. Repaint requests and UI commands go through that
 * ambient. The ambient may be null at construction and supplied later through SetAmbient, which
 * passes it on to the grids and to any existing link. Property setters call Repaint, which does
 * nothing while RepaintDisable is nonzero or no ambient is set.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	public abstract class AxisSectionBase : MarshalByRefObject, IRequiresAmbient, IUIObject
	{		
		private IAmbient			m_Ambient;
		private AmbientColor		textColor;
		private Grids				grids;
		private Link				link;
		/// <summary>
		/// Repaint is suppressed while this is nonzero; the class only stores it, so callers decide
		/// how it is raised and lowered.
		/// </summary>
		private int					repaintDisable;

		internal AxisSectionBase() : this(null)
		{}

		internal AxisSectionBase(IAmbient ambient)
		{
			m_Ambient					= ambient;
			grids				= new Grids( ambient );
			textColor		= new AmbientColor( ElementColor.Text );
		}
		
		protected void SetAmbient(IAmbient ambient)
		{
			m_Ambient					= ambient;
			AmbientUtils.SetAmbient( grids, Ambient );
			// The ambient is cast to ILinkHost here, so once a link exists any ambient passed in
			// must implement that interface.
			if ( link != null )
				link.Init( this, (ILinkHost) m_Ambient );
		}		

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{ SetAmbient( ambient ); }
		
		protected int RepaintDisable
		{
			get{ return repaintDisable; }
			set{ repaintDisable = value; }
		}
		
		protected void Repaint()
		{
			if ( m_Ambient != null && repaintDisable == 0 )
				((IAmbientDisplay) m_Ambient).Repaint();
		}
		
		protected void Repaint(RepaintFlags flags)
		{
			if ( m_Ambient != null && repaintDisable == 0 )
				m_Ambient.Repaint( flags );
		}
		
		internal IAmbient Ambient
		{ get{ return m_Ambient; } }
		
		protected void SerializeSectionBase(IPersistBase persistence)
		{
			FileContents fcFileContents;
			fcFileContents		= (FileContents) persistence.FileContents;

			// Both results are assigned back, so whatever object Serialize returns replaces the
			// current grids and link.
			grids			= (Grids) persistence.Serialize( "Grids", grids, "Grids" );
			link			= (Link) persistence.Serialize( "Link", link );

			// Text color is written or read only when the file contents include colors and styles.
			if ( (fcFileContents & FileContents.ColorsAndStyles ) != 0 )
			{
				textColor.Serialize( "TextColor", persistence );
			}
		}

		#region Properties


		[SfxDescription("AxisSectionBase.TextColor")]
		[NotifyParentProperty(true)]
		public Color TextColor
		{ 
			get{ return textColor.Get( m_Ambient ); }
			set
			{
				textColor.Set( value );
				Repaint();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{ return !textColor.IsFromAmbient; }


		
		[SfxDescription("AxisSectionBase.Grid")]		
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[NotifyParentProperty(true)]
		public Grids Grids
		{ get{ return grids; } }
		
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		]
		public Link Link
		{
			get
			{
				// Built on first access with the current ambient as host, which is null if no
				// ambient has been set yet.
				if ( link == null )
					link = new Link( this, (ILinkHost) Ambient, false );
				return link;
			}
		}
		
		#endregion

		#region IHitTestElement

		HitType IHitTestElement.HitType
		{ get{ return HitType.None; } }

		object IHitTestElement.ContextData
		{ get{ return null; } }
		
		#endregion

		#region IUIObject

		int IUIObject.GetCommandMenu()
		{ return -1; }

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool cancel)
		{
		}

		internal void HandleCommand(object sender, CommandsEventArgs e)
		{
			switch ( (CommandId)e.nID )
			{
				case CommandId.TextColor:
				{
					Color color;
					color			= TextColor;
					// Keeps the current alpha and takes the remaining channels from the palette
					// entry selected by e.nID2.
					TextColor		= Color.FromArgb( color.A, Ambient.GetPaletteColor( e.nID2 ) );
					
					break;
				}
				case CommandId.AxisGrid:
				{
					Grids.Major.Visible = !Grids.Major.Visible;
					break;
				}
				
				default:
					// Any other command id changes nothing and only sets bContinue.
					e.bContinue = true;
					break;
			}
		}

		string IUIObject.GetString(UIString what_to_get)
		{ return null; }

		object IUIObject.GetValue(UIValue what_to_get)
		{
			switch(what_to_get)
			{
				case UIValue.TextColor:
				{
					return TextColor;
				}
				
				case UIValue.Link:
				{
					// Reads the field rather than the Link property, so this returns null until a
					// link has been created or loaded.
					return link;
				}
			}
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{ return false; }
		
		#endregion

	}
}
