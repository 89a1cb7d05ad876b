/*
 * Connects a chart's command collection to the chart in both directions. Attach subscribes to the
 * collection's command, measure and draw events. Each command then passes through RouteCommand,
 * goes to a UI object or to DispatchCommand, and finally falls through to
 * DispatchPredefinedCommand for file, print, export and dialog commands. UpdateCommandStates works
 * the other way, writing checked and enabled flags onto commands from the chart's current
 * settings, one group per repaint flag. The compaction table is shared by state updates and
 * dispatch, so a compaction sub-id and its checked entry refer to the same step. Attach must run
 * first, because most members read the chart and ambient fields it sets.
 */
namespace DravoTec.NetIEClient {
    internal class ChartCommandHandler {
        /// <summary>
        /// Identifiers of the two commands this handler exposes to other code. Their values sit
        /// inside the range that RouteCommand treats as internal (FirstPredefined to
        /// LastPredefined).
        /// </summary>
        internal const CommandId PrimaryCommandId = (CommandId)29951;

        internal const CommandId SecondaryCommandId = (CommandId)29952;

        /// <summary>
        /// Set only by Attach. Most members dereference it, so none of them may run before Attach.
        /// </summary>
        private Chart chart;

        /// <summary>
        /// The same object as chart, held through its IAmbient view. It supplies global attributes,
        /// palette colors and localized strings.
        /// </summary>
        private DravoTec.NetIEClient.Internal.IAmbient ambient;

        /// <summary>
        /// Compaction amounts, indexed by the compaction sub-id. Index 0 stands for no compaction
        /// and leads to UndoCompact rather than Compact. UpdateCommandStates searches this table
        /// and DispatchCommand indexes it, so both must keep using the same array.
        /// </summary>
        private double[] compactSteps = new[]
                          {
                              0.0,
                              1.0,
                              7.0,
                              30.0,
                              90.0,
                              365.0
                          };

        /// <summary>
        /// Set outside this handler. The next executed command releases the chart highlight and
        /// clears it, so the release happens once per set.
        /// </summary>
        internal bool PendingRefresh;

        /// <summary>
        /// Degrees added to or subtracted from a 3D angle on each rotate command.
        /// </summary>
        private const int RotationStep = 15;

        internal ChartCommandHandler() { }

        /// <summary>
        /// Stores the owner twice: as Chart for chart members and as IAmbient for shared
        /// attributes. It then subscribes the command, measure and draw handlers to the owner's
        /// command collection.
        /// </summary>
        internal void Attach(Chart owner) {
            this.chart = owner;
            this.ambient = owner;
            DravoTec.NetIEClient.Internal.ICommandCollection commands = this.chart.Commands;
            commands.CommandEvent += new DravoTec.NetIEClient.Internal.CommandEventHandler(this.OnCommandEvent);
            commands.MeasureItem += new DravoTec.NetIEClient.Internal.MeasureItemCmdEventHandler(this.OnMeasureItem);
            this.HookDrawItem(commands);
        }

        /// <summary>
        /// Syncs the six grid and axis commands for one axis. Their ids are consecutive, starting
        /// at AxisGrid for Y or AxisXGrid for X. The order of the blocks below must match that id
        /// order: grid, interlaced, visible, labels, vertical labels, two levels. A collection
        /// index is always the command id minus FirstPredefined.
        /// </summary>
        internal void UpdateAxisCommands(DravoTec.NetIEClient.Internal.ICommandCollection commands, bool yAxis) {
            Axis axis;
            CommandId id;
            if (yAxis) {
                axis = this.chart.AxisY;
                id = CommandId.AxisGrid;
            }
            else {
                axis = this.chart.AxisX;
                id = CommandId.AxisXGrid;
            }

            // Every command in the block shares this one enabled state, so the whole set is greyed
            // out when the gallery type has no axes.
            bool enabled = (this.ambient.GlobalAttributes.typeProp & DravoTec.NetIEClient.Internal.GalleryProp.Axis) != 0L;
            Command command = commands.GetCommandFromIndex((int)id - (int)CommandId.FirstPredefined);
            command.Checked = axis.Grids.Major.Visible;
            command.Enabled = enabled;
            id++;
            command = commands.GetCommandFromIndex((int)id - (int)CommandId.FirstPredefined);
            command.Checked = axis.Grids.Interlaced;
            command.Enabled = enabled;
            id++;
            command = commands.GetCommandFromIndex((int)id - (int)CommandId.FirstPredefined);
            command.Checked = axis.Visible;
            command.Enabled = enabled;
            id++;
            command = commands.GetCommandFromIndex((int)id - (int)CommandId.FirstPredefined);
            command.Checked = (axis.Style & AxisStyles.HideText) == 0;
            command.Enabled = enabled;
            id++;
            command = commands.GetCommandFromIndex((int)id - (int)CommandId.FirstPredefined);
            // Counts as checked for any label angle other than 0, not just a vertical one.
            command.Checked = axis.LabelAngle != 0;
            command.Enabled = enabled;
            id++;
            command = commands.GetCommandFromIndex((int)id - (int)CommandId.FirstPredefined);
            command.Checked = (axis.Style & AxisStyles.Show2Levels) != 0;
            command.Enabled = enabled;
        }

