/*
 * Contract to start and stop a repair. StartRepair returns a bool, and the repair is reported
 * through started, progress and finished events.
 */
using ReiBoot.Message;

namespace ReiBoot.Interface
{
	internal interface IRepairSystem
	{
		event RepairStartedEventHandler RepairStaredEvent;

		event RepairProgressEventHandler RepairProgressEvent;

		event RepairFinishedEventHandler RepairFinishedEvent;

		bool StartRepair();

		void StopRepair();
	}
}
