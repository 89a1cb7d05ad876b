/*
 * Binds one toolbar slot to a command, identified by id. Without a toolbar, the CommandId setter
 * only keeps the raw id in m_commandIndex; when a ToolBar is assigned, the setter resolves that id
 * through the toolbar's command collection into an index and a command. Serialize stores the
 * resolved id and, on load, runs it through the same setter.
 */
namespace DravoTec.NetIEClient
{
  using System.Drawing;
  using DravoTec.NetIEClient.Internal;

  public sealed class ToolBarItem : IPersistable
  {
    private ToolBar m_toolBar;
    private int m_commandIndex;
    private ICommand m_command;

    public ToolBarItem() {
    }

    public ToolBarItem(int commandId) {
      m_commandIndex = commandId;
    }

    public ToolBarItem(CommandId commandId)
      : this((int)commandId) {
    }

    internal ToolBarItem(ToolBar toolBar) {
      m_toolBar = toolBar;
    }

    internal ToolBarItem(ToolBar toolBar, int commandId)
      : this(toolBar) {
      CommandId = commandId;
    }

    void IPersistable.Serialize(bool isStoring, IPersistBase storage) {
      int commandId = 0;
      if (isStoring)
        commandId = (m_command != null) ? m_command.ID : -1;
      storage.Serialize("Cmd", ref commandId, 0);
      if (!isStoring)
        CommandId = commandId;
    }

    internal int CommandIndex {
      get {
        return m_commandIndex;
      }
    }

    internal ICommand Command {
      get {
        return m_command;
      }
    }

    internal ToolBar ToolBar {
      get {
        return m_toolBar;
      }

      set {
        if (m_toolBar != value) {
          m_toolBar = value;
          // Re-resolves the pending id against the new toolbar's commands. If the id was already
          // resolved, m_commandIndex now holds an index, so the resolved command's id is used.
          CommandId = (m_command != null) ? m_command.ID : m_commandIndex;
        }
      }
    }

    public int CommandId {
      get {
        // An id kept before any toolbar was attached still reads back as -1.
        return (m_command != null) ? m_command.ID : -1;
      }
      set {
        // -1 clears the binding whether or not a toolbar is attached.
        if (value == -1) {
          m_commandIndex = -1;
          m_command = null;
        } else if (m_toolBar != null) {
          ICommandCollection commands = ((IToolBar)m_toolBar).Commands;
          m_commandIndex = commands.GetCommandIndexFromID(value);
          m_command = commands.GetCommandFromIndex(m_commandIndex);
          // For selector commands, the toolbar's image is synced to the sub-command state: a
          // virtual list selects its first entry, and otherwise each checked sub-command updates
          // the image with its position, so the last checked one wins.
          if (m_command != null && (m_command.Style & CommandStyles.Selector) != 0) {
            ISubCommandList subCommands = m_command.SubCommands;
            m_toolBar.RequestRefresh();
            if ((m_command.Style & CommandStyles.VirtualList) != 0)
              subCommands.SelectedIndex = 0;
            else {
              int count = subCommands.Count;
              for (int i = 0; i < count; ++i)
                if (commands[subCommands[i]].Checked)
                  m_toolBar.UpdateCommandImage(m_command, i);
            }
          }
          m_toolBar.Repaint();
        } else {
          // The raw id is parked here until the ToolBar setter resolves it.
          m_commandIndex = value;
        }
      }
    }

    internal Rectangle bounds;
  }
}
