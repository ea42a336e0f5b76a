/*
 * Contract for finding devices attached to NVRs named by serial number: the connected devices of
 * one NVR or of several, the PoE-connected devices, and whether a given device has a share on an
 * NVR.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    internal interface INvrConnectedDevicesService
    {
        Task<IEnumerable<Device>> GetNvrConnectedDevicesAsync(string nvrSerialNumber);

        Task<IEnumerable<Device>> GetConnectedDevicesForNvrsAsync(IEnumerable<string> nvrSerialNumbers);

        Task<bool> HasDeviceShareOnNvrAsync(Device device, string nvrSerialNumber);

        Task<IEnumerable<Device>> GetPoEConnectedDevicesAsync(string nvrSerialNumber);
    }
}
