/*
 * Reads a camera's record configurations asynchronously with cancellation. It writes them back in
 * three forms: one configuration, the storage of several, or a list together with stream profile
 * update parameters.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IRecordConfigurationService
    {
        Task<IEnumerable<CameraRecordConfiguration>> GetCameraRecordConfigurationAsync(Camera camera, CancellationToken ct);

        Task SetCameraRecordConfigurationAsync(Camera camera, CameraRecordConfiguration cameraRecordConfiguration, DeviceCapabilities deviceCapabilities, bool isStorageUpdated);

        Task SetCameraRecordConfigurationStorageAsync(Camera camera, IEnumerable<CameraRecordConfiguration> cameraRecordConfigurations, DeviceCapabilities deviceCapabilities);

        /// <summary>
        /// Note the argument order: here the configuration list comes before the camera, unlike in
        /// the other setters.
        /// </summary>
        Task SetCameraRecordConfigurationsAsync(IList<CameraRecordConfiguration> recordConfigurations, Camera camera, DeviceCapabilities deviceCapabilities, UpdateStreamProfileParameters streamProfileParameters);
    }
}
