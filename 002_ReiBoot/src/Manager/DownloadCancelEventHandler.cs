/*
 * Internal handler signature for a download cancel notification, taking the sender and plain
 * EventArgs.
 */
using System;

namespace ReiBoot.Manager
{
	internal delegate void DownloadCancelEventHandler(object sender, EventArgs args);
}
