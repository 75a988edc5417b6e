/*
 * Three states a download can be in: still downloading, completed, or failed.
 */
using System.Net.Http;
using System.Net.NetworkInformation;

namespace ReiBoot.Helper.Network
{
	public enum DownloadStatus
	{
		Downloading,
		Completed,
		Failed
	}
}
