/*
 * Re-applies a camera's enabled record configurations one after another: it reads the
 * configurations and the camera's capabilities, then writes each enabled configuration back as it
 * was read.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.Cache;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class RecordingsRestarter : IRecordingsRestarter
    {
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;

        public RecordingsRestarter(
            IRecordConfigurationService recordConfigurationService,
            IDeviceCapabilitiesCache deviceCapabilitiesCache)
        {
            this.recordConfigurationService = recordConfigurationService;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
        }

        /// <summary>
        /// The cancellation token reaches only the configuration read; the capability lookup and
        /// the writes do not receive it.
        /// </summary>
        public async Task RestartRecordingsAsync(Camera camera, CancellationToken ct)
        {
            IEnumerable<CameraRecordConfiguration> cameraRecordConfigurations = await recordConfigurationService.GetCameraRecordConfigurationAsync(camera, ct);
            var deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);

            foreach (var recordConfiguration in cameraRecordConfigurations)
            {
                // Disabled configurations are skipped and not written at all.
                if (recordConfiguration.IsEnabled)
                {
                    await recordConfigurationService.SetCameraRecordConfigurationAsync(camera, recordConfiguration, deviceCapabilities, false);
                }
            }
        }
    }
}
