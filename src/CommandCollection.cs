/*
 * Keeps a table of commands indexed by position, built lazily from a binary "Commands" resource
 * and an image strip, and handles command presses, persistence, merging of further resource sets
 * and event raising. Init must run first: it opens a reader over the decoded resource, reads the
 * public command count, sets the id ranges and allocates the array. GetCommandAt then creates each
 * Command on first access from that shared reader. Ids from firstCommand up to firstCommand +
 * resPublicCount - 1 map straight to positions, while later entries are found by a linear scan.
 * The flags field records what changed, so Serialize writes only the modified commands and image.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;

using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{

/// <include file='doc.xml' path='doc/class[@name="CommandCollection"]/*'/>
public sealed class CommandCollection : MarshalByRefObject, ICollection, ICommandCollection, IDisposable, IPersistable
{
	/// <summary>
	/// Resource set plus the stream and reader over its decoded "Commands" blob; Command
	/// constructors read from it by ref, and Merge swaps it out temporarily.
	/// </summary>
	private ResourceStreamInfo resSet;
	/// <summary>
	/// Number of used slots in commands; after Reserve or Add it can be smaller than
	/// commands.Length.
	/// </summary>
	private int instCount;
	/// <summary>
	/// Count of commands in the first resource; positions below it are derived directly as id -
	/// firstCommand.
	/// </summary>
	private int resPublicCount;
	private Command[] commands;
	/// <summary>
	/// firstCommand and lastCommand bound the public id range; CheckCommandChanged uses it to tell
	/// a modification from an addition.
	/// </summary>
	private int firstCommand;
	private int lastCommand;
	private int firstReservedCmd;
	/// <summary>
	/// Next unassigned id in the reserved block; ReserveCommands advances it and ResetReserved puts
	/// it back to firstReservedCmd.
	/// </summary>
	private int preModalID;
	private Image img;
	/// <summary>
	/// Width of one cell in the image strip, set by Init; cell N starts at x = imgWidth * N.
	/// </summary>
	private int imgWidth;
	private int imgHeight;
	private ICommandPaint paint;
	private CommandFlags flags;
	/// <summary>
	/// Static, so every collection shares the same UI service and client mode.
	/// </summary>
	private static ICommandUI cmdUI;
	private static bool isClient;
	private CultureInfo culture;
	private ILinkHost linkHost;
	private CommandEventHandler commandEvent;
	private CommandEventHandler commandChange;
	private DrawItemCmdEventHandler drawItem;
	private MeasureItemCmdEventHandler measureItem;
	private RenderItemCmdEventHandler renderItem;

	/// <include file='doc.xml' path='doc/field[@name="CommandCollection_CmdUI"]/*'/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static ICommandUI CmdUI
	{
		get { return cmdUI; }
		set
		{
			cmdUI = value;
			// The value must be non-null, because IsClient is read from it right after assignment.
			isClient = cmdUI.IsClient;
			PaintXP.commandUI = value;
		}
	}

	public CommandCollection()
	{
		// Interactive is also the default that Serialize compares Flags against, so a fresh
		// collection writes no Flags entry.
		paint = new PaintXP();
		culture = CultureInfo.InvariantCulture;
		flags = CommandFlags.Interactive;
	}

	/// <include file='doc.xml' path='doc/method[@name="CommandCollection_Dispose"]/*'/>
	public void Dispose()
	{
		// The stream and reader exist only once Init or Merge has opened them; the reader serves
		// as the marker for both.
		if (resSet.Reader != null)
		{
			resSet.Reader.Close();
			resSet.Stream.Close();
		}
		if (img != null)
		{
			img.Dispose();
			img = null;
		}
		if (paint != null)
		{
			paint.Dispose();
			paint = null;
		}
	}

	void IPersistable.Serialize(bool save, IPersistBase ctx)
	{
		// With IncludeImpliedDefault set, nothing at all is read or written.
		if ((ctx.Flags & PersFlags.IncludeImpliedDefault) != 0)
			return;
		flags = (CommandFlags)ctx.Serialize("Flags", flags, CommandFlags.Interactive);

		// Command records are persisted only when some command was modified or added.
		if ((flags & (CommandFlags.CommandsModified | CommandFlags.CommandsAdded)) != 0)
		{
			if (save)
			{
				int count = instCount;
				// When only additions happened, public commands are skipped: with resPublicCount
				// 40 and instCount 45 the loop visits positions 40 to 44.
				int start = (flags & CommandFlags.CommandsModified) != 0 ? 0 : resPublicCount;
				ctx.Serialize("CommandCount", ref instCount, 0);
				for (int i=start; i<count; i++)
				{
					ICommand cmd = commands[i];
					// Unused slots and commands without the Dirty state are not written.
					if (cmd == null || (cmd.State & CommandStates.Dirty) == 0)
						continue;
					ctx.Serialize("Command", cmd, null, 0);
				}
				// A Command with position -1 terminates the list; the load branch stops reading
				// when it sees it.
				ctx.Serialize("Command", new Command(this, -1, 0), null, 0);
			}
			else
			{
				int count = 0;
				ctx.Serialize("CommandCount", ref count, 0);
				// The array only grows here; Reserve keeps the first instCount entries.
				if (count > instCount)
					Reserve(count);
				instCount = count;
				while (true)
				{
					Command command = new Command(this);
					ctx.Serialize("Command", command, "Command", 0);
					if (command.Position == -1)
						break;
					commands[command.Position] = command;
				}
			}
		}
		// The image strip is written or read only after ReplaceImage or AppendImage marked it.
		if ((flags & CommandFlags.ImageModified) != 0)
			ctx.Serialize("Picture", ref img);
	}

	private Image LoadImage(string key)
	{
		return (Image)resSet.Resources.GetObject(key);
	}

	private void LoadImage()
	{
		// An image already restored by Serialize is kept instead of reloading "Image" from
		// resources.
		if (img == null)
			img = LoadImage("Image");
		Size size = img.Size;
		// The height comes from the image itself, whereas the cell width comes from Init.
		imgHeight = size.Height;
		paint.SetImage(img, imgWidth, imgHeight);
	}

	private void Reserve(int count)
	{
		// Allocates exactly count slots and copies the first instCount entries; a count below
		// instCount makes Array.Copy throw.
		Command[] newCommands = new Command[count];
		if (commands != null)
			Array.Copy(commands, 0, newCommands, 0, instCount);
		commands = newCommands;
	}

	internal bool IsInRange(int id)
	{
		return id >= firstCommand && id <= lastCommand;
	}

	internal bool CheckCommandChanged(int id)
	{
		// Returns false and marks nothing while IgnoreDirty is set; otherwise marks the collection
		// and returns true.
		if ((flags & CommandFlags.IgnoreDirty) != 0)
			return false;
		if (IsInRange(id))
			flags |= CommandFlags.CommandsModified;
		else
			flags |= CommandFlags.CommandsAdded;
		return true;
	}

    internal CultureInfo Culture
    {
        get { return culture; }
    }

	#region ICommandCollection member implementation

	ICommandPaint ICommandCollection.Painter
	{
		get { return paint; }
		set { paint = value; }
	}

	bool ICommandCollection.DelayedInit(bool image)
	{
		// Loads only when no image exists yet and either the UI is a client or the caller asks for
		// the image; returns whether it loaded.
		if (img == null && (isClient || image))
		{
			LoadImage();
			return true;
		}
		return false;
	}

	void ICommandCollection.Init(System.Resources.ResourceSet cmds, int imgWdt, int firstId, int lastId, int reservedId, ILinkHost linkHost)
	{
		System.Resources.ResourceSet backupSet = resSet.Resources;
		resSet.Resources = cmds;
		object obj = resSet.Resources.GetObject("Commands");
		string res = obj as string;
		// The blob may be stored as a base64 string or as a raw byte array.
		byte[] arr = res != null ? Convert.FromBase64String(res) : (byte[])obj;
		resSet.Stream = new MemoryStream(arr, false);
		resSet.Reader = new BinaryReader(resSet.Stream);

		// A second Init with firstId -1 only relocalizes: public command texts are reloaded from
		// the new set and ranges stay as they are.
		if (backupSet != null && firstId == -1)
		{
			for (int i=0; i<resPublicCount; i++)
			{
				ICommand cmd = commands[i];
				if (cmd == null)
					continue;
				// Text keys are the command positions formatted with the collection's culture.
				cmd.Text = cmds.GetString(i.ToString(culture));
			}
			return;
		}

		resPublicCount = resSet.Reader.ReadInt32();
		// An instCount already set by a preceding Serialize load is kept, since it can exceed the
		// resource count.
		if (instCount == 0)
			instCount = resPublicCount;
		firstCommand = firstId;
		// With lastId -1 the public range ends at the last resource command's id.
		lastCommand = lastId != -1 ? lastId : firstId + resPublicCount - 1;
		firstReservedCmd = preModalID = reservedId;
		// An array already filled by Serialize is not replaced.
		if (commands == null)
			commands = new Command[instCount];
		imgWidth = imgWdt;
		LoadImage();
		this.linkHost = linkHost;
	}

	int ICommandCollection.Merge(System.Resources.ResourceSet res, int count)
	{
		((ICommandCollection)this).DelayedInit(true);

		// The active resources are saved so the merged set is read only for the duration of this
		// call.
		System.Resources.ResourceSet backupSet = resSet.Resources;
		MemoryStream backupStream = resSet.Stream;
		BinaryReader backupReader = resSet.Reader;

		resSet.Resources = res;
		object obj = resSet.Resources.GetObject("Commands");
		string base64 = obj as string;
		byte[] arr = base64 != null ? Convert.FromBase64String(base64) : (byte[])obj;
		resSet.Stream = new MemoryStream(arr, false);
		resSet.Reader = new BinaryReader(resSet.Stream);

		Image i = LoadImage("Image");
		// imgIncr is the cell index where the merged strip starts, so merged commands can offset
		// their image indices.
		int imgIncr = AppendImage(i);
		i.Dispose();

		// Merged commands get consecutive ids from the reserved block, starting at cmdIncr.
		int cmdIncr = ((ICommandCollection)this).ReserveCommands(count);
		int pos = instCount;
		Reserve(instCount + count);
		// Merged commands are built eagerly because their reader is closed below.
		for (int j=0; j<count; j++)
		{
			Command command = new Command(this, ref resSet, instCount, j, cmdIncr, imgIncr);
			commands[instCount++] = command;
		}

		resSet.Stream.Close();
		resSet.Reader.Close();
		resSet.Resources = backupSet;
		resSet.Stream = backupStream;
		resSet.Reader = backupReader;

		// Parent indices are set only after all merged commands occupy their final positions pos +
		// j.
		for (int j=0; j<count; j++)
		{
			Command command = commands[pos + j];
			if ((command.Style & CommandStyles.Selector) != 0)
				command.SubCommands.SetParentIndex(pos + j);
		}

		return cmdIncr;
	}

	void ICommandCollection.Remove(int id)
	{
		// Removing an unknown id does nothing.
		int pos = ((ICommandCollection)this).GetCommandIndexFromID(id);
		if (pos == -1)
			return;
		commands[pos] = null;
		// instCount shrinks only when the last slot is removed; a removal in the middle leaves a
		// null slot.
		if (pos == instCount - 1)
			--instCount;
	}
    	
	ILinkHost ICommandCollection.LinkHost
	{
		get { return linkHost; }
	}

	int ICommandCollection.GetCommandIndexFromID(int id)
	{
		return GetCommandIndexFromID(id);
	}

	/// <summary>
	/// Resolves an id to a position, or -1. With firstCommand 100 and resPublicCount 40, id 105
	/// gives 5 directly; id 150 is searched among positions 40 onward.
	/// </summary>
	private int GetCommandIndexFromID(int id)
	{
		if (id >= firstCommand)
		{
			int pos = id - firstCommand;
			if (pos < resPublicCount)
				return pos;
		}
		for (int j=resPublicCount; j<instCount; j++)
		{
			Command command = commands[j];
			if (command != null && command.ID == id)
				return j;
		}
		return -1;
	}

	Command ICommandCollection.GetCommandFromIndex(int index)
	{
		return GetCommandAt(index);
	}
	internal Command GetCommandAt(int index)
	{
		// A null slot is filled by building the Command from the resource reader at that position.
		Command result = commands[index];
		if (result == null)
		{
			commands[index] = result = new Command(this, ref resSet, index, index, firstCommand, 0);
		}
		return result;
	}

	int ICommandCollection.ProcessPush(object context, int position, ICommand newRoot, out int rep)
	{
		return PushCommandData(context, position, newRoot, out rep);
	}

	/// <summary>
	/// Applies the state change of pressing newRoot and returns the id to report, with rep
	/// receiving an auxiliary value.
	/// </summary>
	internal int PushCommandData(object context, int position, ICommand newRoot, out int rep)
	{
		int cmdID = newRoot.ID;
		bool changed = false;
		int releasedPosition = -1;
		int releasedId = -1;
		int result;
		rep = 0;
		if ((newRoot.Style & CommandStyles.VirtualList) != 0)
		{
			// For virtual lists the position is stored negated as the selected index and also
			// returned.
			newRoot.SubCommands.SelectedIndex = -position;
			changed = true;
			result = -position;
		}
		else
		{
			result = cmdID;
			if ((newRoot.Style & (CommandStyles.TwoState | CommandStyles.Group)) != 0)
			{
				bool group = (newRoot.Style & CommandStyles.Group) != 0;
				Command cmdParent = newRoot.ParentIndex != 0 ? GetCommandAt(newRoot.ParentIndex) : null;
				// Radio press: the first checked sibling among the parent's subcommands is
				// cleared, newRoot is checked, rep gets the pressed id and the parent id is
				// returned.
				if ((newRoot.State & CommandStates.Radio) != 0)
				{
					foreach (int id in cmdParent.SubCommands)
					{
						int index = GetCommandIndexFromID(id);
						ICommand command = GetCommandAt(index);
						if ((command.State & CommandStates.Checked) != 0)
						{
							releasedPosition = index;
							releasedId = id;
							command.State &= ~CommandStates.Checked;
							break;
						}
					}
					newRoot.State |= CommandStates.Checked;
					rep = cmdID;
					result = cmdParent.ID;
				}
				else if ((newRoot.State & CommandStates.Checked) != 0 && !group)
				{
					newRoot.State &= ~CommandStates.Checked;
				}
				else
				{
					if (group)
					{
						// Walks back from position, clearing checked members, until the group
						// head; rep becomes the distance to the head, for example position 7 with
						// the head at 4 gives rep 3.
						for (int index = position; index >= 0; index--)
						{
							Command command = GetCommandAt(index);
							if ((command.State & CommandStates.Checked) != 0)
							{
								command.State &= ~CommandStates.Checked;
								releasedPosition = index;
								releasedId = command.ID;
							}
							if ((command.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead)
							{
								rep = position - index;
								break;
							}
						}
						// If nothing was checked before the pressed item, the members after it up
						// to the next head or non-group command are checked as well.
						if (releasedPosition == -1)
						{
							for (int i = position + 1; i<instCount; i++)
							{
								Command nested = GetCommandAt(i);
								if ((nested.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead || (nested.Style & CommandStyles.Group) == 0)
									break;
								if ((nested.State & CommandStates.Checked) != 0)
								{
									nested.State &= ~CommandStates.Checked;
									releasedPosition = i;
									releasedId = nested.ID;
									break;
								}
							}
						}
					}
					newRoot.State |= CommandStates.Checked;
					// For a group this yields the head's id, as rep is the offset to it; for a
					// plain toggle rep is 0 and the command's own id is returned.
					result = commands[newRoot.Position - rep].ID;
				}
				changed = true;
				if (cmdParent != null)
				{
					// Selector parents track which child is selected, and ChildImage parents
					// display the chosen child's image.
					if ((cmdParent.Style & CommandStyles.Selector) != 0)
						cmdParent.SubCommands.SelectedIndex = cmdParent.SubCommands.IndexOf(cmdID);
					if ((cmdParent.Style & CommandStyles.ChildImage) != 0)
						cmdParent.ImageIndex = newRoot.ImageIndex;
				}
			}
		}

		// The change event fires only for state changes, in client mode, and with a handler
		// attached.
		if (changed && isClient && commandChange != null)
			OnCommandChange(context, newRoot.Position, cmdID, releasedPosition, releasedId);

		return result;
	}

	/// <summary>
	/// Returns true only when newRoot has subcommands and a popup is allowed, so the caller shows
	/// the menu itself.
	/// </summary>
	bool ICommandCollection.PushCommand(object context, int position, ICommand newRoot, bool noPopup, IUIObject uiObject)
	{
		if (newRoot == null)
			return false;
		int rep;
		int message = PushCommandData(context, position, newRoot, out rep);
		ISubCommandList commands = newRoot.SubCommands;
		// A leaf command reports the computed id with rep.
		if (commands == null || commands.Count == 0)
		{
			RaiseCommandEvent(message, rep, uiObject);
			return false;
		}
		if (noPopup)
		{
			// With popups suppressed, the parent id is reported and the computed id goes in the
			// rep slot.
			RaiseCommandEvent(newRoot.ID, message, uiObject);
			return false;
		}
		return true;
	}

	void ICommandCollection.PushCommand(object context, int position, ICommand newRoot, Point menuPos, CommandEventHandler handler, CommandMenuFlags flags)
	{
		ICommandCollection palette = this;
		if(palette.PushCommand(context, position, newRoot, false, null))
			palette.ShowCommandMenu(newRoot, position, context, menuPos, handler, flags, null);
	}
	
	void ICommandCollection.ShowCommandMenu(ICommand command, int id, object context, Point menuPos, CommandEventHandler handler, CommandMenuFlags flags, IUIObject uiObject)
	{
		// When no command is given, id is used as a position for GetCommandAt.
		if (command == null)
			command = GetCommandAt(id);
		// Menu picks are raised through the same commandEvent handlers.
		cmdUI.ShowMenu(context, menuPos, this, command, handler, flags, commandEvent, uiObject);
	}

	int ICommandCollection.ReserveCommands(int count)
	{
		// Returns the first of count consecutive ids; with preModalID 500 and count 3 it returns
		// 500 and leaves 503 as the next free id.
		int index = preModalID;
		preModalID += count;
		return index;
	}

	void ICommandCollection.ResetReserved()
	{
		preModalID = firstReservedCmd;
	}

	bool ICommandCollection.IgnoreDirty
	{
		get { return (flags & CommandFlags.IgnoreDirty) != 0; }
		set
		{
			if (value)
				flags |= CommandFlags.IgnoreDirty;
			else
				flags &= ~CommandFlags.IgnoreDirty;
		}
	}

	void ICommandCollection.OnCommandEvent(CommandsEventArgs e)
	{
		RaiseCommandEvent(e);
	}
    
	internal void RaiseCommandEvent(CommandsEventArgs e)
	{
		if (commandEvent != null)
			commandEvent(this, e);
	}

	private void RaiseCommandEvent(int cmdId, int rep, IUIObject uiObject)
	{
		if (commandEvent != null)
		{
			CommandsEventArgs e = new CommandsEventArgs(cmdId, rep);
			e.uiObject = uiObject;
			commandEvent(this, e);
		}
	}

	void ICommandCollection.OnCommandChange(object source, int position, int id, int releasedPosition, int releasedId)
	{
		OnCommandChange(source, position, id, releasedPosition, releasedId);
	}
	
	private void OnCommandChange(object source, int position, int id, int releasedPosition, int releasedId)
	{
		if (commandChange != null)
			commandChange(this, new CommandsEventArgs(source, position, id, releasedPosition, releasedId));
	}

	void ICommandCollection.OnDrawItem(Graphics graphics, Font font, int cmdType, int cmdState, int x, int y, int wdt, int hgt, DrawItemCmdState state, int selInd)
	{
		if (drawItem != null)
			drawItem(this, new DrawItemCmdEventArgs(graphics, font, new Rectangle(x, y, wdt, hgt), cmdType, state, cmdState, selInd));
	}
	void ICommandCollection.OnMeasureItem(MeasureItemCmdEventArgs e)
	{
		// Default item size is 18 logical units scaled to the screen; handlers may override it.
		int size = ScaleInfoBase.LogicalToScreen(18);
		e.ItemWidth = size;
		e.ItemHeight = size;
		if (measureItem != null)
			measureItem(this, e);
	}
	void ICommandCollection.OnRederItem(RenderItemCmdEventArgs e)
	{
		if (renderItem != null)
			renderItem(this, e);
	}

	Image ICommandCollection.LoadImage(string key)
	{
		return LoadImage(key);
	}

	bool ICommandCollection.IsReserved(int id)
	{
		// The upper bound includes preModalID, the next unassigned id.
		return id >= firstReservedCmd && id <= preModalID;
	}

	bool ICommandCollection.Interactive
	{
		get { return (flags & CommandFlags.Interactive) != 0; }
		set
		{
			if (value)
				flags |= CommandFlags.Interactive;
			else
				flags &= ~CommandFlags.Interactive;
		}
	}

	int ICommandCollection.GetGroupHead(ICommand command, out int offset)
	{
		offset = 0;
		// If the id is unknown, oldIndex is -1, the loop is skipped and -1 is returned.
		int oldIndex = GetCommandIndexFromID(command.ID);
		int index = oldIndex;
		while (index >= 0)
		{
			Command newCommand = GetCommandAt(index);
			if ((newCommand.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead)
			{
				// offset is how many positions the command lies after its group head.
				offset = oldIndex - index;
				return newCommand.ID;
			}
			--index;
		}
		return -1;
	}

	event CommandEventHandler ICommandCollection.CommandEvent
	{
		add { commandEvent += value; }
		remove { commandEvent -= value; }
	}

	event CommandEventHandler ICommandCollection.CommandChange
	{
		add { commandChange += value; }
		remove { commandChange -= value; }
	}

	event DrawItemCmdEventHandler ICommandCollection.DrawItem
	{
		add { drawItem += value; }
		remove { drawItem -= value; }
	}

	event MeasureItemCmdEventHandler ICommandCollection.MeasureItem
	{
		add { measureItem += value; }
		remove { measureItem -= value; }
	}

	event RenderItemCmdEventHandler ICommandCollection.RenderItem
	{
		add { renderItem += value; }
		remove { renderItem -= value; }
	}
	#endregion

	#region Events
	/// <include file='doc.xml' path='doc/event[@name="CommandCollection_CommandEvent"]/*'/>
	private event CommandEventHandler CommandEvent
	{
		// These private events share the delegate fields with the interface events but take a
		// method lock on add and remove.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { commandEvent += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { commandEvent -= value; }
	}

	/// <include file='doc.xml' path='doc/event[@name="CommandCollection_CommandChange"]/*'/>
	private event CommandEventHandler CommandChange
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { commandChange += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { commandChange -= value; }
	}

	private event DrawItemCmdEventHandler DrawItem
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { drawItem += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { drawItem -= value; }
	}

	private event MeasureItemCmdEventHandler MeasureItem
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { measureItem += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { measureItem -= value; }
	}

	private event RenderItemCmdEventHandler RenderItem
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { renderItem += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { renderItem -= value; }
	}
	#endregion

	/// <include file='doc.xml' path='doc/prop[@name="CommandCollection_Font"]/*'/>
	public Font Font
	{
		get { return paint.Font; }
		set { paint.Font = value; }
	}

	/// <include file='doc.xml' path='doc/prop[@name="CommandCollection_Item(CommandId)"]/*'/>
	public Command this[CommandId commandId]
	{
		get { return this[(int)commandId]; }
	}

	/// <include file='doc.xml' path='doc/prop[@name="CommandCollection_Item(int)"]/*'/>
	public Command this[int commandId]
	{
		get
		{
			int pos;
			if (commandId >= firstCommand)
			{
				pos = commandId - firstCommand;
				if (pos < resPublicCount)
					return GetCommandAt(pos);
			}
			pos = GetCommandIndexFromID(commandId);
			if (pos == -1)
				return null;
			return commands[pos];
		}
	}

	/// <include file='doc.xml' path='doc/method[@name="CommandCollection_ReplaceImage"]/*'/>
	public void ReplaceImage(int index, Image image)
	{
		((ICommandCollection)this).DelayedInit(true);
		// ImageModified is set only when dirty tracking is on, so Serialize persists the strip.
		if ((flags & CommandFlags.IgnoreDirty) == 0)
			flags |= CommandFlags.ImageModified;
		Graphics g = Graphics.FromImage(img);
		// Draws over cell index of the strip; with imgWidth 16, index 3 starts at x 48.
		g.DrawImageUnscaled(image, imgWidth * index, 0, image.Width, img.Height);
		g.Dispose();
	}

	/// <include file='doc.xml' path='doc/method[@name="CommandCollection_AppendImage"]/*'/>
	public int AppendImage(Image image)
	{
		((ICommandCollection)this).DelayedInit(true);
		if ((flags & CommandFlags.IgnoreDirty) == 0)
			flags |= CommandFlags.ImageModified;
		int width1 = img.Width;
		int height = img.Height;
		int width2 = image.Width;
		// The new strip is as wide as both images together and as tall as the current strip.
		Bitmap bitmap = new Bitmap(width1 + width2, height);
		Graphics g = Graphics.FromImage(bitmap);
		g.DrawImageUnscaled(img, 0, 0, width1, height);
		g.DrawImageUnscaled(image, width1, 0, width2, height);
		g.Dispose();
		// The old strip is disposed and the painter receives the new one.
		img.Dispose();
		img = bitmap;
		paint.SetImage(img, imgWidth, imgHeight);
		// For a 160-pixel strip with 16-pixel cells this returns 10.
		return width1/imgWidth;
	}

	/// <include file='doc.xml' path='doc/prop[@name="CommandCollection_Picture"]/*'/>
	public Image Image
	{
		get { return img; }
	}

	/// <include file='doc.xml' path='doc/method[@name="CommandCollection_AddRange"]/*'/>
	public void AddRange(Command[] items)
	{
		// Grows once to fit all items so the Add calls below need no further growth.
		Reserve(instCount + items.Length);
		foreach (Command i in items)
			Add(i);
	}

	/// <include file='doc.xml' path='doc/method[@name="CommandCollection_Add"]/*'/>
	public void Add(Command command)
	{
		// Grows by ten slots whenever the array is full or missing.
		if (commands == null || instCount == commands.Length)
			Reserve(instCount + 10);
		commands[instCount] = command;
		// Attach gives the command its position in this collection.
		command.Attach(this, instCount);
		instCount++;
	}

	/// <include file='doc.xml' path='doc/method[@name="CommandCollection_CopyTo"]/*'/>
	public void CopyTo(Command[] items, int index)
	{
		((ICollection)this).CopyTo(items, index);
	}

	/// <include file='doc.xml' path='doc/prop[@name="CommandCollection_Count"]/*'/>
	public int Count
	{
		get { return instCount; }
	}
	#region System.Collections.IEnumerable members
	IEnumerator IEnumerable.GetEnumerator()
	{
		return new CommandCollectionEnumerator(this);
	}
	#endregion
	#region System.Collections.ICollection members
	void ICollection.CopyTo(Array array, int index)
	{
		// Uses GetCommandAt, so every slot up to instCount is materialized while copying.
		for (int i = 0; i < instCount; i++)
			array.SetValue(GetCommandAt(i), index + i);
	}
    
	bool ICollection.IsSynchronized
	{
		get { return commands.IsSynchronized; }
	}
		
	object ICollection.SyncRoot
	{
		get { return commands.SyncRoot; }
	}
	#endregion
	[Flags]
	internal enum CommandFlags : int
	{
		None				= 0x00000000,
		CommandsModified	= 0x00000001,
		ImageModified		= 0x00000002,
		CommandsAdded		= 0x00000004,
		IgnoreDirty			= 0x00000010,
		Interactive			= 0x00000020,
		/// <summary>
		/// Default and Interactive share one bit value.
		/// </summary>
		Default				= 0x00000020
	}
}
}
