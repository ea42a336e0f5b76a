/*
 * Creates or updates a storage device entry for a serial on a recorder, or changes only its
 * password. Each call takes the site password and returns a success flag.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    internal interface INvrStorageDeviceService
    {
        Task<bool> CreateAsync(Device nvrDevice, string serial, string sitePassword, CancellationToken ct);
        Task<bool> UpdateAsync(Device nvrDevice, string serial, string sitePassword, CancellationToken ct);
        Task<bool> UpdatePasswordAsync(Device nvrDevice, string serial, string sitePassword, CancellationToken ct);
    }
}
