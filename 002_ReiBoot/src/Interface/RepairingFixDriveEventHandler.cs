/*
 * Handler signature for IRepairFlow.RepairingFixDriveEvent; it passes only plain EventArgs, with
 * no data.
 */
using System;

namespace ReiBoot.Interface
{
	public delegate void RepairingFixDriveEventHandler(object sender, EventArgs args);
}
