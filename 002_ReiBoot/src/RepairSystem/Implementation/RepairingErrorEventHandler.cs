/*
 * Handler signature for events that carry RepairingErrorEventArgs.
 */
using ReiBoot.Message;

namespace ReiBoot.RepairSystem.Implementation
{
    public delegate void RepairingErrorEventHandler(object sender, RepairingErrorEventArgs args);
}
