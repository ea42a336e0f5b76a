/*
 * Repairs a camera's configuration errors, then writes its recording configurations back to the
 * camera. RunAsync awaits the configuration error repairer first, and only after that calls
 * RestartRecordingStreamsAsync. That method reads the camera's record configurations, picks the
 * first continuous one and the first motion-or-custom one, and sets each again using the cached
 * device capabilities. An exception from the repair step ends the run before any recording
 * configuration is rewritten.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.ActionRules;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.Extensions;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    internal class RepairConfigurationOperation : IRepairConfigurationOperation
    {
        private readonly IConfigurationErrorRepairer configurationErrorRepairer;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;

        public RepairConfigurationOperation(IConfigurationErrorRepairer configurationErrorRepairer,
                                            IRecordConfigurationService recordConfigurationService,
                                            IDeviceCapabilitiesCache deviceCapabilitiesCache)
        {
            this.configurationErrorRepairer = configurationErrorRepairer;
            this.recordConfigurationService = recordConfigurationService;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
        }

        public string Description => string.Empty;

        public async Task RunAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            Log.Info($"Repairing configuration for camera {camera}.");
            await this.configurationErrorRepairer.RepairConfigurationErrorAsync(camera, CancellationToken.None);

            await this.RestartRecordingStreamsAsync(camera);
            
            Log.Info($"Repair done for camera {camera}.");
        }

        private async Task RestartRecordingStreamsAsync(Camera camera)
        {
            Log.Info("Restarting recording streams on camera {0}", camera.SerialNumber);
            // The result is searched twice below. If the camera has no configuration of a given
            // type, the search yields null for it.
            var configurations = (await this.recordConfigurationService.GetCameraRecordConfigurationAsync(camera, CancellationToken.None)).ToReadOnlyList();
            var continuousConfiguration = configurations.FirstOrDefault(c => c.RecordingType == RecordingType.Continuous);
            // Any configuration accepted by IsMotionOrCustomType qualifies here. If several
            // qualify, only the first is rewritten.
            var motionConfiguration = configurations.FirstOrDefault(c => c.RecordingType.IsMotionOrCustomType());
            var deviceCapabilities = await this.deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);

            // The motion or custom configuration is written before the continuous one, and a
            // missing type is skipped. Both calls pass false as the last argument.
            if (motionConfiguration != null)
            {
                await recordConfigurationService.SetCameraRecordConfigurationAsync(camera, motionConfiguration, deviceCapabilities, false);
            }

            if (continuousConfiguration != null)
            {
                await recordConfigurationService.SetCameraRecordConfigurationAsync(camera, continuousConfiguration, deviceCapabilities, false);
            }
        }
    }
}
