using System;

namespace DravoTec.NetIEClient.Internal.Highlight
{
  public delegate void HighlightEventHandler(object sender, HighlightEventArgs e);

  /// <summary>
  /// The low three bits (StateMask 0x07) hold the state. Transition and GlobalChange are behavior
  /// bits above it.
  /// </summary>
  [Flags]
  public enum HighlightModes
  {
    None = 0
    ,On  = 1			// state to show highlighting state (mouse over)
    ,Dimmed = 2		// dim everything except element over the mouse (show previoius highlight)
    ,Url = 4
    ,StateMask = 0x07

    ,Transition = 0x0100	// character flag: force highlight smooth transition
    ,GlobalChange = 0x0200	// character flag: even if element under mouse has no changes(the same) -> highlight it (to make overall charof resolver mode)    
    ,Immediate = 0x10000
    ,UrlCheck = 0x20000		// on-fly request or registered first-time event
  };
}
