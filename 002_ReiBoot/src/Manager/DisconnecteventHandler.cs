/*
 * Callback signature for device-disconnection notifications, which carry no extra event data.
 */
using System;

namespace ReiBoot.Manager
{
    public delegate void DisconnectEventHandler(object sender, EventArgs e);
}
