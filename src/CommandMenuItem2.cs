/*
 * Owner-drawn menu items built from a command's sub-command list. BuildMenu wraps the parent
 * command in a CommandMenuItem definition, lays its sub-commands out in a cx-by-cy grid and adds
 * one CommandMenuItem2 per cell, with cells past the end of the list becoming disabled separators.
 * Each item's constructor calls BuildMenu again when its own command has sub-commands, so nested
 * submenus are built eagerly. Drawing and measuring go through the definition's collection
 * painter, and OnClick reports a choice through PushCommand or through the definition's
 * PrimaryHandler.
 */
using System;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	internal sealed class CommandMenuItem2 : MenuItem
	{
		ICommand m_command;
		int			m_nIndex;
		CommandMenuItem	m_pDefinition;
		int			m_nDepth;

		/// <summary>
		/// nIDorIndex is read by case: -1 is a separator, a virtual-list value is kept as is, a
		/// null pCommand means it is an ID to resolve, otherwise it is pCommand's index.
		/// </summary>
		internal CommandMenuItem2(ICommandCollection pCommands, CommandMenuItem pDef, ICommand pCommand, int nIDorIndex)
		{
			m_pDefinition = pDef;
			this.OwnerDraw = true;
			// Mono asks OnMeasureItem for the size only when MeasureItem has a handler.
			this.MeasureItem += delegate { };

			if (nIDorIndex == -1)
			{		// separator
				m_nIndex = -1;
				this.Enabled = false;
				return;
			}
			else if ((pDef.Style & CommandStyles.VirtualList) != 0)
			{	// virtual list id
				// Virtual-list items share the definition's command and skip the Enabled and
				// submenu handling below.
				m_nIndex = nIDorIndex;
				m_command = pDef.Command;
				return;
			}
			else if (pCommand == null)
			{	// id
				m_nIndex = pCommands.GetCommandIndexFromID(nIDorIndex);
				m_command = pCommands.GetCommandFromIndex(m_nIndex);
			}
			else
			{	// command
				m_nIndex = nIDorIndex;
				m_command = pCommand;
			}
			this.Enabled = m_command.Enabled;

			// if we have sub-menus
			ISubCommandList submenu = m_command.SubCommands;
			if (submenu != null && submenu.Count != 0)
			{
				// create dropdown menu for new submenu too
				BuildMenu(pCommands, m_command, this, pDef.PrimaryHandler, pDef.IsExternal, pDef.SecondaryHandler, pDef.UIObject);
			}
		}

		internal static void BuildMenu(ICommandCollection pCommands, ICommand pCommand, Menu pMenu, CommandEventHandler pPopupEvent, bool bCascaded, CommandEventHandler pEvent, IUIObject pUIObject)
		{
			CommandMenuItem2 item;
			int nItemIndex = 0;
			int nDepth = 0;
			int cx, cy;
			int dx;
			bool bBreak;
			bool bLandscape;
			CommandMenuItem pCreator = new CommandMenuItem(pCommands, pCommand, pPopupEvent, bCascaded, pEvent, pUIObject);
			int cnt = 0;
			ISubCommandList submenu = pCreator.Command.SubCommands;
			int scnt = submenu.Count;
			bLandscape = (pCreator.Style & CommandStyles.Transposed) != 0;
			
			Menu.MenuItemCollection items = pMenu.MenuItems;

			// calc average size
			if ((pCreator.Style & CommandStyles.PreferImage) == 0)
			{
				bBreak = false;
				cx = scnt;
				cy = 1;
			}
			else
			{
				// Asks pEvent for the grid size with a GetSize notification; if it leaves size
				// empty, the size is derived from the item count.
				CommandsEventArgs e = new CommandsEventArgs(pCreator.Command.ID, -1);
				e.nNotify = CommandEventNotify.GetSize;
				if (pEvent != null)
					pEvent(null, e);
				if (!e.size.IsEmpty)
				{
					cx = e.size.Width;
					cy = e.size.Height;
				}
				else
					GeometryMath.IntegerSqrtBounds(scnt, out cx, out cy);
				bBreak = true;
			}
			
			// The grid can have more cells than items; e.g. cx=3, cy=2 with scnt=5 gives 6 cells,
			// and the sixth becomes a separator.
			int dwArea = cx * cy;
			dx = 0;

			while (nItemIndex < dwArea)
			{
				// Sequential order fills cells 0,1,2 then 3,4,5 for cx=3, cy=2; transposed order
				// gives 0,2,4 then 1,3,5.
				int nPos = bLandscape ? cnt * cy + dx : nItemIndex;
				int nID = nPos < scnt ? submenu[nPos] : -1;
				Command command = null;
				int nIDorIndex = nID;

				if (nID != -1 && (pCreator.Style & CommandStyles.VirtualList) == 0)
				{
					nIDorIndex = pCommands.GetCommandIndexFromID(nID);
					command = pCommands.GetCommandFromIndex(nIDorIndex);
					// A SmartList command with exactly one sub-command is replaced by that
					// sub-command's ID, and the null command makes the constructor resolve it as
					// an ID.
					if ((command.Style & CommandStyles.SmartList) != 0 && command.SubCommands.Count == 1)
					{	// single sub command takes the place of its parent
						nIDorIndex = command.SubCommands[0];
						command = null;
					}
				}

				item = new CommandMenuItem2(pCommands, pCreator, command, nIDorIndex);
				item.m_nDepth = nDepth;

				// Break starts a new column at the first cell of each group of cx items.
				if (bBreak && cnt == 0)
					item.Break = true;
				items.Add(item);

				++cnt;
				// After cx items cnt wraps to 0 and dx advances to the next column.
				if (cnt == cx)
				{
					cnt = 0;
					++dx;
				}
				++nItemIndex;
			}
		}

		internal static void SyncSystemPainter(ICommandCollection pCommands, CommandStyles commandStyles)
		{
			pCommands.Painter.SyncSystem(true, commandStyles);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			CommandPaintFlags flags = m_pDefinition.PaintFlags;
			if (m_nDepth != 0)
				flags |= CommandPaintFlags.IndentText;
			m_pDefinition.Collection.Painter.OnDrawItem(m_pDefinition.Collection, AdornmentPainter.ToCommandArgs(e, null, m_nIndex), flags, m_command, m_nIndex);
		}

		/// <summary>
		/// Owner-draw definitions measure with the definition's command and CommandId rather than
		/// the item's own.
		/// </summary>
		private void HelperGetCommand(out ICommand command, out int nIndex)
		{
			if (m_pDefinition.IsOwnerDraw)
			{
				command = m_pDefinition.Command;
				nIndex = m_pDefinition.CommandId;
				return;
			}
			command = m_command;
			nIndex = m_nIndex;
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			ICommand command;
			int nIndex;
			HelperGetCommand(out command, out nIndex);
			DravoTec.NetIEClient.Internal.MeasureItemCmdEventArgs measureArgs = AdornmentPainter.ToCommandArgs(e, null, nIndex, e.Index);
			CommandPaintFlags flags = m_pDefinition.PaintFlags;
			if (m_nDepth != 0)
				flags |= CommandPaintFlags.IndentText;
			m_pDefinition.Collection.Painter.OnMeasureItem(m_pDefinition.Collection, measureArgs, flags, command, nIndex);
			// Copies the painter's computed size back to the event so the menu uses it.
			e.ItemWidth = measureArgs.ItemWidth;
			e.ItemHeight = measureArgs.ItemHeight;
		}

		protected override void OnClick(EventArgs e)
		{
			int nIndex = this.m_nIndex;
			object sender;
			CommandsEventArgs args;

			if ((m_pDefinition.Style & CommandStyles.VirtualList) != 0)
			{	// special command
				// Virtual-list items send a negated index, e.g. 4 becomes -4, to PushCommand or
				// ProcessPush; the args built below keep the positive value.
				nIndex = -this.m_nIndex;
			}

			if (m_pDefinition.PrimaryHandler == null)
			{	// legacy for 'application wide menus'
				// Without a primary handler the command is pushed through the collection and no
				// event is raised.
				m_pDefinition.Collection.PushCommand(null, nIndex, m_command, true, m_pDefinition.UIObject);
				return;
			}

			if (!m_pDefinition.IsExternal)
			{
				args = new CommandsEventArgs(null, m_command.ID, this.m_nIndex, -1, -1);
				sender = null;
			}
			else
			{
				int nSubIndex;
				// Leaf commands report the push result with its sub-index; commands with
				// sub-commands report their own ID with the result.
				int nResult = m_pDefinition.Collection.ProcessPush(this, nIndex, m_command, out nSubIndex);
				ISubCommandList items = m_command.SubCommands;
				if (items == null || items.Count == 0)
					args = new CommandsEventArgs(nResult, nSubIndex);
				else
					args = new CommandsEventArgs(m_command.ID, nResult);
				// For external definitions the sender is the control the context menu was shown
				// for.
				sender = GetContextMenu().SourceControl;
			}

			args.uiObject = m_pDefinition.UIObject;
			m_pDefinition.PrimaryHandler(sender, args);
		}
	}
}
