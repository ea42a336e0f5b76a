/*
 * Reads a device's NTP settings and sets its NTP server address; the set call returns a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
	internal interface IDeviceNtpService
	{
		Task<DeviceNtpConfig> GetNtpSettingsAsync(Device device, CancellationToken ct);
		Task<bool> SetNtpServerAsync(Device device, string address, CancellationToken ct);
	}
}
