/*
 * Builds WizardCamera objects from three sources: a camera item view model from the add-cameras
 * step, an InstallCamera, or an existing Camera plus device details the caller supplies. Only the
 * view-model path records the camera's connection details in the shared connection info cache, as
 * a side effect of building. Only the InstallCamera path carries storage information and tilt
 * orientation. Cameras built from InstallCamera or Camera are marked as not added from another
 * site.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.AddCameras.Items;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.SetupWizard.Private
{
    internal class WizardCameraFactory : IWizardCameraFactory
    {
        /// <summary>
        /// A device with more than one video source counts as multi-port: a VideoSourceCount of 4
        /// gives isMultiplePortDevice true, and a count of 1 gives false.
        /// </summary>
        private const int OneVideoSourceCount = 1;

        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public WizardCameraFactory(IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public WizardCamera Create(ICameraItemViewModel camera)
        {
            var deviceConnectionInfo = new DeviceConnectionInfo(
                camera.SerialNumber,
                camera.ConnectionInfo.Address,
                camera.ConnectionInfo.SecurityModeInfo,
                camera.ConnectionInfo.Ipv6Address);
            // Writes the serial number, address, security mode and IPv6 address into the cache
            // before the camera is returned; the other two overloads never touch the cache.
            this.deviceConnectionInfoCache.AddOrUpdate(deviceConnectionInfo);

            return new WizardCamera(
                camera.Name,
                camera.SerialNumber,
                camera.Credentials,
                camera.VideoSourceIndex,
                camera.ModelName,
                isMultiplePortDevice: camera.VideoSourceCount > OneVideoSourceCount,
                isMultipleViewDevice: camera.IsMultipleViewDevice,
                videoSourceCount: camera.VideoSourceCount,
                firmwareVersion: camera.FirmwareVersion,
                localAddressInOriginalSite: camera.LocalAddressInOriginalSite,
                deviceCapabilities: camera.DeviceCapabilities,
                productType: camera.ProductType,
                isAddedFromOtherSite: camera.IsAddedFromOtherSite);
        }

        /// <summary>
        /// Unlike the view-model overload, multi-port comes straight from the install data instead
        /// of from the video source count. The original-site address is empty.
        /// </summary>
        public WizardCamera Create(InstallCamera installCamera)
        {
            return new WizardCamera(
                installCamera.Name,
                installCamera.SerialNumber,
                installCamera.Credentials,
                installCamera.VideoSourceIndex,
                installCamera.ModelName,
                isMultiplePortDevice: installCamera.IsMultiplePortDevice,
                isMultipleViewDevice: installCamera.IsMultipleViewDevice,
                videoSourceCount: installCamera.VideoSourceCount,
                firmwareVersion: installCamera.FirmwareVersion,
                localAddressInOriginalSite: string.Empty,
                deviceCapabilities: installCamera.DeviceCapabilities,
                productType: installCamera.ProductType,
                isAddedFromOtherSite: false)
            {
                StorageInformation = installCamera.StorageInformation,
                TiltOrientation = installCamera.TiltOrientation,
            };
        }

        /// <summary>
        /// Only the name, serial number, credentials and video source index come from the camera;
        /// every other detail comes from the arguments.
        /// </summary>
        public WizardCamera Create(
            Camera camera,
            string modelName,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            int videoSourceCount,
            string firmwareVersion,
            string localAddressInOriginalSite,
            DeviceCapabilities deviceCapabilities,
            ProductType productType)
        {
            return new WizardCamera(
                camera.Name,
                camera.SerialNumber,
                camera.Credentials,
                camera.VideoSourceIndex,
                modelName,
                isMultiplePortDevice,
                isMultipleViewDevice,
                videoSourceCount,
                firmwareVersion,
                localAddressInOriginalSite,
                deviceCapabilities,
                productType,
                isAddedFromOtherSite: false);
        }
    }
}
