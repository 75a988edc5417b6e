/*
 * Handler signature for a mode change, taking the sender and a DeviceModeEventArg.
 */
namespace ReiBoot.Manager
{
	public delegate void ModeChangeEventHandler(object sender, DeviceModeEventArg e);
}
