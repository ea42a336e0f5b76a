/*
 * Installs and removes the camera and NVR configuration needed for stream storage recording.
 * InstallAsync runs its steps in a fixed sequence: NTP and NVR event setup for tunneled devices
 * only, a default VMD lite configuration, stream profiles, action rules through the action rules
 * configuration service, and finally an NVR quota update whose failure throws. Each step differs
 * in how it fails. VMD lite errors are logged and skipped, while stream profile and action rule
 * VAPIX errors are logged and rethrown. CleanupAsync works against the recorded video provider
 * device found by the camera serial number: it disables events, removes action rules and removes
 * stream profiles, and it ends early but quietly when contact is lost.
 */
namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.ActionRules;
    using Cameras;
    using DeviceConnection;
    using Devices.ActionRules;
    using Devices.Storage.NetworkStorage.Nvr;
    using Devices.Storage.NetworkStorage.Nvr.Events;
    using Devices.Storage.NetworkStorage.Nvr.Storage;
    using Devices.TimeSettings;
    using Devices.TimeSettings.Private.Ntp;
    using Media.StreamProfiles;
    using Recordings.MotionDetection.VmdLite;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Recordings.RecordedVideoProvider;

    internal class StreamStorageInstallationService : IStreamStorageInstallationService
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IVmdLiteConfigurationService vmdLiteConfigurationService;
        private readonly IActionRuleService actionRuleService;
        private readonly IStreamProfilesConfigurationService streamProfilesConfigurationService;
        private readonly IStreamStorageActionRulesConfigurationService streamStorageActionRulesConfigurationService;
        private readonly INvrEventConfigurationService nvrEventConfigurationService;
        private readonly IDeviceNtpConfigurationService deviceNtpConfigurationService;
        private readonly INvrQuotaService nvrQuotaService;
        private readonly INtpServerSetting ntpServerSetting;
        private readonly IDeviceFactory deviceFactory;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;


        public StreamStorageInstallationService(
            IDeviceConnectionInfoCache deviceConnectionInfoCache, 
            IVmdLiteConfigurationService vmdLiteConfigurationService, 
            IActionRuleService actionRuleService, 
            IStreamProfilesConfigurationService streamProfilesConfigurationService, 
            IStreamStorageActionRulesConfigurationService streamStorageActionRulesConfigurationService, 
            INvrEventConfigurationService nvrEventConfigurationService,
            IDeviceNtpConfigurationService deviceNtpConfigurationService,
            INvrQuotaService nvrQuotaService,
            INtpServerSetting ntpServerSetting,
            IDeviceFactory deviceFactory,
            IRecordedVideoProviderService recordedVideoProviderService)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.vmdLiteConfigurationService = vmdLiteConfigurationService;
            this.actionRuleService = actionRuleService;
            this.streamProfilesConfigurationService = streamProfilesConfigurationService;
            this.streamStorageActionRulesConfigurationService = streamStorageActionRulesConfigurationService;
            this.nvrEventConfigurationService = nvrEventConfigurationService;
            this.deviceNtpConfigurationService = deviceNtpConfigurationService;
            this.nvrQuotaService = nvrQuotaService;
            this.ntpServerSetting = ntpServerSetting;
            this.deviceFactory = deviceFactory;
            this.recordedVideoProviderService = recordedVideoProviderService;
        }


        /// <summary>
        /// Does the same work as CleanupAsync. Exceptions other than NoContactException, such as a
        /// VapixException from disabling events, still reach the caller.
        /// </summary>
        public async Task UninstallAsync(Cameras.Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            Log.Info($"Uninstalling stream storage for {camera}.");
            try
            {
                await CleanupAsync(camera, ct);
            }
            catch (NoContactException ex)
            {
                Log.Warn($"Failed to uninstall all configuration for {camera.Device}. {ex}");
            }
        }




        public async Task InstallAsync(Cameras.Camera camera, StreamStorageInfo streamStorageInfo, IEnumerable<ActionRule> actionRules, bool haveStorage, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(streamStorageInfo, nameof(streamStorageInfo));
            Parameter.RequiresNotNull(actionRules, nameof(actionRules));

            Log.Info($"Installing stream storage for {camera} on {streamStorageInfo.NvrDevice}.");
            // Steps run sequentially with no rollback, so a throw from a later step leaves the
            // earlier configuration applied.
            await ConfigureNtpAsync(camera.Device, ct);
            await TryEnableNvrEventsAsync(camera, ct);
            await TryAddDefaultVmdLiteConfigurationAsync(camera, ct);
            await AddStreamProfilesAsync(camera, streamStorageInfo, ct);
            await AddActionRulesAsync(camera.Device, streamStorageInfo, actionRules, haveStorage, ct);
            // The quota is updated only after all other steps succeed; a false result becomes an
            // InvalidOperationException even though the camera is already configured.
            if (!await nvrQuotaService.UpdateQuotaAsync(streamStorageInfo.NvrDevice, ct))
            {
                throw new InvalidOperationException($"Failed to update quota on {streamStorageInfo.NvrDevice}.");
            }
        }

        public async Task CleanupAsync(Cameras.Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            Log.Info($"Cleaning up stream storage for {camera}.");
            try
            {
                // Events, rules and profiles are all removed from this single provider device,
                // found by the camera serial number. Install instead finds the events device
                // through the tunnel's serial number.
                var rvp = recordedVideoProviderService.GetDevice(camera.SerialNumber);
                // This call has no handler of its own, so any VapixException other than
                // NoContactException stops cleanup before rules and profiles are touched.
                await TryDisableNvrEventsAsync(camera.Device, rvp, ct);
                await TryRemoveActionRulesAsync(camera.Device, rvp, ct);
                await TryRemoveStreamProfilesAsync(camera, rvp, ct);
            }
            catch (NoContactException ex)
            {
                Log.Warn($"Failed to clean up all configuration for {camera.Device}. {ex}");
            }
        }


        private async Task AddStreamProfilesAsync(
            Cameras.Camera camera, 
            IStorageInformationWithNvrDevice streamStorageInfo, 
            CancellationToken ct)
        {
            try
            {
                await streamProfilesConfigurationService.InstallMissingProfilesAsync(
                    streamStorageInfo.NvrDevice, camera, ct);
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to install stream profiles for {camera}. {ex}");
                // Rethrowing stops InstallAsync here, so action rules and the quota are never
                // written after a profile failure.
                throw;
            }
        }


        private async Task AddActionRulesAsync(
            Device device, 
            StreamStorageInfo streamStorageInfo, 
            IEnumerable<ActionRule> actionRules, 
            bool haveStorage, 
            CancellationToken ct)
        {
            try
            {
                await streamStorageActionRulesConfigurationService.InstallAsync(
                    device, actionRules, streamStorageInfo, haveStorage, ct);
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to install action rules for {device}. {ex}");
                // Rethrowing keeps the quota update from running after a failed rule install.
                throw;
            }
        }

        private async Task TryRemoveStreamProfilesAsync(
            Cameras.Camera camera, Device rvp, CancellationToken ct)
        {
            try
            {
                await streamProfilesConfigurationService.RemoveStreamProfilesAsync(rvp, camera, ct);
            }
            catch (VapixException ex) when (!(ex is NoContactException))
            {
                Log.Warn($"Failed to remove stream profiles for {camera}. {ex}");
            }
        }

        private async Task TryRemoveActionRulesAsync(Device device, Device rvp, CancellationToken ct)
        {
            try
            {
                // Rules are removed from the provider device but selected by the camera device's
                // serial number, so only that camera's rules there are deleted.
                await actionRuleService.RemoveAllAccActionRulesOnDeviceAsync(rvp, device.SerialNumber, ct);
            }
            catch (VapixException ex) when (!(ex is NoContactException))
            {
                Log.Warn($"Failed to remove action rules for {device}. {ex}");
            }
        }

        private async Task TryDisableNvrEventsAsync(
            Device cameraDevice, Device rvp, CancellationToken ct)
        {
            await nvrEventConfigurationService.DisableEventsAsync(rvp, cameraDevice.SerialNumber, ct);
        }

        private async Task TryEnableNvrEventsAsync(Cameras.Camera camera, CancellationToken ct)
        {
            var connectionInfo = await deviceConnectionInfoCache.GetAsync(camera.Device);
            // Without a tunnel, no events are enabled and installation continues.
            if (connectionInfo.Tunnel == null)
            {
                return;
            }

            // Events are enabled on a device created from the tunnel's serial number, not on the
            // camera itself.
            var rvp = deviceFactory.Create(connectionInfo.Tunnel.SerialNumber);
            await nvrEventConfigurationService.EnableEventsAsync(rvp, camera.SerialNumber, ct);
        }


        private async Task TryAddDefaultVmdLiteConfigurationAsync(
            Cameras.Camera camera, CancellationToken ct)
        {
            try
            {
                await vmdLiteConfigurationService.AddDefaultConfigurationIfMissingAsync(camera, ct);
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to add default VMD lite configuration on {camera}. {ex}.");
            }
        }

        private async Task ConfigureNtpAsync(Device device, CancellationToken ct)
        {
            var connectionInfo = await deviceConnectionInfoCache.GetAsync(device);
            // NTP is pushed only for tunneled devices; the device is wrapped in a one-element
            // array because the service takes a collection of devices.
            if (connectionInfo.Tunnel != null)
            {
                await deviceNtpConfigurationService.SetNtpServerAsync(
                    new[] {device}, ntpServerSetting.Value, ct);
            }
        }
    }
}
