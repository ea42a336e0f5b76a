/*
 * Builds the wizard camera entries for one device, one entry per camera the camera service lists
 * for that serial number. Device info, firmware version and capabilities are each fetched once
 * from their caches and shared by all entries. Each entry gets the default credentials rather than
 * any stored ones.
 */
namespace CameraCompanion.Devices.Maintenance
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Web.FirmwareLegacy;
    using Cameras;
    using Devices.Cache;
    using Devices.Firmware;
    using Sites.Access.Password;
    using SetupWizard;

    internal class WizardCamerasCreator : IWizardCamerasCreator
    {
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IFirmwareVersionCache firmwareVersionCache;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        private readonly ICameraService cameraService;

        public WizardCamerasCreator(
            IDeviceInfoCache deviceInfoCache,
            IFirmwareVersionCache firmwareVersionCache,
            IDeviceCapabilitiesCache deviceCapabilitiesCache,
            ICameraService cameraService)
        {
            this.deviceInfoCache = deviceInfoCache;
            this.firmwareVersionCache = firmwareVersionCache;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
            this.cameraService = cameraService;
        }

        public async Task<IEnumerable<WizardCamera>> CreateWizardCamerasAsync(string serialNumber)
        {
            // Throws on a null, empty or whitespace serial number before any cache is queried.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            // All three caches are queried even when the device has no cameras, in which case an
            // empty list is returned.
            var deviceInfo = await this.deviceInfoCache.GetDeviceInfoAsync(serialNumber);
            var firmware = await this.firmwareVersionCache.GetFirmwareVersionAsync(serialNumber);
            var capabilities = await this.deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(serialNumber);
            var wizardCameras = new List<WizardCamera>();
            // A multi-sensor device yields one entry per listed camera, each keeping its own name
            // and video source index.
            foreach (var camera in this.cameraService.Cameras.Where(c => c.SerialNumber == serialNumber))
            {
                var newCamera = new WizardCamera(
                   camera.Name,
                   camera.SerialNumber,
                   new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword),
                   camera.VideoSourceIndex,
                   deviceInfo.ModelName,
                   deviceInfo.IsMultiplePortDevice,
                   deviceInfo.IsMultipleViewDevice,
                   deviceInfo.VideoSourceCount,
                   firmware.ToString(),
                   string.Empty,
                   capabilities,
                   deviceInfo.ProductType,
                   false);

                wizardCameras.Add(newCamera);
            }

            return wizardCameras;
        }
    }
}
