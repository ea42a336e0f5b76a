/*
 * Cached queries about devices related to recorders, keyed by recorder serial: affected, connected
 * and directly connected devices, plus checks for shares and direct connections.
 * GetConnectedDevicesForNvrListAsync takes several serials and returns one flat sequence.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrRelatedDevicesCacheService
    {
        Task<IEnumerable<Device>> GetAffectedDevicesAsync(string nvrSerialNumber);

        Task<IEnumerable<Device>> GetConnectedDevicesForNvrListAsync(IEnumerable<string> nvrSerialNumbers);
        Task<IEnumerable<Device>> GetConnectedDevicesAsync(string nvrSerialNumber);

        Task<IEnumerable<Device>> GetDirectlyConnectedDevicesAsync(string nvrSerialNumber);

        Task<bool> HasDeviceShareOnNvrAsync(Device device, string nvrSerialNumber);

        /// <summary>
        /// The result is the subset of the devices with a share on the recorder.
        /// </summary>
        Task<IEnumerable<Device>> FilterDevicesWithShareOnNvrAsync(IEnumerable<Device> devices, string nvrSerialNumber);

        /// <summary>
        /// Works on serial numbers only, not on Device objects.
        /// </summary>
        Task<bool> IsDirectlyConnectedAsync(string serialNumber, string nvrSerialNumber);
    }
}
