/*
 * Handler signature for IRepairFlow.RepairingErrorEvent, taking the sender and
 * RepairingErrorEventArgs.
 */
using ReiBoot.Message;

namespace ReiBoot.Interface
{
	public delegate void RepairingErrorEventHandler(object sender, RepairingErrorEventArgs args);
}
