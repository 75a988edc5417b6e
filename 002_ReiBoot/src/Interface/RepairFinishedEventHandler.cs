/*
 * Handler signature for IRepairSystem.RepairFinishedEvent, taking the sender and
 * RepairFinishedEventArgs.
 */
using ReiBoot.Message;

namespace ReiBoot.Interface
{
	public delegate void RepairFinishedEventHandler(object sender, RepairFinishedEventArgs args);
}
