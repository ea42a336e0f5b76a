/*
 * Refreshes all cached configuration for every camera of a device, running the refreshes side by
 * side.
 */
namespace CameraCompanion.Devices.Refresh.Private
{
    using System.Linq;
    using System.Threading.Tasks;

    using Cameras;

    using Configuration.ConfigurationTasks;
    using Configuration.Operations;

    internal class DeviceRefreshOperation : IDeviceRefreshOperation
    {
        private readonly ICameraService cameraService;
        private readonly ICameraConfigurationService cameraConfigurationService;

        public DeviceRefreshOperation(ICameraService cameraService, ICameraConfigurationService cameraConfigurationService)
        {
            this.cameraService = cameraService;
            this.cameraConfigurationService = cameraConfigurationService;
        }

        /// <summary>
        /// Empty description for this operation.
        /// </summary>
        public string Description => string.Empty;

        /// <summary>
        /// Starts one refresh per camera as Task.WhenAll enumerates the sequence, and completes
        /// when all of them do. A device with no cameras completes at once, and any failed refresh
        /// faults the returned task.
        /// </summary>
        public Task RunAsync(Device device)
        {
            var tasks = cameraService
                .GetCamerasForDevice(device)
                .Select(RefreshCachesForCameraAsync);

            return Task.WhenAll(tasks);
        }

        private Task RefreshCachesForCameraAsync(Camera camera)
        {
            // forceRefreshAllCaches also reloads service data, not just configuration.
            return cameraConfigurationService.RefreshCameraConfigurationAsync(camera, forceRefreshAllCaches: true);
        }
    }
}
