/*
 * Registers new devices with the current site, then pushes the site out through the internet sync
 * service. Both entry points follow the same order: store the device settings, mark the devices'
 * certificates as trusted for the site, then await site synchronization. A batch add turns addable
 * cameras into stored cameras through the camera list composer and lets the caller choose whether
 * to increment the local site. A single non-camera add looks up connection details in the
 * connection info cache and always increments.
 */
using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.InternetSites;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.Private
{
    internal class AddDeviceToSiteService : IAddDeviceToSiteService
    {
        private readonly ICameraService cameraService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly ICameraListComposer cameraListComposer;
        private readonly ICertificateListSettingsService certificateListSettingsService;

        public AddDeviceToSiteService(
            ICameraService cameraService,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IInternetSiteSyncService internetSiteSyncService,
            ICameraListComposer cameraListComposer,
            ICertificateListSettingsService certificateListSettingsService)
        {
            this.cameraService = cameraService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.internetSiteSyncService = internetSiteSyncService;
            this.cameraListComposer = cameraListComposer;
            this.certificateListSettingsService = certificateListSettingsService;
        }

        public async Task AddDevicesAsync(IEnumerable<AddableCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices, bool incrementLocalSite)
        {
            Parameter.RequiresNotNull(cameras);
            Parameter.RequiresNotNull(nonCameraDevices);

            this.nonCameraDeviceSettingService.AddOrUpdate(nonCameraDevices);
            // This calls the AddableCamera overload of DecomposeCameraList. It returns stored
            // cameras synchronously and uses each camera's own connection info, not the cache.
            this.cameraService.AddRange(cameraListComposer.DecomposeCameraList(cameras));

            // Union drops repeated serial numbers, so a device listed twice, or as both a camera
            // and a non-camera device, gets one certificate entry. For example, cameras A, B and
            // devices B, C yield A, B, C.
            var serialNumbers = cameras.Select(c => c.SerialNumber).Union(nonCameraDevices.Select(d => d.SerialNumber));
            this.certificateListSettingsService.AddTrustedCertificatesToSite(serialNumbers);

            await SynchronizeCurrentSiteAsync(incrementLocalSite);
        }

        public async Task AddNonCameraDeviceAsync(string serialNumber, string name, ProductType productType)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            // Only the serial number and product type are checked, so the name may be null or
            // empty.
            Parameter.Requires(IsNonCameraDevice(productType));

            // Connection details come from the cache by serial number, not from the caller, so the
            // device's info must already be in the cache.
            var connectionInfo = await this.deviceConnectionInfoCache.GetAsync(serialNumber);
            var nonCameraDevice = new NonCameraDevice(name, connectionInfo, productType);
            this.nonCameraDeviceSettingService.AddOrUpdate(new[] { nonCameraDevice });

            this.certificateListSettingsService.AddTrustedCertificatesToSite(new[] { serialNumber });

            await SynchronizeCurrentSiteAsync(incrementLocalSite: true);
        }

        private async Task SynchronizeCurrentSiteAsync(bool incrementLocalSite)
        {
            // No cancellation token is passed, so the sync cannot be cancelled through this
            // service once it starts.
            await this.internetSiteSyncService.SynchronizeCurrentSiteAsync(incrementLocalSite, System.Threading.CancellationToken.None);
        }

        private static bool IsNonCameraDevice(ProductType productType)
        {
            // Camera and DoorStation count as cameras and are rejected by the caller's Requires
            // check. Every other product type is accepted as a non-camera device.
            return productType != ProductType.Camera && productType != ProductType.DoorStation;
        }
    }
}
