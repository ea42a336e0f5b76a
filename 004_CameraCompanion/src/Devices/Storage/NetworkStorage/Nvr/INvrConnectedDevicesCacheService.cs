/*
 * Answers which devices belong to an NVR, looked up by NVR serial. It covers the connected
 * devices, those of several NVRs at once, the PoE-connected devices, and whether a device has a
 * share on a given NVR.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
	internal interface INvrConnectedDevicesCacheService
	{
		Task<IEnumerable<Device>> GetNvrConnectedDevicesAsync(string nvrSerialNumber);
		Task<IEnumerable<Device>> GetConnectedDevicesForNvrListAsync(IEnumerable<string> nvrSerialNumbers);
		Task<bool> HasDeviceShareOnNvrAsync(Device device, string nvrSerialNumber);
		Task<IEnumerable<Device>> GetPoEConnectedDevicesAsync(string nvrSerialNumber);
	}
}
