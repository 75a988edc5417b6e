/*
 * Handler signature for events that carry RepairInterrupEventArgs.
 */
using ReiBoot.Message;

namespace ReiBoot.RepairSystem.Implementation
{
    public delegate void RepairInterruptEventHandler(object sender, RepairInterrupEventArgs args);
}