        /// <summary>
        /// Sets Checked from the bar's visibility and returns that same value. The bar argument
        /// arrives as null when the chart does not serialize that bar.
        /// </summary>
        internal static bool UpdateDockableCommand(DravoTec.NetIEClient.Internal.ICommandCollection commands,
                               DravoTec.NetIEClient.Internal.IDockableBar bar, CommandId id) {
            Command command = commands.GetCommandFromIndex((int)id - (int)CommandId.FirstPredefined);
            bool result = DravoTec.NetIEClient.Internal.GalleryCommandHelper.IsBarVisible(bar);
            command.Checked = result;
            return result;
        }

        /// <summary>
        /// Refreshes checked and enabled states for the command groups selected by flags.
        /// GalleryCommands covers the gallery, OptionCommands general options, AxesCommands axes
        /// and compaction, and View3D the 3D view. The zoom test uses OptionCommands | View3D, so
        /// either the general or the 3D bit refreshes zoom. Nothing is done when the chart has no
        /// command collection to serialize.
        /// </summary>
        internal void UpdateCommandStates(DravoTec.NetIEClient.Internal.RepaintFlags flags) {
            if (!this.chart.ShouldSerializeCommands()) {
                return;
            }

            DravoTec.NetIEClient.Internal.ICommandCollection commands = this.chart.Commands;
            Command command = null;
            if ((flags & DravoTec.NetIEClient.Internal.RepaintFlags.GalleryCommands) != 0) {
                Gallery gallery = this.ambient.GlobalAttributes.gallery;
                // Gallery values up to 20 are resolved by the helper. Larger values are treated as
                // command ids and looked up in the collection. An unknown id gives index -1 and
                // leaves nothing checked.
                if ((int)gallery <= 20) {
                    command = DravoTec.NetIEClient.Internal.GalleryCommandHelper.GetGalleryCommand(commands, gallery);
                }
                else {
                    int index = commands.GetCommandIndexFromID((int)this.ambient.GlobalAttributes.gallery);
                    command = index == -1 ? null : commands.GetCommandFromIndex(index);
                }

                if (command != null) {
                    command.Checked = true;
                }
            }

            // Computed once because both the option block and the zoom block below read it.
            bool hasAxes = (this.ambient.GlobalAttributes.typeProp & DravoTec.NetIEClient.Internal.GalleryProp.Axis) != 0L;
            // The numbers below are hard-coded collection indices, not command ids.
            if ((flags & DravoTec.NetIEClient.Internal.RepaintFlags.OptionCommands) != 0) {
                command = commands.GetCommandFromIndex(25);
                command.Enabled = this.chart.IsChangeAllowed(AllowChanges.Fonts);
                bool allowed = this.chart.IsChangeAllowed(AllowChanges.Clipboard);
                // A single print permission enables four commands: indices 2, 3, 104 and 4.
                command = commands.GetCommandFromIndex(17);
                command.Enabled = allowed;
                allowed = this.chart.IsChangeAllowed(AllowChanges.Print);
                command = commands.GetCommandFromIndex(2);
                command.Enabled = allowed;
                command = commands.GetCommandFromIndex(3);
                command.Enabled = allowed;
                command = commands.GetCommandFromIndex(104);
                command.Enabled = allowed;
                command = commands.GetCommandFromIndex(4);
                command.Enabled = allowed;
                // The index is a base plus the current enum value, so exactly one radio-style
                // entry is checked. For example, a Stacked value of 1 checks index 62.
                // DispatchCommand casts the sub-id back to Stacked, AxesStyle or FillMode, so each
                // base and its enum must stay aligned.
                command = commands.GetCommandFromIndex(61 + (int)this.chart.AllSeries.Stacked);
                command.Checked = true;
                command = commands.GetCommandFromIndex(64 + (int)this.chart.AxesStyle);
                command.Checked = true;
                command = commands.GetCommandFromIndex(68 + (int)this.ambient.GlobalAttributes.fillMode);
                command.Checked = true;
                command = commands.GetCommandFromIndex(77);
                command.Checked = this.chart.Antialiasing;
                command = commands.GetCommandFromIndex(82);
                command.Enabled = hasAxes;
                command = commands.GetCommandFromIndex(95);
                command.Enabled = hasAxes;
                command = commands.GetCommandFromIndex(26);
                command.Checked = this.ambient.GlobalAttributes.pointLabels.visible;
                // The bar is passed only when the chart serializes it, and null otherwise.
                UpdateDockableCommand(commands, (DravoTec.NetIEClient.Internal.IDockableBar)(this.chart.ShouldSerializeToolBar()
                    ? this.chart.ToolBar
                    : null), CommandId.ToolBar);
                UpdateDockableCommand(commands, (DravoTec.NetIEClient.Internal.IDockableBar)(this.chart.ShouldSerializeMenuBar()
                    ? this.chart.MenuBar
                    : null), CommandId.MenuBar);
                UpdateDockableCommand(commands, (DravoTec.NetIEClient.Internal.IDockableBar)(this.chart.ShouldSerializeDataGrid()
                    ? this.chart.DataGrid
                    : null), CommandId.DataGrid);
                UpdateDockableCommand(commands,
                    (DravoTec.NetIEClient.Internal.IDockableBar)(this.chart.ShouldSerializeLegendBox()
                        ? this.chart.LegendBox
                        : null), CommandId.LegendBox);
                command = commands.GetCommandFromIndex(76);
                command.Enabled = this.chart.Personalize.CanRestore;
                command = commands.GetCommandFromIndex(75);
                command.Enabled = this.chart.Personalize.Enabled;
                command = commands.GetCommandFromIndex(74);
                command.Enabled = this.chart.Personalize.Enabled;
                command = commands.GetCommandFromIndex(10);
                // Title editing also needs either no titles at all or a first title that is not
                // rich text.
                command.Enabled = this.chart.IsChangeAllowed(AllowChanges.Titles) && (this.chart.Titles.Count == 0 || !this.chart.Titles[0].RichText);
                // Indices 97 and 98 are always both disabled and hidden whenever option commands
                // are refreshed.
                command = commands.GetCommandFromIndex(97);
                ((DravoTec.NetIEClient.Internal.ICommand)command).State = DravoTec.NetIEClient.Internal.CommandStates.Disabled
                    | DravoTec.NetIEClient.Internal.CommandStates.Hidden;
                command = commands.GetCommandFromIndex(98);
                ((DravoTec.NetIEClient.Internal.ICommand)command).State = DravoTec.NetIEClient.Internal.CommandStates.Disabled
                    | DravoTec.NetIEClient.Internal.CommandStates.Hidden;
            }

            if ((flags & DravoTec.NetIEClient.Internal.RepaintFlags.AxesCommands) != 0) {
                this.UpdateAxisCommands(commands, true);
                this.UpdateAxisCommands(commands, false);
                // The compaction entries are only updated when the X axis shows dates.
                if (this.chart.AxisX.LabelsFormat.IsDate) {
                    double compactedBy = this.chart.Data.CompactedBy;
                    int selected = 0;
                    // Picks the first step at least as large as the current compaction. For
                    // example, CompactedBy 10 selects index 3 (30.0) and CompactedBy 0 selects
                    // index 0. A value above 365 matches nothing and leaves index 0 selected.
                    for (int i = 0; i < this.compactSteps.Length; i++) {
                        if (this.compactSteps[i] >= compactedBy) {
                            selected = i;
                            break;
                        }
                    }

                    command = commands.GetCommandFromIndex(119 + selected);
                    command.Checked = true;
                }
            }

            if ((flags & DravoTec.NetIEClient.Internal.RepaintFlags.View3D) != 0) {
                bool view3D = this.chart.View3D.Enabled;
                command = commands.GetCommandFromIndex(5);
                command.Checked = view3D;
                // The 3D toggle stays usable only when the gallery type allows 3D and the chart
                // allows that change.
                command.Enabled = (this.ambient.GlobalAttributes.typeProp & DravoTec.NetIEClient.Internal.GalleryProp.No3D)
                                == 0L && this.chart.IsChangeAllowed(AllowChanges.View3D);
                // Rotation needs 3D on, rotation allowed, and neither No3D nor No3DView set on the
                // gallery type.
                bool canRotate = view3D
                                 && this.chart.IsChangeAllowed(AllowChanges.Rotate)
                                 && (this.ambient.GlobalAttributes.typeProp
                                     & (DravoTec.NetIEClient.Internal.GalleryProp.No3D
                                        | DravoTec.NetIEClient.Internal.GalleryProp.No3DView)) == 0L;
                command = commands.GetCommandFromIndex(81);
                command.Enabled = canRotate;
                command.Checked = this.chart.View3D.Rotated;
                // Indices 80 and 79 additionally need the view to already be rotated. Index 81,
                // the rotate toggle itself, only needs canRotate.
                canRotate &= this.chart.View3D.Rotated;
                command = commands.GetCommandFromIndex(80);
                command.Enabled = canRotate;
                command = commands.GetCommandFromIndex(79);
                command.Enabled = canRotate;
                command = commands.GetCommandFromIndex(7);
                command.Checked = this.chart.View3D.Cluster;
                // Clustering can be toggled only in 3D and only when the gallery type neither
                // forces clustering nor forbids it.
                command.Enabled = view3D && (this.ambient.GlobalAttributes.typeProp
                    & (DravoTec.NetIEClient.Internal.GalleryProp.MustCluster | DravoTec.NetIEClient.Internal.
                        GalleryProp.NoCluster)) == 0L;
            }

            if ((flags & (DravoTec.NetIEClient.Internal.RepaintFlags.OptionCommands | DravoTec.NetIEClient.Internal.RepaintFlags.View3D)) != 0) {
                command = commands.GetCommandFromIndex(8);
                // Zoom is available with axes, or when the gallery type forces zoom, but never
                // while the 3D view is rotated.
                command.Enabled = (hasAxes || (this.ambient.GlobalAttributes.typeProp
                                      & DravoTec.NetIEClient.Internal.GalleryProp.ForcesZoom) != 0L)
                          && !this.chart.View3D.Rotated;
                command.Checked = this.chart.Zoom;
            }
        }

