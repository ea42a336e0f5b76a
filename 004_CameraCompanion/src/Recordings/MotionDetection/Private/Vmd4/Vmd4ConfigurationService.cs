/*
 * Reads and writes the VMD4 configuration of a device through the client wrapper. Every write
 * sends a whole device configuration. Get returns the profile at the camera's resolved index, and
 * Add merges one configuration into the current device configuration at that index.
 * UpdateConfigurationAsync adds defaults for cameras that lack an active entry. The resolved index
 * is source index + 1 on multi-port devices that are not multi-view, and 1 otherwise.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd4
{
    using Cameras;
    using Devices;
    using Devices.Cache;
    using MotionDetection.Vmd4;
    using SetupWizard.InstallCameras;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Wrappers.Vapix.Vmd;

    internal class Vmd4ConfigurationService : IVmd4ConfigurationService
    {
        private readonly IVmd4ClientWrapper vmd4ClientWrapper;
        private readonly IDeviceInfoCache deviceInfoCache;

        public Vmd4ConfigurationService(IVmd4ClientWrapper vmd4ClientWrapper, IDeviceInfoCache deviceInfoCache)
        {
            this.vmd4ClientWrapper = vmd4ClientWrapper;
            this.deviceInfoCache = deviceInfoCache;
        }

        /// <summary>
        /// The device configuration is fetched first, then the index is resolved. The profile whose
        /// Camera field equals that index is converted.
        /// </summary>
        public async Task<Vmd4Configuration> GetConfigurationAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            Log.Info("Getting VMD 4 application configuration from {0}", camera);

            var deviceConfiguration = await vmd4ClientWrapper.GetConfigurationAsync(camera.Device, ct);

            var vmdProfileIndex = await ResolveVideoSourceIndexAsync(camera);

            return deviceConfiguration.Profiles
                .FirstOrDefault(p => p.Camera == vmdProfileIndex)
                .ToVmd4Configuration();
        }

        /// <summary>
        /// Converts the given set into one device configuration and writes it without reading the
        /// current one, unlike AddConfigurationAsync, which merges.
        /// </summary>
        public async Task SetConfigurationsAsync(Device device, IEnumerable<Vmd4Configuration> configurationsToAdd, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(configurationsToAdd);

            var vapixVmd4Configuration = configurationsToAdd.ToVapixVmd4Configuration();

            Log.Info("Updating VMD 4 application configuration on {0}", device);

            await vmd4ClientWrapper.SetConfigurationAsync(device, vapixVmd4Configuration, ct);
        }

        /// <summary>
        /// The first entry decides the multi-view branch. An empty sequence makes First throw
        /// InvalidOperationException. Both branches run with CancellationToken.None.
        /// </summary>
        public async Task UpdateConfigurationAsync(IEnumerable<InstallCamera> camerasSameSerial)
        {
            Parameter.RequiresNotNull(camerasSameSerial);

            var installCamera = camerasSameSerial.First();
            if (installCamera.IsMultipleViewDevice)
            {
                await UpdateMultiViewCameraConfigurationAsync(installCamera.ToCamera(), CancellationToken.None);
            }
            else
            {
                await UpdateConfigurationAsync(camerasSameSerial, installCamera.ToCamera(), CancellationToken.None);
            }
        }

        /// <summary>
        /// A read-merge-write: the current configuration and the resolved index are handed to the
        /// conversion, and the merged result is written back.
        /// </summary>
        public async Task AddConfigurationAsync(Camera camera, Vmd4Configuration configurationToAdd, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(configurationToAdd);

            Log.Info("Getting VMD 4 application configuration from {0}", camera);

            var currentConfiguration = await vmd4ClientWrapper.GetConfigurationAsync(camera.Device, ct);

            var vapixVmd4Configuration = configurationToAdd.ToVapixVmd4Configuration(currentConfiguration, await ResolveVideoSourceIndexAsync(camera));

            Log.Info("Updating VMD 4 application configuration on {0}", camera);

            await vmd4ClientWrapper.SetConfigurationAsync(camera.Device, vapixVmd4Configuration, ct);
        }

        private async Task UpdateMultiViewCameraConfigurationAsync(Camera camera, CancellationToken ct)
        {
            Log.Info("Getting VMD 4 application configuration from {0}", camera.Device.SerialNumber);

            var currentConfiguration = await vmd4ClientWrapper.GetConfigurationAsync(camera.Device, ct);

            // Only the first camera entry is checked. When none exists, or it is inactive, defaults
            // are added before the configuration is written back.
            var existingCamera = currentConfiguration.Cameras.FirstOrDefault();
            // A missing entry and an inactive one are treated the same, and both get defaults at
            // the resolved index.
            if (existingCamera == null || !existingCamera.Active)
            {
                currentConfiguration = Vmd4ConfigurationHelper.AddDefaultVmd4Configuration(
                    await ResolveVideoSourceIndexAsync(camera),
                    currentConfiguration);
            }

            Log.Info("Updating VMD 4 application configuration on {0}", camera.Device.SerialNumber);

            await vmd4ClientWrapper.SetConfigurationAsync(camera.Device, currentConfiguration, ct);
        }

        /// <summary>
        /// Each helper result replaces currentConfiguration, so later cameras see earlier
        /// additions, and there is one write at the end. Example: a multi-port, non-multi-view
        /// device with source indexes 0 and 1 checks entries 1 and 2.
        /// </summary>
        private async Task UpdateConfigurationAsync(IEnumerable<InstallCamera> camerasSameSerial, Camera camera, CancellationToken ct)
        {
            Log.Info("Getting VMD 4 application configuration from {0}", camera.Device.SerialNumber);

            var currentConfiguration = await vmd4ClientWrapper.GetConfigurationAsync(camera.Device, ct);

            foreach (var installCamera in camerasSameSerial)
            {
                var index = ResolveVideoSourceIndex(installCamera);

                var existingCamera = currentConfiguration.Cameras
                    .FirstOrDefault(c => c.Id == index);

                if (existingCamera == null || !existingCamera.Active)
                {
                    currentConfiguration = Vmd4ConfigurationHelper.AddDefaultVmd4Configuration(index, currentConfiguration);
                }
            }

            Log.Info("Updating VMD 4 application configuration on {0}", camera.Device.SerialNumber);

            await vmd4ClientWrapper.SetConfigurationAsync(camera.Device, currentConfiguration, ct);
        }

        /// <summary>
        /// Device flags come from the device info cache here. The InstallCamera overload reads them
        /// from the camera itself.
        /// </summary>
        private async Task<int> ResolveVideoSourceIndexAsync(Camera camera)
        {
            var multiplePortButNotMultipleView = IsMultiplePortButNotMultipleView(await deviceInfoCache.GetDeviceInfoAsync(camera.Device));

            return GetVideoSourceIndex(camera.VideoSourceIndex, multiplePortButNotMultipleView);
        }

        private static int ResolveVideoSourceIndex(InstallCamera camera)
        {
            var multiplePortButNotMultipleView = IsMultiplePortButNotMultipleView(camera);

            return GetVideoSourceIndex(camera.VideoSourceIndex, multiplePortButNotMultipleView);
        }

        /// <summary>
        /// The result is 1-based. Example: source index 2 on a multi-port, non-multi-view device
        /// gives 3. Any other device gives 1 whatever its source index.
        /// </summary>
        private static int GetVideoSourceIndex(uint videoSourceIndex, bool multiplePortButNotMultipleView)
        {
            return multiplePortButNotMultipleView ? (int)videoSourceIndex + 1 : 1;
        }

        /// <summary>
        /// Multi-view devices are excluded, so they share index 1.
        /// </summary>
        private static bool IsMultiplePortButNotMultipleView(DeviceInfo deviceInfo)
        {
            return deviceInfo.IsMultiplePortDevice && !deviceInfo.IsMultipleViewDevice;
        }

        private static bool IsMultiplePortButNotMultipleView(InstallCamera installCamera)
        {
            return installCamera.IsMultiplePortDevice && !installCamera.IsMultipleViewDevice;
        }
    }
}
