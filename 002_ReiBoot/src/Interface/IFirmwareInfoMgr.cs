/*
 * Contract for firmware information keyed by device type. Updating and preloading also take an
 * ecid, HasDeviceFirmwareInfo checks a device type, and CurrentDeviceFirmwareInfos exposes a list
 * of FirmwareInfo.
 */
using System.Collections.Generic;
using ReiBoot.Models;

namespace ReiBoot.Interface
{
	public interface IFirmwareInfoMgr
	{
		List<FirmwareInfo> CurrentDeviceFirmwareInfos
		{
			get;
		}

		void ChangeDevice(string deviceType);

		void UpdateFirmwareInfo(string deviceType, string ecid);

		bool HasDeviceFirmwareInfo(string deviceType);

		void PreloadFirmwareInfo(string deviceType, string ecid);
	}
}
