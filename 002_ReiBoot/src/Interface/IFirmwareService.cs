/*
 * Contract that fetches either one FirmwareInfo or a list of them for a device type and ecid.
 */
using System.Collections.Generic;
using ReiBoot.Models;

namespace ReiBoot.Interface
{
	public interface IFirmwareService
	{
		FirmwareInfo GetFirmwareInfo(string deviceType, string ecid);

		List<FirmwareInfo> GetFirmwareInfos(string deviceType, string ecid);
	}
}