        /// <summary>
        /// Returns true when the command was fully handled and must not be dispatched. changed
        /// starts true and is cleared only for non-execute notifications. Ids below FirstPredefined
        /// are user commands and always go to OnUserCommand. Ids from FirstPredefined to
        /// LastPredefined go to OnInternalCommand
        /// first, so a handler there can mark them handled. Personalization is applied only for
        /// commands that go on to be dispatched here.
        /// </summary>
        internal bool RouteCommand(DravoTec.NetIEClient.Internal.CommandsEventArgs args, out bool changed) {
            changed = true;
            // Non-execute notifications, such as size and count queries, return false with changed
            // cleared. OnCommandEvent therefore still dispatches them without notifying a user
            // change.
            if (args.nNotify != DravoTec.NetIEClient.Internal.CommandEventNotify.Execute) {
                changed = false;
                return false;
            }

            if (this.PendingRefresh) {
                this.chart.ReleaseHighlight(false);
                this.PendingRefresh = false;
            }

            // Ids above LastPredefined skip both callbacks and go straight to personalization and
            // dispatch.
            if (args.nID <= (int)CommandId.LastPredefined) {
                // A single event-args object carries the command id, sub-id and hit-test element
                // to whichever callback runs.
                CommandUIEventArgs commandUIEventArgs = new CommandUIEventArgs(args.nID, args.nID2,
                    (DravoTec.NetIEClient.Internal.IHitTestElement)args.uiObject);
                if (args.nID < (int)CommandId.FirstPredefined) {
                    this.chart.OnUserCommand(commandUIEventArgs);
                    return true;
                }

                this.chart.OnInternalCommand(commandUIEventArgs);
                if (commandUIEventArgs.Handled) {
                    return true;
                }
            }

            this.chart.ApplyPersonalization();
            return false;
        }

