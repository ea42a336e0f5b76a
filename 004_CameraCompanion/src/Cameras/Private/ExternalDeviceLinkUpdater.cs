/*
 * Keeps the external device link of stored cameras and the cached connection info in step with a
 * device's external device info. Every public method picks the stored cameras whose SerialNumber
 * matches, and that filter may match several cameras or none. It writes each new link list back
 * through the camera list setting service. The two removal methods then clear the external device
 * info from the connection info cache for that serial, after the stored links have been changed.
 */
using System.Linq;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Cameras.Private
{
    internal class ExternalDeviceLinkUpdater : IExternalDeviceLinkUpdater
    {
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper;
        private readonly IDeviceConnectionInfoCache connectionInfoCache;

        public ExternalDeviceLinkUpdater(
            ICameraListSettingService cameraListSettingService,
            IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper,
            IDeviceConnectionInfoCache connectionInfoCache)
        {
            this.cameraListSettingService = cameraListSettingService;
            this.externalDeviceConfigurationHelper = externalDeviceConfigurationHelper;
            this.connectionInfoCache = connectionInfoCache;
        }

        /// <summary>
        /// Replaces the external link of each matching camera. The result of
        /// RemoveExternalDeviceLink is materialised with ToList so the new link can be appended,
        /// and the whole list is stored. If TryCreateDeviceLink fails, that camera's links stay as
        /// they were. If no camera matches, nothing is written or logged, and the connection info
        /// cache is not touched here.
        /// </summary>
        public void UpdateCameraLink(string serialNumber, IExternalDeviceInfo externalDeviceInfo)
        {
            foreach (var storedCamera in cameraListSettingService.Cameras.Where(c => c.SerialNumber == serialNumber))
            {
                if (externalDeviceConfigurationHelper.TryCreateDeviceLink(externalDeviceInfo, out var cameraLink))
                {
                    Log.Info($"Updating external device link for {serialNumber}: {externalDeviceInfo}");
                    var links = externalDeviceConfigurationHelper.RemoveExternalDeviceLink(storedCamera.CameraLinks).ToList();
                    links.Add(cameraLink);
                    cameraListSettingService.UpdateCameraLinks(storedCamera, links);
                }
            }
        }

        public async Task RemoveTunnelInfoFromCacheAsync(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            // Keeps every link that RemoveExternalDeviceLink returns, unlike
            // RemoveAllExternalDeviceInfoAsync, which drops all of a camera's links.
            foreach (var storedCamera in cameraListSettingService.Cameras.Where(c => c.SerialNumber == serialNumber))
            {
                Log.Info($"Removing tunnel link for {serialNumber}.");
                var links = externalDeviceConfigurationHelper.RemoveExternalDeviceLink(storedCamera.CameraLinks).ToList();

                cameraListSettingService.UpdateCameraLinks(storedCamera, links);
            }

            // Runs even when no stored camera matched, so the cache entry is cleared in either
            // case.
            await RemoveCameraLinkFromCacheAsync(serialNumber);
        }

        public async Task RemoveAllExternalDeviceInfoAsync(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            foreach (var storedCamera in cameraListSettingService.Cameras.Where(c => c.SerialNumber == serialNumber))
            {
                Log.Info($"Removing external device link for {serialNumber}.");
                cameraListSettingService.RemoveCameraLinks(storedCamera);
            }

            await RemoveCameraLinkFromCacheAsync(serialNumber);
        }

        /// <summary>
        /// Reads the cached entry for the serial, copies it through With with the external device
        /// info set to null, and stores that copy with AddOrUpdate.
        /// </summary>
        private async Task RemoveCameraLinkFromCacheAsync(string serialNumber)
        {
            var deviceCacheInfo = await connectionInfoCache.GetAsync(serialNumber);

            var connectionInfoToStore = deviceCacheInfo
                .With(externalDeviceInfo: null);

            connectionInfoCache.AddOrUpdate(connectionInfoToStore);
    } 
}
}
