/*
 * Signature of the handlers that receive command events with their CommandsEventArgs.
 */
namespace DravoTec.NetIEClient.Internal
{
	public delegate void CommandEventHandler(object sender, CommandsEventArgs e);
}
