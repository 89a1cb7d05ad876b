/*
 * Declares the command set behind menus and toolbars: commands looked up by ID or by index, push
 * and menu display, and reservation and merging of command IDs. It also covers owner-draw measure,
 * draw and render callbacks, each paired with an event. ICommandPaint draws single items for a
 * collection through its Painter property, and ICommandUI shows menus over a collection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal
{
  /// <summary>
  /// ComVisible(false) keeps this interface out of COM type libraries even when the assembly itself
  /// is COM-visible.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public interface ICommandCollection
  {
    ICommandPaint Painter
    {
      get;
      set;
    }
    /// <summary>
    /// The indexer takes a command ID, while GetCommandFromIndex takes a position;
    /// GetCommandIndexFromID converts an ID to that position.
    /// </summary>
    Command this[int commandId]
    {
      get;
    }
    bool IgnoreDirty
    {
      get;
      set;
    }

    void OnDrawItem(Graphics g, Font font, int id, int subIndex, int x, int y, int w, int h, DrawItemCmdState state, int param);
    void OnMeasureItem(MeasureItemCmdEventArgs args);
    void OnCommandEvent(CommandsEventArgs args);
    void OnCommandChange(object objSource, int nPos, int nID, int nPos2, int nID2);
    void OnRederItem(RenderItemCmdEventArgs args);
    Image LoadImage(string imageName);
    int  GetCommandIndexFromID(int id);
    Command  GetCommandFromIndex(int index);
    bool DelayedInit(bool forceIt);
    /// <summary>
    /// PushCommand has two overloads. One returns bool and can send a list event for a UI object.
    /// The other takes a point, handler and menu flags, the same parameters ShowCommandMenu takes.
    /// </summary>
    bool PushCommand(object objSource, int n, ICommand cmd, bool bSendListEvent, IUIObject uiObject);
    void PushCommand(object objSource, int n, ICommand cmd, Point pt, CommandEventHandler handler, CommandMenuFlags menuFlags);
    /// <summary>
    /// Init takes a resource set, a width, the first and last predefined command IDs, the first
    /// reserved ID, and a link host of the type the LinkHost property returns.
    /// </summary>
    void Init(System.Resources.ResourceSet resMgr, int width, int firstPredefinedId, int lastPredefinedId, int firstReservedId, ILinkHost linkHost);
    /// <summary>
    /// ProcessPush returns one int and hands back a second command number through nCmd2.
    /// </summary>
    int  ProcessPush(object objSource, int n, ICommand icmd, out int nCmd2);
    void ShowCommandMenu(ICommand cmd, int nCmd, object objSource, Point pt, CommandEventHandler handler, CommandMenuFlags flags, IUIObject uiObject);
    int  ReserveCommands(int amount);
    void ResetReserved();
    int  Merge(System.Resources.ResourceSet resMgr, int amount);
    void Remove(int id);
    int  GetGroupHead(ICommand command, out int groupOffset);

    /// <summary>
    /// Each of these events has a matching On method above: CommandEvent, CommandChange, DrawItem,
    /// MeasureItem, and RenderItem with OnRederItem.
    /// </summary>
    event CommandEventHandler CommandEvent;
    event CommandEventHandler CommandChange;
    event DrawItemCmdEventHandler DrawItem;
    event MeasureItemCmdEventHandler MeasureItem;
    event RenderItemCmdEventHandler RenderItem;

    ILinkHost LinkHost
    {
      get;
    }
    Font Font
    {
      get;
      set;
    }
    bool IsReserved(int id);
    bool Interactive
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Extends IDisposable, so an implementation can hold drawing resources released by Dispose.
  /// Paint takes the rectangle and the CommandPaint value by ref, so it can change both for the
  /// caller.
  /// </summary>
  public interface ICommandPaint : IDisposable
  {
    int ListGapText
    {
      get;
    }
    Size SizeFull
    {
      get;
    }
    Size SizeGap
    {
      get;
    }
    int SeparatorGap
    {
      get;
    }
    int SelectorBox
    {
      get;
    }
    void SyncSystem(bool menu, CommandStyles cmdStyle);
    void SetImage(Image img, int wImg, int hImg);
    void Paint(ICommandCollection cmds, IGraphicsEx gx, ref Rectangle r, CommandPaintFlags flags, ICommand cmd, HiliteFlags hiliteFlags, ref CommandPaint cmdPaint, int nCmd, int nExtra);
    void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);
    void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);

    Font Font
    {
      get;
      set;
    }
    CommandPaintStyle Style
    {
      get;
      set;
    }
  }

  /// <summary>
  /// ShowMenu takes two handlers, one for command events and one named handlerSetup, plus the same
  /// menu flags and UI object that ICommandCollection.ShowCommandMenu takes.
  /// </summary>
  public interface ICommandUI
  {
    void ShowMenu(object objSource, Point pt, ICommandCollection cmdBar, ICommand cmd, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, IUIObject uiObject);
    Font MenuFont
    {
      get;
    }
    Size MenuCheckSize
    {
      get;
    }
    bool IsClient
    {
      get;
    }
  }

  /// <summary>
  /// Both delegates follow the .NET event pattern of a sender plus an args object, and they type
  /// the MeasureItem and RenderItem events of ICommandCollection.
  /// </summary>
  public delegate void MeasureItemCmdEventHandler(object sender, MeasureItemCmdEventArgs e);

  public delegate void RenderItemCmdEventHandler(object sender, RenderItemCmdEventArgs e);
}