        /// <summary>
        /// Reads uiObject before routing, so the same target object is used for the decision below.
        /// </summary>
        internal void OnCommandEvent(object sender, DravoTec.NetIEClient.Internal.CommandsEventArgs args) {
            bool changed;
            DravoTec.NetIEClient.Internal.IUIObject uiObject = args.uiObject;
            if (this.RouteCommand(args, out changed)) {
                return;
            }

            // With no target object, or with the draw window as the target, the handler dispatches
            // directly. Any other object gets the command first.
            if (uiObject == null || uiObject == this.chart.DrawWindow) {
                this.DispatchCommand(sender, args, ref changed);
            }
            else {
                // Cleared so the target object must explicitly set it to let the handler dispatch
                // the command as well.
                args.bContinue = false;
                uiObject.OnCommandEvent(sender, args, ref changed);
                if (args.bContinue) {
                    this.DispatchCommand(sender, args, ref changed);
                }
            }

            // A change notice is raised only if routing and every handler involved left changed
            // true.
            if (changed) {
                this.chart.NotifyUserChanged();
            }
        }

        /// <summary>
        /// Toggles, enum choices and zoom levels are handled inline. Axis commands go to the axis
        /// objects, and any id not listed falls to DispatchPredefinedCommand. The sub-id carries
        /// the chosen item for multi-item commands.
        /// </summary>
        internal void DispatchCommand(object sender, DravoTec.NetIEClient.Internal.CommandsEventArgs args, ref bool changed) {
            CommandId id = (CommandId)args.nID;
            int subId = args.nID2;
            switch (id) {
                case CommandId.Show3D:
                    this.chart.View3D.Enabled = !this.chart.View3D.Enabled;
                    break;
                case CommandId.View3D:
                    this.chart.View3D.Rotated = !this.chart.View3D.Rotated;
                    break;
                case CommandId.Cluster:
                    this.chart.View3D.Cluster = !this.chart.View3D.Cluster;
                    break;
                case CommandId.Zoom:
                    this.chart.Zoom = !this.chart.Zoom;
                    break;
                case CommandId.Zoom100:
                    this.chart.Zoom = false;
                    break;
                case CommandId.Zoom150:
                    this.chart.ZoomToPercentage(150);
                    break;
                case CommandId.Zoom200:
                    this.chart.ZoomToPercentage(200);
                    break;
                case CommandId.Zoom400:
                    this.chart.ZoomToPercentage(400);
                    break;
                case CommandId.RotateX:
                {
                    // Skips the range between 90 and 270. Without Shift, 75 becomes 90 and the
                    // next step jumps to 270, then 285. With Shift, 270 jumps back to 90.
                    int angleX = this.chart.View3D.AngleX;
                    if (this.IsShiftPressed()) {
                        if (angleX == 270) {
                            angleX = 90;
                        }
                        else {
                            angleX -= RotationStep;
                        }
                    }
                    else {
                        if (angleX == 90) {
                            angleX = 270;
                        }
                        else {
                            angleX += RotationStep;
                        }
                    }

                    this.chart.View3D.AngleX = angleX;
                    break;
                }
                case CommandId.RotateY:
                {
                    // No wrap is applied here; the adjusted angle is handed straight to the AngleY
                    // setter.
                    int angleY = this.chart.View3D.AngleY;
                    if (this.IsShiftPressed()) {
                        angleY -= RotationStep;
                    }
                    else {
                        angleY += RotationStep;
                    }

                    this.chart.View3D.AngleY = angleY;
                    break;
                }
                case CommandId.Gallery:
                    // Gallery, Color and PaletteSelector check the notification kind, because
                    // non-execute notifications can reach this method.
                    if (args.nNotify == DravoTec.NetIEClient.Internal.CommandEventNotify.Execute) {
                        this.chart.ApplyGalleryValue(-1, subId);
                    }

                    break;
                case CommandId.Line:
                    // Line variants are gallery ids offset from CommandId.Line by the sub-item.
                    this.chart.ApplyGalleryValue(-1, (int)CommandId.Line + subId);
                    break;
                case CommandId.Color:
                    if (args.nNotify == DravoTec.NetIEClient.Internal.CommandEventNotify.Execute) {
                        this.chart.BackColor = this.ambient.GetPaletteColor(subId);
                    }

                    break;
                // A sub-id of 0 undoes compaction, and any other sub-id compacts by that table
                // entry. For example, sub-id 2 compacts by 7.0, so sub-ids must stay within the
                // six entries.
                case CommandId.CompactNone:
                    if (subId == 0) {
                        this.chart.Data.UndoCompact();
                    }
                    else {
                        this.chart.Data.Compact(this.compactSteps[subId]);
                    }

                    break;
                case CommandId.StackedNo:
                    this.chart.AllSeries.Stacked = (Stacked)subId;
                    break;
                case CommandId.AxesNone:
                    this.chart.AxesStyle = (AxesStyle)subId;
                    break;
                case CommandId.FillModeSolid:
                    this.chart.AllSeries.FillMode = (FillMode)subId;
                    break;
                case CommandId.LoadPersonalized:
                    this.chart.Personalize.Load();
                    break;
                case CommandId.SavePersonalized:
                    this.chart.Personalize.Save();
                    // Saving personalization is not reported as a user change to the chart.
                    changed = false;
                    break;
                case CommandId.RestoreDefaults:
                    this.chart.Personalize.RestoreDefault();
                    break;
                case CommandId.Antialiasing:
                    this.chart.Antialiasing = !this.chart.Antialiasing;
                    break;
                case CommandId.PaletteSelector:
                {
                    // One command serves three notifications. Execute applies the palette at the
                    // sub-id, GetSize reports a row of one cell per palette, and GetCount returns
                    // the palette count in nID2.
                    string[] paletteNames = ((DravoTec.NetIEClient.Internal.IContainerX)this.chart).PaletteNames;
                    switch (args.nNotify) {
                        case DravoTec.NetIEClient.Internal.CommandEventNotify.Execute:
                            this.chart.Palette = paletteNames[subId];
                            break;
                        case DravoTec.NetIEClient.Internal.CommandEventNotify.GetSize:
                            args.size = new System.Drawing.Size(paletteNames.Length, 1);
                            break;
                        case DravoTec.NetIEClient.Internal.CommandEventNotify.GetCount:
                            args.nID2 = paletteNames.Length;
                            break;
                    }

                    break;
                }
                case CommandId.AxisGrid:
                case CommandId.AxisInterlaced:
                case CommandId.AxisVisible:
                case CommandId.AxisShowLabels:
                case CommandId.AxisVertical:
                case CommandId.Axis2Levels:
                    ((DravoTec.NetIEClient.Internal.IUIObject)this.chart.AxisY).OnCommandEvent(sender, args, ref changed);
                    break;
                case CommandId.AxisXGrid:
                case CommandId.AxisXInterlaced:
                case CommandId.AxisXVisible:
                case CommandId.AxisXShowLabels:
                case CommandId.AxisXVertical:
                case CommandId.AxisX2Levels:
                    // Rewrites nID to the matching Y-axis id so the X axis object sees the same
                    // ids as the Y axis. For example, AxisXGrid + 2 becomes AxisGrid + 2. The
                    // rewritten id stays in args after this call.
                    args.nID = (int)id - (int)CommandId.AxisXGrid + (int)CommandId.AxisGrid;
                    ((DravoTec.NetIEClient.Internal.IUIObject)this.chart.AxisX).OnCommandEvent(sender, args, ref changed);
                    break;
                case CommandId.PointLabels:
                    this.chart.AllSeries.PointLabels.Visible = !this.chart.AllSeries.PointLabels.Visible;
                    break;
                case CommandId.ToolBar:
                    this.chart.ToolBar.Visible = !this.chart.ToolBar.Visible;
                    break;
                case CommandId.MenuBar:
                    this.chart.MenuBar.Visible = !this.chart.MenuBar.Visible;
                    break;
                case CommandId.DataGrid:
                    this.chart.DataGrid.Visible = !this.chart.DataGrid.Visible;
                    break;
                case CommandId.LegendBox:
                    this.chart.LegendBox.Visible = !this.chart.LegendBox.Visible;
                    break;
                default:
                    this.DispatchPredefinedCommand(args, ref changed);
                    break;
            }
        }

