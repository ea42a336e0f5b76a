using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// The members of CleanupStorageConfigurationService that its callers use.
    /// </summary>
    internal interface ICleanUpStorageConfigurationService
    {
        Task CleanUpNetworkShareAsync(Camera camera, string newStorageNvrSerial, CancellationToken ct);

        Task CleanUpSDCardAsync(Camera camera, string newStorageNvrSerial, CancellationToken ct);

        Task CleanUpStreamStorageAsync(Camera camera, string currentStorageSerial, CancellationToken ct);
    }
}
