/*
 * Prepares recorder storage for a serial from NvrDeviceStorageInfo and returns the
 * NetworkShareInfo to use.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation
{
    public interface INvrNetworkShareInstallationService
    {
        Task<NetworkShareInfo> PrepareStorageAsync(NvrDeviceStorageInfo nvrDeviceStorageInfo, string serial, CancellationToken ct);
    }
}
