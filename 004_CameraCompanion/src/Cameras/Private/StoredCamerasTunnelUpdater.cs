/*
 * Keeps tunnel links on stored cameras in step with tunnel state. It reads cameras by serial
 * number from the camera list service and writes back a new link list through UpdateCameraLinks.
 * Removing tunnel info also clears the external device info in the device connection cache entry
 * for that serial number. Each loop runs over a snapshot of the cameras, so updating the service
 * while iterating is safe.
 */
namespace CameraCompanion.Cameras.Private
{
    using System.Linq;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Sites.InternetSites;
    using CameraCompanion.Sites.InternetSites.Models;

    internal class StoredCamerasTunnelUpdater : IStoredCamerasTunnelUpdater
    {
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ITunnelConfigurationHelper tunnelConfigurationHelper;
        private readonly IDeviceConnectionInfoCache connectionInfoCache;

        public StoredCamerasTunnelUpdater(ICameraListSettingService cameraListSettingService, ITunnelConfigurationHelper tunnelConfigurationHelper, IDeviceConnectionInfoCache connectionInfoCache)
        {
            this.cameraListSettingService = cameraListSettingService;
            this.tunnelConfigurationHelper = tunnelConfigurationHelper;
            this.connectionInfoCache = connectionInfoCache;
        }

        public void UpdateCameraLink(string serialNumber, TunnelInfo tunnelInfo)
        {
            foreach (var camera in cameraListSettingService.Cameras.Where(c => c.SerialNumber == serialNumber))
            {
                // The link is built again for each matching camera from the same tunnelInfo. If it
                // cannot be created, that camera keeps its current links.
                if (!this.tunnelConfigurationHelper.TryCreateDeviceLink(tunnelInfo, out var link))
                {
                    continue;
                }

                Log.Info($"Updating tunnel link for {serialNumber}: {tunnelInfo}");

                // Existing tunnel links are stripped before the new one is appended, so the old
                // tunnel link is replaced rather than added to.
                var links = tunnelConfigurationHelper.RemoveTunnelLink(camera.CameraLinks).ToList();
                links.Add(link);

                // Matching is by Id. If the camera was removed after the snapshot, this returns
                // null and nothing changes.
                this.cameraListSettingService.UpdateCameraLinks(camera, links);
            }
        }

        public async Task RemoveTunnelInfoFromCacheAsync(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            foreach (var camera in cameraListSettingService.Cameras.Where(c => c.SerialNumber == serialNumber))
            {
                Log.Info($"Removing tunnel link for {serialNumber}.");
                var links = tunnelConfigurationHelper.RemoveTunnelLink(camera.CameraLinks).ToList();
                cameraListSettingService.UpdateCameraLinks(camera, links);
            }
            
            // Runs after the stored links are updated, even when no stored camera has the serial
            // number.
            await RemoveCameraLinkFromCacheAsync(serialNumber);
        }

        private async Task RemoveCameraLinkFromCacheAsync(string serialNumber)
        {
            // Reads the cached entry, copies it with externalDeviceInfo cleared, then writes it
            // back. A concurrent write between GetAsync and AddOrUpdate would be overwritten.
            var connectionInfo = (await connectionInfoCache.GetAsync(serialNumber)).With(externalDeviceInfo: null);
            connectionInfoCache.AddOrUpdate(connectionInfo);
        }
    }
}
