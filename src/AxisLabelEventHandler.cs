/*
 * Delegate type for handlers that receive a sender and AxisLabelEventArgs.
 */
namespace DravoTec.NetIEClient {
  public delegate void AxisLabelEventHandler(object sender, AxisLabelEventArgs e);
}
