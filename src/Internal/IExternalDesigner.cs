/*
 * Declares a design-time helper bound to a component and its ComponentDesigner. It supplies
 * designer verbs and action lists built from a base list.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;

namespace DravoTec.NetIEClient.Internal
{
  public interface IExternalDesigner
  {
    DesignerVerbCollection Verbs{get;}
    IComponent Component{get;set;}
    ComponentDesigner Designer{get;set;}
    DesignerActionListCollection GetActionLists(IList baseList);
    void RefreshActionList();
  }
}
