/*
 * Handler signature for IRepairSystem.RepairStaredEvent; it passes only plain EventArgs, with no
 * data.
 */
using System;

namespace ReiBoot.Interface
{
	public delegate void RepairStartedEventHandler(object sender, EventArgs args);
}
