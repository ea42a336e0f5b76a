/*
 * Prepares a device for IPv6 storage. One method returns a NetworkShareInfo for IPv6 use, and the
 * other enables IPv6 and waits, reporting success as a bool.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage
{
    public interface IIpv6DeviceStorageService
    {
        Task<NetworkShareInfo> PrepareDeviceAndCreateIpv6NetworkShareInfoAsync(Device device, NetworkShareInfo networkShareInfo, CancellationToken ct);
        Task<bool> EnableIpv6AndWaitForDeviceAsync(Device device, CancellationToken ct);
    }
}
