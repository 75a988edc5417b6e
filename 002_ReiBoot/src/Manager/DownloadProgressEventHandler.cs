/*
 * Internal handler signature for download progress, taking the sender and
 * DownloadProgressChangedEventArgs from TS.Downloader.
 */
using TS.Downloader;

namespace ReiBoot.Manager
{
	internal delegate void DownloadProgressEventHandler(object sender, DownloadProgressChangedEventArgs args);
}
