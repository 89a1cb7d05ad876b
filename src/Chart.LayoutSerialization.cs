/*
 * Reads or writes a chart's layout through persist, then rebuilds its docked bars and toolbars
 * after a load. SerializeLayout runs either in full (command collection, the four bars and the
 * whole dockable frame) or for adornments only (the four bars plus the frame's border and
 * background). During a full load, OnCreateDockableBar hands each bar read into the frame to the
 * chart's existing bar of the same type. Helpers clear one attribute code across attribute sets
 * and gather axes from panes.
 */
using System;

namespace DravoTec.NetIEClient
{
	public partial class Chart
	{
		private void SerializeLayout(bool saving, DravoTec.NetIEClient.Internal.IPersistBase persist, bool adornmentsOnly)
		{
			if (!adornmentsOnly)
			{
				CommandCollection oldCommands = this.commands;
				// Serialize serves both directions, and its result is stored back in the field,
				// which is how a load replaces this.commands.
				this.commands = (CommandCollection)persist.Serialize(null, this.commands, "CommandCollection", DravoTec.NetIEClient.Internal.ObjFlags.None);
				if (!saving && this.commands != null)
				{
					// The second argument tells EnsureCommands whether the loaded collection is a
					// different object from the one held before.
					this.EnsureCommands(true, oldCommands != this.commands, true);
				}
			}

			this.primaryToolBar = (ToolBar)persist.Serialize("ToolBar", this.primaryToolBar, "ToolBar", DravoTec.NetIEClient.Internal.ObjFlags.None);
			this.secondaryToolBar = (ToolBar)persist.Serialize("MenuBar", this.secondaryToolBar, "ToolBar", DravoTec.NetIEClient.Internal.ObjFlags.None);
			this.legendBox = (LegendBox)persist.Serialize("LegendBox", this.legendBox, "LegendBox", DravoTec.NetIEClient.Internal.ObjFlags.None);
			this.dataGrid = (DataGrid)persist.Serialize("DataGrid", this.dataGrid, "DataGrid", DravoTec.NetIEClient.Internal.ObjFlags.None);

			if (adornmentsOnly)
			{
				if (saving)
				{
					persist.Serialize("Border", this.frame.Border, null, DravoTec.NetIEClient.Internal.ObjFlags.Global);
					persist.Serialize("Background", this.frame.Background, null, DravoTec.NetIEClient.Internal.ObjFlags.Global);
				}
				else
				{
					DravoTec.NetIEClient.Internal.IAdornment adornment = (DravoTec.NetIEClient.Internal.IAdornment)persist.Serialize("Border", this.frame.Border, null, DravoTec.NetIEClient.Internal.ObjFlags.Global);
					// On load, a null result keeps the current border only when bit 1 of
					// persist.Flags is set; otherwise null clears it.
					if (adornment != null || ((int)persist.Flags & 1) == 0)
					{
						this.frame.Border = adornment;
					}

					adornment = (DravoTec.NetIEClient.Internal.IAdornment)persist.Serialize("Background", this.frame.Background, null, DravoTec.NetIEClient.Internal.ObjFlags.Global);
					// Same rule as for the border: null replaces the background only when bit 1 of
					// persist.Flags is clear.
					if (adornment != null || ((int)persist.Flags & 1) == 0)
					{
						this.frame.Background = adornment;
					}

					// After an adornments-only load, each non-null bar is shown again in the
					// frame.
					this.ShowDockableBar(this.primaryToolBar);
					this.ShowDockableBar(this.secondaryToolBar);
					this.ShowDockableBar(this.legendBox);
					this.ShowDockableBar(this.dataGrid);
				}
			}
			else
			{
				// The caller's delegate is kept so it can be put back once the frame has been
				// read.
				EventHandler previous = persist.CreateObjectDelegate;
				if (!saving)
				{
					this.UpdateControls(false);
					// XML keeps no object references: each docked bar of the frame is read into
					// the chart's own bar of its type.
					persist.CreateObjectDelegate = new EventHandler(this.OnCreateDockableBar);
				}
				this.frame = (DravoTec.NetIEClient.Internal.DockableFrame)persist.Serialize(null, this.frame, null, DravoTec.NetIEClient.Internal.ObjFlags.None);
				// Restoring the previous delegate limits the bar-matching hook to this one frame
				// read.
				persist.CreateObjectDelegate = previous;
			}

			if (!saving)
			{
				// Every load ends by rebuilding both toolbars from the commands; only the
				// secondary bar is passed true.
				this.EnsureCommands(false, false, false);
				DravoTec.NetIEClient.Internal.GalleryCommandHelper.PopulateToolBar(this.commands, this.primaryToolBar, false, this.InteractiveImage);
				DravoTec.NetIEClient.Internal.GalleryCommandHelper.PopulateToolBar(this.commands, this.secondaryToolBar, true, this.InteractiveImage);
			}
		}

		private void OnCreateDockableBar(object sender, EventArgs e)
		{
			DravoTec.NetIEClient.Internal.CreateSerializedObjectEventArgs args = (DravoTec.NetIEClient.Internal.CreateSerializedObjectEventArgs)e;
			foreach (DravoTec.NetIEClient.Internal.IDockableBar bar in new DravoTec.NetIEClient.Internal.IDockableBar[] { this.primaryToolBar, this.secondaryToolBar, this.legendBox, this.dataGrid })
			{
				// The first bar of exactly the requested type that is not yet in the frame's Bars
				// wins. If the primary toolbar is already there, a second ToolBar request gets the
				// secondary one. With no match, args.Object is left unchanged.
				if (bar != null && bar.GetType() == args.Type && !((System.Collections.IList)this.frame.Bars).Contains(bar))
				{
					args.Object = bar;
					return;
				}
			}
		}

		private void ShowDockableBar(DravoTec.NetIEClient.Internal.IDockableBar bar)
		{
			if (bar == null)
			{
				return;
			}

			if (bar.Frame != null)
			{
				// A bar that already has a frame gets its current visibility re-applied through
				// the setter; a bar without one is added.
				bar.Visible = bar.Visible;
			}
			else
			{
				this.AddDockableBar(bar);
			}
		}

		/// <summary>
		/// Returns true only when no series or point attribute sets exist and conditional
		/// attributes are null or empty.
		/// </summary>
		internal bool ResetAttribute(DravoTec.NetIEClient.Internal.AttributeCode code)
		{
			if (this.seriesAttributes != null)
			{
				this.seriesAttributes.RemoveAttributeFromAll(code);
			}
			if (this.pointAttributes != null)
			{
				this.pointAttributes.RemoveAttributeFromAll(code);
			}
			// Clears the multi flag for this code in the global attributes.
			this.globalAttributes.MultiMask &= ~(DravoTec.NetIEClient.Internal.MultiFlag)DravoTec.NetIEClient.Internal.AttributesBase.AttributeCodeToMultiFlag(code);

			if (this.pointAttributes != null || this.seriesAttributes != null)
			{
				return false;
			}
			if (this.conditionalAttributes == null)
			{
				return true;
			}
			return this.conditionalAttributes.Count == 0;
		}

		/// <summary>
		/// Axes come pane by pane in pane order, with the x axes appended last when requested, in a
		/// new array.
		/// </summary>
		internal Axis[] GetAxes(bool includeXAxes)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			foreach (Pane pane in this.panes)
			{
				arrayList.AddRange(pane.Axes);
			}
			if (includeXAxes)
			{
				arrayList.AddRange(this.xAxes);
			}
			Axis[] array = new Axis[arrayList.Count];
			arrayList.CopyTo(array);
			return array;
		}
	}
}
