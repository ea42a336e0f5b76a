/*
 * Looks up a stored NVR entry by serial number and turns it into a DeviceConnectionInfo, using the
 * stored address and the security mode derived from the stored port.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras.Serializable;
using CameraCompanion.Devices.DeviceConnection;
using Common.Settings;
using System.Linq;

namespace CameraCompanion.Nvr.Private
{
	internal class NvrStoredSettingService : INvrStoredSettingService
	{
		private readonly INvrListSetting nvrListSetting;
		private readonly ISecurityModeService securityModeService;

		public NvrStoredSettingService(INvrListSetting nvrListSetting, ISecurityModeService securityModeService)
		{
			this.nvrListSetting = nvrListSetting;
			this.securityModeService = securityModeService;
		}

		public DeviceConnectionInfo TryGetDeviceConnectionInfo(string serial)
		{
			Parameter.RequiresNotNullOrWhiteSpace(serial);

			// The first entry with an exact serial match wins, and no match returns null rather
			// than throwing.
			var nvrEntry = nvrListSetting.Value.List.FirstOrDefault(n => n.SerialNumber == serial);
			if (nvrEntry == null)
			{
				return null;
			}

			return new DeviceConnectionInfo(
				serial,
				nvrEntry.Address,
				securityModeService.GetNvrSecurityModeInfo((int)nvrEntry.Port),
				null
			);
		}
	}
}
