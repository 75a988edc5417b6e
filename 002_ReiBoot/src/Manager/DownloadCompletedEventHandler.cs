/*
 * Internal handler signature for download completion, taking the sender and
 * DownloadCompletedEventArgs from ReiBoot.Message.
 */
using ReiBoot.Message;

namespace ReiBoot.Manager
{
	internal delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedEventArgs args);
}
