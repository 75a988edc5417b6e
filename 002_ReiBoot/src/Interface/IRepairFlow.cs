/*
 * Extends IRepairSystem with interrupt, error and fix-drive events. It also adds ContinueRepair,
 * which takes the caller's bool decision.
 */
namespace ReiBoot.Interface
{
	internal interface IRepairFlow : IRepairSystem
	{
		event RepairInterruptEventHandler RepairInterrupEvent;

		event RepairingErrorEventHandler RepairingErrorEvent;

		event RepairingFixDriveEventHandler RepairingFixDriveEvent;

		void ContinueRepair(bool isContinue);
	}
}
