/*
 * Event data holding a repair progress value and the object that reported it.
 */
using System;

namespace ReiBoot.Message
{
    public class RepairProgressEventArgsV2 : EventArgs
    {
        public double Progress { get; set; }
        public object Sender { get; set; }
    }
}
