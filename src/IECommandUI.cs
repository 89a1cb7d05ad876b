/*
 * Builds and shows a Windows Forms context menu for a command, and reports system menu metrics to
 * callers of ICommandUI. ShowMenu first builds the menu, then shows it at the given position over
 * the parent control. Building syncs the painter with the command's style before CommandMenuItem2
 * fills the menu. CommandMenuItem captures per-item state from a command: its handlers, ID,
 * owner-draw setting and the paint flags derived from its style.
 */
using DravoTec.NetIEClient.Internal;
using Forms = System.Windows.Forms;
using System.Drawing;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Windows Forms implementation of the ICommandUI interface
	/// </summary>
	internal sealed class ContextMenuBuilder : ICommandUI
	{
		static Forms.ContextMenu BuildMenu( ICommandCollection collection, ICommand command,
			CommandEventHandler callback, CommandMenuFlags menuFlags,
			CommandEventHandler callbackUI, IUIObject uiObject )
		{
			Forms.ContextMenu menu = new Forms.ContextMenu();

			CommandMenuItem2.SyncSystemPainter( collection, command.Style );
			// The menu flags are reduced to one boolean, which is true whenever the
			// ExternalHandler bit is set.
			CommandMenuItem2.BuildMenu( collection, command, menu, callback, (menuFlags & CommandMenuFlags.ExternalHandler) != 0, callbackUI, uiObject );

			return( menu );
		}

	
		void ICommandUI.ShowMenu( object parent, Point position,
			ICommandCollection collection, ICommand command,
			CommandEventHandler callback, CommandMenuFlags menuFlags,
			CommandEventHandler callbackUI, IUIObject uiObject )
		{
			var menu = BuildMenu( collection, command, callback, menuFlags, callbackUI, uiObject );
			// The parent is converted with "as", so any object that is not a Control reaches Show
			// as null.
			menu.Show( parent as Forms.Control, position );
		}

		Font ICommandUI.MenuFont
		{
			get
			{
				return( Forms.SystemInformation.MenuFont );
			}
		}

		Size ICommandUI.MenuCheckSize
		{
			get
			{
				return( Forms.SystemInformation.MenuCheckSize );
			}
		}

		bool ICommandUI.IsClient
		{
			get
			{
				// This implementation always reports itself as the client side.
				return( true );
			}
		}
	}

	internal sealed class CommandMenuItem
	{
		internal CommandStyles            Style;
		internal ICommandCollection       Collection;
		internal CommandPaintFlags        PaintFlags;
		internal ICommand                 Command;
		internal CommandEventHandler      PrimaryHandler, SecondaryHandler;
		internal int                      CommandId;
		internal bool                     IsOwnerDraw;
		internal bool                     IsExternal;
		internal IUIObject                UIObject;

		public CommandMenuItem( ICommandCollection collection, ICommand command, CommandEventHandler callback,
		    bool isExternal, CommandEventHandler extHandler, IUIObject uiObject )
		{
			this.Collection       = collection;
			this.Command          = command;
			this.Style            = command.Style;
			this.PrimaryHandler   = callback;
			this.SecondaryHandler = extHandler;
			this.CommandId        = command.ID;
			// This value comes from the OwnerDraw style, but a virtual-list style forces it to
			// true further down.
			this.IsOwnerDraw      = ( this.Style & CommandStyles.OwnerDraw ) != 0;
			this.IsExternal       = isExternal;
			this.UIObject         = uiObject;

			// These base flags apply to every menu item; later branches only add flags, apart from
			// clearing Text when images are preferred.
			this.PaintFlags    = CommandPaintFlags.List | CommandPaintFlags.NoSelector |
				CommandPaintFlags.MenuBar | CommandPaintFlags.Text;

			if( ( this.Style & CommandStyles.VirtualList ) != 0 )
			{
				/* virtual lists don't display images */
				this.PaintFlags |= CommandPaintFlags.NoImage;
				this.IsOwnerDraw = true;
			}
			else
			{
				this.PaintFlags   |= CommandPaintFlags.ComboEdit;
			}

			if( callback != null )
			{
				// NoListSel is added only when a primary callback exists.
				this.PaintFlags   |= CommandPaintFlags.NoListSel;
			}

			// For example, a non-virtual PreferImage style ends with List, NoSelector, MenuBar,
			// ComboEdit and MenuFixes, with Text removed.
			if( ( this.Style & CommandStyles.PreferImage ) != 0 )
			{
				this.PaintFlags   |= CommandPaintFlags.MenuFixes;
				this.PaintFlags &= ~CommandPaintFlags.Text;
			}
		}
	}
}