        /// <summary>
        /// Only the palette selector gets a custom size: 90 by 20 logical units, converted to
        /// screen pixels.
        /// </summary>
        internal void OnMeasureItem(object sender, DravoTec.NetIEClient.Internal.MeasureItemCmdEventArgs args) {
            CommandId id = (CommandId)args.Index;
            if (id != CommandId.PaletteSelector) {
                return;
            }

            args.ItemWidth = DravoTec.NetIEClient.Internal.ScaleInfoBase.LogicalToScreen(90);
            args.ItemHeight = DravoTec.NetIEClient.Internal.ScaleInfoBase.LogicalToScreen(20);
        }

        private void HookDrawItem(DravoTec.NetIEClient.Internal.ICommandCollection commands) {
            commands.DrawItem += new DravoTec.NetIEClient.Internal.DrawItemCmdEventHandler(this.OnDrawItem);
        }

        /// <summary>
        /// Reads the current modifier state from Windows Forms, so Shift reverses the rotation
        /// direction.
        /// </summary>
        private bool IsShiftPressed() {
            return (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != 0;
        }

        /// <summary>
        /// Handles file, print, export, dialog, title and font commands. Most of them clear
        /// changed, since they do not alter chart settings. Page setup and, when the dialog returns
        /// true, the axes options dialog leave it set. Ids that match no case are ignored.
        /// </summary>
        private void DispatchPredefinedCommand(DravoTec.NetIEClient.Internal.CommandsEventArgs args, ref bool changed) {
            CommandId id = (CommandId)args.nID;
            switch (id) {
                case CommandId.FirstPredefined:
                    this.ImportFile();
                    break;
                case CommandId.ExportFile:
                    changed = false;
                    this.ExportFile();
                    break;
                case CommandId.Print:
                    changed = false;
                    // Security failures show the localized permission message. An invalid printer
                    // shows the exception's own message.
                    try {
                        this.chart.Printer.Print();
                    }
                    catch (System.Security.SecurityException ex) {
                        this.ShowPermissionError(ex);
                    }
                    catch (System.Drawing.Printing.InvalidPrinterException ex) {
                        this.chart.ShowMessage(ex.Message, (string)null);
                    }

                    break;
                case CommandId.PrintDialog:
                    changed = false;
                    // Only security failures are caught here, unlike Print.
                    try {
                        this.chart.Printer.PrintDialog();
                    }
                    catch (System.Security.SecurityException ex) {
                        this.ShowPermissionError(ex);
                    }

                    break;
                case CommandId.PageSetup:
                    try {
                        this.chart.Printer.PageSetup();
                    }
                    catch (System.Drawing.Printing.InvalidPrinterException ex) {
                        this.chart.ShowMessage(ex.Message, (string)null);
                    }

                    break;
                case CommandId.PrintPreview:
                    changed = false;
                    try {
                        this.chart.Printer.PrintPreview();
                    }
                    catch (System.Drawing.Printing.InvalidPrinterException ex) {
                        this.chart.ShowMessage(ex.Message, (string)null);
                    }

                    break;
                case CommandId.Rotate:
                case CommandId.Options:
                    changed = false;
                    ((DravoTec.NetIEClient.Internal.IAmbient)this.chart).ShowPropertiesDialog(null, 0);
                    break;
                case CommandId.AxesOptionsDialog:
                    // The change is kept only when the dialog reports true.
                    if (!((DravoTec.NetIEClient.Internal.IAmbient)this.chart).ShowPropertiesDialog(null, 2)) {
                        changed = false;
                    }

                    break;
                case CommandId.EditTitle:
                    changed = false;
                    // Creates a title first when none exists, so index 0 is valid for the refresh.
                    if (this.chart.Titles.Count == 0) {
                        this.chart.Titles.Add(new TitleDockable());
                    }

                    this.chart.Titles[0].RefreshTitle();
                    break;
                case CommandId.ExportBitmap:
                    changed = false;
                    try {
                        this.chart.Export(FileFormat.Bitmap);
                    }
                    catch (System.Security.SecurityException ex) {
                        this.ShowPermissionError(ex);
                    }

                    break;
                case CommandId.ExportMetafile:
                    changed = false;
                    try {
                        this.chart.Export(FileFormat.Metafile);
                    }
                    catch (System.Security.SecurityException) {
                        try {
                            this.chart.Export(FileFormat.Bitmap);
                        }
                        catch (System.Security.SecurityException ex) {
                            this.ShowPermissionError(ex);
                        }
                    }

                    break;
                case CommandId.ExportData:
                    changed = false;
                    try {
                        this.chart.Export(FileFormat.Text);
                    }
                    catch (System.Security.SecurityException ex) {
                        this.ShowPermissionError(ex);
                    }

                    break;
                case CommandId.Font:
                    // The font dialog helper returns the font to assign and updates changed
                    // through the reference.
                    this.chart.Font = AdornmentPainter.HandleFontDialog(this.chart.Font, ref changed);
                    break;
            }
        }

        /// <summary>
        /// Shows the localized NoPermission string. The exception's details are not displayed.
        /// </summary>
        internal void ShowPermissionError(System.Exception error) {
            this.chart.ShowMessage(this.ambient.GetStringFromTable("NoPermission"), (string)null);
        }

        /// <summary>
        /// Owner-draw entry point. The four color commands share one swatch painter, the palette
        /// selector draws names, and other items are left to default drawing.
        /// </summary>
        internal void OnDrawItem(object sender, DravoTec.NetIEClient.Internal.DrawItemCmdEventArgs args) {
            var id = (CommandId)args.Index;
            switch (id) {
                case CommandId.ColorSelector:
                case CommandId.Color:
                case CommandId.ColorCombo:
                case CommandId.TextColor:
                    this.DrawColorItem(args, id);
                    break;
                case CommandId.PaletteSelector:
                    this.DrawPaletteNameItem(args);
                    break;
            }
        }

        /// <summary>
        /// Paints a bordered color swatch. Non-combo items are squared to the item height, then
        /// shrunk by 3 logical units on every side. If LogicalToScreen(3) is 3, a 20-pixel-high
        /// item gives a 14 by 14 swatch.
        /// </summary>
        internal void DrawColorItem(DravoTec.NetIEClient.Internal.DrawItemCmdEventArgs args, CommandId id) {
            System.Drawing.Rectangle bounds = args.Bounds;
            int subIndex = args.SubIndex;
            // A negative sub-index falls back to palette color 0.
            System.Drawing.Color paletteColor = this.ambient.GetPaletteColor(subIndex >= 0 ? subIndex : 0);
            // Resolved for every call, but only read in the combo edit branch below.
            DravoTec.NetIEClient.Internal.IUIObject uiObject = this.chart.DrawWindow.ResolveActiveObject();
            if (id != CommandId.ColorCombo) {
                bounds.Width = bounds.Height;
            }

            int inset = -DravoTec.NetIEClient.Internal.ScaleInfoBase.LogicalToScreen(3);
            bounds.Inflate(inset, inset);
            // Disabled items are filled transparent and outlined with a system color.
            bool disabled = (args.State & DravoTec.NetIEClient.Internal.DrawItemCmdState.Disabled) != 0L;
            if (disabled) {
                paletteColor = System.Drawing.Color.Transparent;
            }
            else if ((args.State & DravoTec.NetIEClient.Internal.DrawItemCmdState.ComboBoxEdit) != 0L) {
                if (id == CommandId.Color) {
                    paletteColor = (System.Drawing.Color)uiObject.GetValue(DravoTec.NetIEClient.Internal.UIValue.BackColor);
                }
                else if (id == CommandId.TextColor) {
                    paletteColor = (System.Drawing.Color)uiObject.GetValue(DravoTec.NetIEClient.Internal.UIValue.TextColor);
                }
                else if (subIndex < 0) {
                    paletteColor = System.Drawing.Color.FromArgb(args.Param);
                }
            }

            System.Drawing.Pen pen;
            if (disabled) {
                // A shared system pen is used here, which is why only the pen created in the else
                // branch is disposed.
                pen = System.Drawing.SystemPens.ControlDark;
            }
            else {
                pen = new System.Drawing.Pen(System.Drawing.SystemColors.InactiveBorder);
            }

            // The brush is created for every item and disposed once both shapes are drawn.
            System.Drawing.Brush brush = new System.Drawing.SolidBrush(paletteColor);
            args.Graphics.FillRectangle(brush, bounds);
            args.Graphics.DrawRectangle(pen, bounds);
            if (!disabled) {
                pen.Dispose();
            }

            brush.Dispose();
        }

        internal void DrawPaletteNameItem(DravoTec.NetIEClient.Internal.DrawItemCmdEventArgs args) {
            // The combo box edit area is left undrawn for palette names.
            if ((args.State & DravoTec.NetIEClient.Internal.DrawItemCmdState.ComboBoxEdit) != 0L) {
                return;
            }

            // SubIndex selects the palette name, so it must lie within the PaletteNames array.
            AdornmentPainter.DrawPaletteItem(args.Graphics, args.Bounds, ((DravoTec.NetIEClient.Internal.IContainerX)this.chart).PaletteNames[args.SubIndex],
                (args.State & DravoTec.NetIEClient.Internal.DrawItemCmdState.Selected) != 0L);
        }

        internal void ImportFile() {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = this.ambient.GetStringFromTable("ImportFilter");
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // FilterIndex is 1-based, so filter entry 1 maps to the array's default first
                // element, entry 2 to Text and entry 3 to Xml. The order of the ImportFilter
                // string's entries must match this array.
                FileFormat[] array = new FileFormat[3];
                array[1] = FileFormat.Text;
                array[2] = FileFormat.Xml;
                System.IO.Stream stream = openFileDialog.OpenFile();
                try {
                    // A failed import shows the localized read error with the exception message.
                    // Execution continues, so the stream is still closed below.
                    this.chart.Import(array[openFileDialog.FilterIndex - 1], stream);
                }
                catch (System.Exception ex) {
                    this.chart.ShowMessage(this.ambient.GetStringFromTable("ErrRead"), ex.Message);
                }

                stream.Close();
            }
        }

        internal void ExportFile() {
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = this.ambient.GetStringFromTable("ExportFilter");
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // Same 1-based mapping as import, with two more entries: filter 4 exports Bitmap
                // and filter 5 exports Metafile, in the order of the ExportFilter string.
                FileFormat[] array = new FileFormat[5];
                array[1] = FileFormat.Text;
                array[2] = FileFormat.Xml;
                array[3] = FileFormat.Bitmap;
                array[4] = FileFormat.Metafile;
                System.IO.Stream stream = saveFileDialog.OpenFile();
                try {
                    this.chart.Export(array[saveFileDialog.FilterIndex - 1], stream);
                }
                catch (System.Exception ex) {
                    // A failed export shows the localized write error and the exception message,
                    // and the stream is then closed.
                    this.chart.ShowMessage(this.ambient.GetStringFromTable("ErrWrite"), ex.Message);
                }

                stream.Close();
            }
        }
    }
}
