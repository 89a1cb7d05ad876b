/*
 * Owner-drawn combo box that lists commands from an ICommandCollection, storing each command's
 * collection index as the list item and painting it through the collection's painter.
 * SelectCommands fills the list from a run of consecutive commands, can filter them by the
 * sub-command IDs of a selected selector command, and selects the checked entry. OnDrawItem and
 * OnMeasureItem map each list position back to its command index before delegating to the painter.
 */
using System;
using System.Windows.Forms;

using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	internal sealed class CommandComboBox : ComboBox
	{
		ICommandCollection m_pCommands;

		public CommandComboBox(ICommandCollection pCommands)
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			m_pCommands = pCommands;
		}

		/// <summary>
		/// Scans from nCurrent onward; nEntries == -1 means scan to the end of the group, otherwise
		/// exactly nEntries indices are visited, e.g. nCurrent=5, nEntries=3 visits 5, 6 and 7.
		/// </summary>
		public void SelectCommands(int nTopCommand, int nCurrent, int nEntries)
		{
			int nCount, nListIndex;
			Command cCommand;
			ISubCommandList subcmds;
			bool bCheckPresent;
			ComboBox.ObjectCollection list = this.Items;
			subcmds = null;

			// nTopCommand == -1 leaves subcmds null, so no filtering is done.
			if (nTopCommand != -1)
			{
				cCommand = m_pCommands.GetCommandFromIndex(nTopCommand);
				if ((cCommand.Style & CommandStyles.Selector) != 0)
				{
					ICommand iCommand = cCommand;
					if ((iCommand.State & CommandStates.Selected) != 0)
						subcmds = cCommand.SubCommands;
				}
			}

			nCount = 0;

			// do while commands left
			for (;;)
			{
				cCommand = m_pCommands.GetCommandFromIndex(nCurrent);

				if (nEntries == -1)
				{	// stop at the end of the group
					if (cCommand == null || (cCommand.Style & CommandStyles.Group) == 0)
						break;
					// A group head ends the scan only after at least one command was counted, so a
					// group head at the starting index is included.
					if ((cCommand.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead && nCount != 0)
						break;
				}

				if (subcmds == null)
					bCheckPresent = true;
				else
				{
					// With a filter, a command is listed only if its ID appears among the
					// selector's sub-command IDs.
					bCheckPresent = false;
					int id = cCommand.ID;
					foreach (int cid in subcmds)
					{
						if (cid == id)
						{
							bCheckPresent = true;
							break;
						}
					}
				}

				if (bCheckPresent)
				{	// add command to list
					// The list holds the int command index, not the command; the drawing methods
					// cast it back.
					nListIndex = list.Add(nCurrent);

					// If several listed commands are checked, the last one added stays selected.
					if (cCommand.Checked)
						this.SelectedIndex = nListIndex;
				}

				nCurrent++;		// next command index
				nCount++;

				if (nEntries != -1 && nCount >= nEntries)
					break;
			}

			// add and check subcommands list
			if (subcmds != null)
			{
				// Sub-commands outside the scanned run are appended after it; the Contains check
				// keeps indices already listed from appearing twice.
				foreach (int cid in subcmds)
				{
					int nCID = m_pCommands.GetCommandIndexFromID(cid);
					if (!list.Contains(nCID))
					{
						cCommand = m_pCommands.GetCommandFromIndex(nCID);
						nListIndex = list.Add(nCID);
						if (cCommand.Checked)
							this.SelectedIndex = nListIndex;
					}
				}
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			CommandPaintFlags nFlags;
			int nItemIndex = e.Index;
			Command command;
			int nTrueIndex;

			if (nItemIndex == -1)
				return;
            
			nTrueIndex = (int)this.Items[nItemIndex];
			command = m_pCommands.GetCommandFromIndex(nTrueIndex);
			nFlags = CommandPaintFlags.List | CommandPaintFlags.NoSelector | CommandPaintFlags.NoCheck | CommandPaintFlags.Text | CommandPaintFlags.Combo;

            // The edit portion of the combo gets ComboEdit so the painter can draw it differently
            // from dropdown rows.
            if ((e.State & DrawItemState.ComboBoxEdit) != 0)
			{
				nFlags |= CommandPaintFlags.ComboEdit;
			}

			m_pCommands.Painter.OnDrawItem(m_pCommands, AdornmentPainter.ToCommandArgs(e, null, nTrueIndex), nFlags, command, nTrueIndex);
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			// only when real drawitem
			int nItemIndex = e.Index;
			if (nItemIndex == -1)
				return;
			int nRealIndex = (int)this.Items[nItemIndex];
			Command command = m_pCommands.GetCommandFromIndex(nRealIndex);
			m_pCommands.Painter.OnMeasureItem(m_pCommands, AdornmentPainter.ToCommandArgs(e, null, nRealIndex, e.Index), CommandPaintFlags.List | CommandPaintFlags.NoSelector | CommandPaintFlags.NoCheck | CommandPaintFlags.Text, command, nRealIndex);
		}
	}
}
