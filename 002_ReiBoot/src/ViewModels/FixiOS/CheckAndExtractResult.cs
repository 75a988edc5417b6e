/*
 * Possible results of a firmware check and extract: success, a failed check, no device, or a
 * failed check together with no device, no space or no retries left.
 */
namespace ReiBoot.ViewModels.FixiOS
{
	public enum CheckAndExtractResult
	{
		Success,
		CheckFirmwareFailed,
		NoDevice,
		CheckFailedAndNoDevice,
		CheckFailedAndOutOfSpace,
		CheckFailedAndOutOfRetry
	}
}
