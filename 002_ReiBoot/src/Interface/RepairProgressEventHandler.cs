/*
 * Handler signature for IRepairSystem.RepairProgressEvent, taking the sender and
 * RepairProgressEventArgs.
 */
using ReiBoot.Message;

namespace ReiBoot.Interface
{
	public delegate void RepairProgressEventHandler(object sender, RepairProgressEventArgs args);
}
