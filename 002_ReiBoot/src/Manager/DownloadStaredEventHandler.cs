/*
 * Internal handler signature for a download start notification, taking the sender and plain
 * EventArgs.
 */
using System;

namespace ReiBoot.Manager
{
	internal delegate void DownloadStaredEventHandler(object sender, EventArgs args);
}
