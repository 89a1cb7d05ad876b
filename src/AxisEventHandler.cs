/*
 * Delegate type for handlers that receive a sender and AxisEventArgs.
 */
namespace DravoTec.NetIEClient {
  public delegate void AxisEventHandler(object sender, AxisEventArgs e);
}
