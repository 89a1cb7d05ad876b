/*
 * Connects a chart's command collection to its user interface. InitializeIECommands ensures the
 * shared CmdUI exists, initializes the predefined commands from a resource set, refreshes their
 * states and assigns script names. PopulateToolBar fills a toolbar from fixed id lists, but only
 * once. AddGalleryCommands and RemoveGallerySubCommand add or remove gallery-type commands under
 * the command at index 27. Both set IgnoreDirty to true while they change the collection and then
 * restore the earlier value.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal
{
    internal static class GalleryCommandHelper
	{
        internal static bool IsBarVisible(IDockableBar bar)
        {
            // A null bar counts as not visible.
            if (bar == null)
                return false;
            return bar.Visible;
        }

        internal static Command GetGalleryCommand(ICommandCollection commands, Gallery gallery)
        {
            // The gallery value is reduced by one before the base 41 is added, so gallery value 1
            // maps to index 41 and value 3 maps to index 43.
            return commands.GetCommandFromIndex((int) gallery - 1 + 41);
        }

        internal static void EnsureCommandUI()
        {
            // The shared builder is created on first use; later calls keep the existing instance.
            if (CommandCollection.CmdUI == null)
                CommandCollection.CmdUI = new ContextMenuBuilder();
        }

        internal static void InitializeIECommands(Chart chart, bool attachHandler, bool skipExtensions)
        {
            EnsureCommandUI();
            System.Resources.ResourceSet resources = chart.LoadResourceSet("Tools.CommandsIE",null);
            chart.EnsureCommandHandler(attachHandler);
            CommandCollection commands = chart.Commands;
            ((ICommandCollection) commands).Init(resources,16,(int)CommandId.FirstPredefined,(int)CommandId.LastPredefined,29952,chart);
            // States are refreshed only after Init, so the refresh sees the initialized commands.
            chart.UpdateCommandStates(RepaintFlags.OptionCommands | RepaintFlags.GalleryCommands | RepaintFlags.View3D | RepaintFlags.AxesCommands);
			commands[CommandId.Print].Script = "SFX_Print";
			commands[CommandId.PrintDialog].Script = "SFX_PrintDialog";
			commands[CommandId.ExportBitmap].Script = "SFX_CopyBitmap";
			commands[CommandId.ExportMetafile].Script = "SFX_CopyMetafile";
			commands[CommandId.ExportData].Script = "SFX_CopyData";
			commands[CommandId.Font].Script = "SFX_ShowFontDialog";
			// Extensions add their commands only when the chart reports extensions to serialize
			// and the caller did not ask to skip them.
			if (chart.ShouldSerializeExtensions() && !skipExtensions)
				chart.Extensions.InitializeAllCommands(commands);
        }

        internal static void BuildToolBarItems(ICommandCollection commands, IToolBar toolBar, bool shortList, bool alternate)
        {
            int[] items = null;
            if (shortList)
			{
                // The short list has five ids and no -1 entries.
                items = new int[] { 29470, 29457, 29471, 29458, 29472 };
			} 
			else 
			{
                // The two long lists share their first 18 entries and differ only in their tail;
                // -1 entries sit between groups of ids.
                if (alternate)
                    items = new int[] { 29513, 29457, 29443, -1, 29467, 29517, 29518, -1, 29445, 29521, 29519, 29520, 29447, -1, 29522, 29466, 29453, 29456, 29553 };
                else
                    items = new int[] { 29513, 29457, 29443, -1, 29467, 29517, 29518, -1, 29445, 29521, 29519, 29520, 29447, -1, 29522, 29466, 29453, 29456, 29448, -1, 29449 };
            }
            toolBar.Commands = commands;
            toolBar.Init(items);
        }

        internal static void PopulateToolBar(ICommandCollection commands, IToolBar toolBar, bool shortList, bool alternate)
        {
            if (toolBar != null)
			{
				// A null toolbar is ignored, and a toolbar that already has items keeps them
				// unchanged.
				if (! toolBar.HasItems)
				{
					BuildToolBarItems(commands, toolBar, shortList, alternate);
				}
			}
        }

        internal static void AddGalleryCommands(Chart chart, IGalleryType galleryType)
        {
            Bitmap bitmap = (Bitmap) galleryType.GetAttr(0, GalleryAttribute.GalleryBitmap, 0, null);
            // A gallery type with no bitmap adds no commands.
            if (bitmap == null)
                return;
            string[] names = (string[]) galleryType.GetAttr(0, GalleryAttribute.GalleryStrings, 0, null);
            int count = (int) galleryType.GetAttr(0, GalleryAttribute.NumTypes, 0, null);
            CommandCollection commands = chart.Commands;
            ICommandCollection commandList = commands;
            bool ignoreDirty = commandList.IgnoreDirty;
            commandList.IgnoreDirty = true;
            // AppendImage returns a starting index, and each new command takes the next one, so
            // the third type gets that index plus 2.
            int imageIndex = commands.AppendImage(bitmap);
            // The bitmap is disposed right after appending and is not used below.
            bitmap.Dispose();
            Command galleryCommand = commandList.GetCommandFromIndex(27);
            // The new ids run consecutively from the reserved start, one per type, in type order.
            int commandId = commandList.ReserveCommands(count);
            int[] subCommands = new int[count];
            int index = 0;
            while (index < count)
            {
                Command command = new Command(commandId);
                commands.Add(command);
                command.ImageIndex = imageIndex++;
                command.Text = names[index];
                // Each id is registered with its type's position so the command can be traced back
                // to that gallery entry.
                chart.Extensions.RegisterGalleryType(commandId, galleryType, index);
                subCommands[index] = commandId;
                commandId++;
                index++;
            }
            galleryCommand.SubCommands.AddRange(subCommands);
            commandList.IgnoreDirty = ignoreDirty;
        }

        internal static void RemoveGallerySubCommand(Chart chart, int commandId)
		{
            CommandCollection commands = chart.Commands;
            ICommandCollection commandList = commands;
            bool ignoreDirty = commandList.IgnoreDirty;
            commandList.IgnoreDirty = true;
            Command galleryCommand = commandList.GetCommandFromIndex(27);
            int position = galleryCommand.SubCommands.IndexOf(commandId);
            // The id is dropped from the subcommand list only if present, but it is still removed
            // from the collection either way.
            if (position >= 0)
                galleryCommand.SubCommands.RemoveAt(position);
			commandList.Remove(commandId);
			commandList.IgnoreDirty = ignoreDirty;
		}
    }
}
