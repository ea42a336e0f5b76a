/*
 * Reads a camera's storage configurations and writes one back. The setter returns a
 * StorageConfiguration instead of nothing.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage
{
    public interface IStorageConfigurationService
    {
        Task<IList<StorageConfiguration>> RetrieveStorageConfigurationsAsync(Camera camera, CancellationToken ct);
        Task<StorageConfiguration> SetStorageConfigurationAsync(StorageConfiguration configuration, Camera camera, CancellationToken ct);
    }
}
