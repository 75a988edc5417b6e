/*
 * Handler signature for IRepairFlow.RepairInterrupEvent, taking the sender and
 * RepairInterrupEventArgs.
 */
using ReiBoot.Message;

namespace ReiBoot.Interface
{
	public delegate void RepairInterruptEventHandler(object sender, RepairInterrupEventArgs args);
}
