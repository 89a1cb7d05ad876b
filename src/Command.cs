/*
 * Represents one command: its label, image index, style, state flags, script, post-back flag and
 * child command list, and reports edits back to the CommandCollection that owns it. It can be
 * created from an id alone and attached later with Attach, or read from a record in a resource
 * stream. The setters for ImageIndex, Text, Style and GeneratePostBack go through UpdateState,
 * Enabled calls OnCommandChange directly, and Checked hands off to PushCommandData.
 * IPersistable.Serialize saves and loads the fields, and on load it re-links the child list to the
 * owner.
 */
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient 
{
	public sealed class Command : ICommand, IPersistable 
	{
		string label;
		int picture;

		int id;

		CommandStates state;

		CommandStyles style;
		SubCommandCollection subCommands;

		int position;
		CommandCollection commands;

		int parentIndex;

		string script;
		bool generatePostBack;

		public Command(int id) 
		{
			this.id = id;
		}

		internal Command(CommandCollection commands, int position, int id) 
		{
			this.commands = commands;
			this.position = position;
			this.id = id;
		}

		internal Command(CommandCollection commands) 
		{
			this.commands = commands;
		}

		/// <summary>
		/// Reads a record of four Int32 values (picture, style, child offset, child count) starting
		/// at 4 + parentI * 16; for example, parentI 2 starts at byte 36. The command's id becomes
		/// the base id plus parentI.
		/// </summary>
		internal Command(CommandCollection commands, ref ResourceStreamInfo buf, int position, int parentI, int id, int pictureOfs) 
		{
			this.commands = commands;
			this.position = position;
			this.id = id + parentI;

			buf.Stream.Position = 4 + parentI * 4 * 4;

			picture = buf.Reader.ReadInt32();
            // -1 means no picture and is kept as -1; any other index is shifted by pictureOfs.
            if (picture != -1)
                picture += pictureOfs;

			style = (CommandStyles)buf.Reader.ReadInt32();
			int childOffset = buf.Reader.ReadInt32();
			int childCommandCount = buf.Reader.ReadInt32();

			if (childCommandCount != 0) 
			{
				// For a SelectorChild the count field is stored as the parent index, not used as a
				// child count. A positive count reads that many child ids from childOffset and
				// adds the base id parameter to each one, leaving -1 entries as -1. A negative
				// count makes the child list virtual with -count entries.
				if ((style & CommandStyles.SelectorChild) != CommandStyles.None) 
					parentIndex = childCommandCount;
				else if (childCommandCount >= 0) 
				{
					SubCommandCollection coll = SubCommands;
					buf.Stream.Position = childOffset;
					for (int i = 0; i < childCommandCount; i++) 
					{
						int cmdChildId = buf.Reader.ReadInt32();
						if (cmdChildId != -1)
							coll.SetItem(i, cmdChildId+id);
						else
							coll.SetItem(i, cmdChildId);
					}
				}
				else
					SubCommands.ResetVirtual(-childCommandCount);
			}

			// The label is the resource string whose key is parentI formatted with the
			// collection's culture.
			label = buf.Resources.GetString(parentI.ToString(commands.Culture));
		}

		void IPersistable.Serialize(bool storing, IPersistBase serializer) 
		{
			// Pos is handled first; when it is zero or negative no other field is written, or read
			// on load, so those fields keep their current values.
			serializer.Serialize("Pos", ref position, 0);

			if (position <= 0)
				return;

			serializer.Serialize("ID", ref id, 0);

			serializer.Serialize("Text", ref label);

			serializer.Serialize("Picture", ref picture, 0);

			serializer.Serialize("Script", ref script);

			state = (CommandStates)serializer.Serialize("State", state, CommandStates.None);

			style = (CommandStyles)serializer.Serialize("Style", style, CommandStyles.None);

			subCommands = (SubCommandCollection)serializer.Serialize("SubCommands", subCommands, "SubCommandCollection", ObjFlags.None);

			// GeneratePostBack exists only in data with file version 2 or later.
			if (serializer.FileVersion >= 2)
				serializer.Serialize("GeneratePostBack", ref generatePostBack, false);

			// The owner and parent id are not part of the saved child list, so they are set again
			// after loading.
			if (!storing && subCommands != null) 
			{
				subCommands.Commands = commands;
				subCommands.CommandId = id;
			}
		}

		/// <summary>
		/// Attach sets the position and owner before UpdateState, because UpdateState does nothing
		/// without an owner. A command that is already checked is pushed to the collection.
		/// </summary>
		internal void Attach(CommandCollection commands, int index) 
		{
			this.position = index;
			this.commands = commands;
			UpdateState(CommandStates.None);
			int done;
			if (this.Checked) 
			{
				this.commands.PushCommandData(null, position, this, out done);
			}
		}

		/// <summary>
		/// The added flags and Dirty are set only when an owner exists and CheckCommandChanged
		/// reports this id as changed.
		/// </summary>
		internal void UpdateState(CommandStates addedState) 
		{
			if (commands == null) return;

			if (commands.CheckCommandChanged(id)) 
				state |= addedState | CommandStates.Dirty;
		}

		internal CommandStates State
		{
			get { return state; }
			set { state = value; }
		}

		internal int Position
		{
			get { return position; }
		}

		#region ICommand
		CommandStates ICommand.State 
		{
			set 
			{
				state = value;
			}
			get 
			{
				return state;
			}
		}

		DravoTec.NetIEClient.Internal.ISubCommandList ICommand.SubCommands
		{
			get { return subCommands; }
		}
 
		DravoTec.NetIEClient.Internal.ICommandCollection ICommand.Commands 
		{
			get { return commands; }
		}

		int ICommand.ParentIndex 
		{
			set 
			{
				parentIndex = value;
			}
			get 
			{
				return parentIndex;
			 }
		}
		int ICommand.Position 
		{
			get 
			{
				return position;
			 }
		}

		int ICommand.ImageIndex 
		{
			set 
			{
				picture = value;
			}
			get 
			{
				return picture;
			}
		}
		string ICommand.Text 
		{
			set 
			{
				label = value;
			}
			get
			{
				return label;
			}
		}
		#endregion

		public override string ToString()
		{
			return label;
		}
		public bool Enabled 
		{
			get 
			{
				// Enabled is stored as the inverse Disabled flag. The setter notifies the owner
				// only when the flag actually changes.
				return (state & CommandStates.Disabled) == 0;
			}
			set 
			{
				if (value) 
				{
					if ((state & CommandStates.Disabled) != 0) 
					{
						state &= ~CommandStates.Disabled;
						if (commands != null) 
							((ICommandCollection)commands).OnCommandChange(this, position, id, -1, -1);
					}
				} 
				else 
				{
					if ((state & CommandStates.Disabled) == 0) 
					{
						state |= CommandStates.Disabled;
						if (commands != null) 
							((ICommandCollection)commands).OnCommandChange(this, position, id, -1, -1);
					}
				}
			}
		}
		
		public bool Checked
		{
			get 
			{
				return (state & CommandStates.Checked) != 0; 
			}
			// The setter does not touch state itself. It calls PushCommandData only when the
			// requested value differs from the current flag and an owner exists.
			set 
			{
				if (value) 
				{
					if ((state & CommandStates.Checked) == 0) 
					{
						if (commands != null) 
						{
							int result;
							commands.PushCommandData(null, position, this, out result);
						}
					}
				} 
				else 
				{
					if ((state & CommandStates.Checked) != 0)
					{
						if (commands != null) 
						{
							int result;
							commands.PushCommandData(null, position, this, out result);
						}
					}
				}
			}
		}
		public int ID 
		{
			get
			{
				return id;
			}
		}
				
		public int ImageIndex 
		{
			get 
			{
				return picture;
			}
			set 
			{
				picture = value;
				UpdateState(CommandStates.None);
			}
		}

		public string Text 
		{
			get 
			{
				return label;
			}
			set 
			{
				label = value;
				UpdateState(CommandStates.None);
			}
		}

		public CommandStyles Style 
		{
			get 
			{
				return style;
			}
			set 
			{
				style = value;
				UpdateState(CommandStates.None);
			}
		}

		public SubCommandCollection SubCommands 
		{
			// Created on first use with the current id and owner, so reading it before Attach
			// leaves the list without an owner.
			get 
			{
				if (subCommands == null) 
					subCommands = new SubCommandCollection(id, commands);
				return subCommands;
			}
		}

		public bool Predefined 
		{
			get 
			{
				// True when there is no owner, or when the owner's IsInRange accepts this id.
				return commands == null || commands.IsInRange(id);
			}
		}

		public string Script
		{
			get { return script; }
			set { script = value; }
		}
		
		public bool GeneratePostBack 
		{
			get 
			{
				return generatePostBack; 
			}
			set 
			{
				generatePostBack = value;
				UpdateState(CommandStates.None);
			}
		}
	}
}
