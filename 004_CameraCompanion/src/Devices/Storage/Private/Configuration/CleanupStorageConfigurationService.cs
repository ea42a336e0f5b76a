/*
 * Undoes a camera's storage setup for a network share, an SD card or stream storage. Each public
 * method checks its arguments and removes the camera's action rules and stream profiles. It then
 * runs any teardown specific to that storage type, and finally resets the camera's external-device
 * link, synchronizes the current site and refreshes caches. The steps run in sequence, so a
 * failing step skips every step after it. VapixException, NvrException, DeviceDiskException and
 * AxisWebException are logged as warnings and swallowed, so the caller sees normal completion. Any
 * other exception, including cancellation, propagates.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Sites.InternetSites;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    internal class CleanupStorageConfigurationService: ICleanUpStorageConfigurationService
    {
        private readonly IActionRuleService actionRuleService;
        private readonly ICacheRefreshService cacheRefreshService;
        private readonly IPrepareStorageService prepareStorageService;
        private readonly IStreamStorageService streamStorageService;
        private readonly IStreamProfileService streamProfileService;
        private readonly IExternalDeviceLinkUpdater externalDeviceLinkUpdater;
        private readonly IInternetSiteSyncService internetSiteSyncService;

        public CleanupStorageConfigurationService(
            IActionRuleService actionRuleService,
            ICacheRefreshService cacheRefreshService,
            IPrepareStorageService prepareStorageService,
            IStreamStorageService streamStorageService,
            IStreamProfileService streamProfileService,
            IExternalDeviceLinkUpdater externalDeviceLinkUpdater,
            IInternetSiteSyncService internetSiteSyncService
            )
        {
            this.actionRuleService = actionRuleService;
            this.cacheRefreshService = cacheRefreshService;
            this.prepareStorageService = prepareStorageService;
            this.streamStorageService = streamStorageService;
            this.streamProfileService = streamProfileService;
            this.externalDeviceLinkUpdater = externalDeviceLinkUpdater;
            this.internetSiteSyncService = internetSiteSyncService;
        }
        /// <summary>
        /// The share is unmounted only after the rules and profiles are gone; if their removal
        /// throws one of the caught exceptions, the share stays mounted and the link is not reset.
        /// </summary>
        public async Task CleanUpNetworkShareAsync(Camera camera, string newStorageNvrSerial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNullOrWhiteSpace(newStorageNvrSerial, nameof(newStorageNvrSerial));

            try
            {
                await RemoveActionRulesAndStreamProfilesAsync(camera, ct);
                await prepareStorageService.UnmountAndUnbindExistingNetworkShareAsync(camera.Device, ct);
                // The serial passed in is only used to refresh that storage's caches after the
                // link reset.
                await SetCameraLinkToDefaultAsync(camera, newStorageNvrSerial);
            }
            catch (VapixException exception)
            {
                // Swallowing the exception lets the method complete normally, so callers cannot
                // tell a partial cleanup from a full one.
                Log.Warn($"Failed to cleanup network share for {camera}. {exception}.");
            }
            catch (NvrException exception)
            {
                Log.Warn($"Failed to cleanup network share for {camera}. {exception}.");
            }
            catch (DeviceDiskException exception)
            {
                Log.Warn($"Failed to cleanup network share for {camera}. {exception}.");
            }
            catch (Axis.Web.AxisWebException exception)
            {
                Log.Warn($"Failed to cleanup network share for {camera}. {exception}.");
            }
        }

        /// <summary>
        /// Unlike the network-share path, there is no unmount step, only rule and profile removal
        /// followed by the link reset.
        /// </summary>
        public async Task CleanUpSDCardAsync(Camera camera, string newStorageNvrSerial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNullOrWhiteSpace(newStorageNvrSerial, nameof(newStorageNvrSerial));

            try
            {
                await RemoveActionRulesAndStreamProfilesAsync(camera, ct);
                await SetCameraLinkToDefaultAsync(camera, newStorageNvrSerial);
            }
            catch (VapixException exception)
            {
                Log.Warn($"Failed to cleanup network share for {camera}. {exception}.");
            }
            catch (NvrException exception)
            {
                Log.Warn($"Failed to cleanup network share for {camera}. {exception}.");
            }
            catch (DeviceDiskException exception)
            {
                Log.Warn($"Failed to cleanup network share for {camera}. {exception}.");
            }
            catch (Axis.Web.AxisWebException exception)
            {
                Log.Warn($"Failed to cleanup network share for {camera}. {exception}.");
            }
        }

        /// <summary>
        /// The same serial is used both to uninstall the stream storage and to refresh that
        /// storage's caches afterwards.
        /// </summary>
        public async Task CleanUpStreamStorageAsync(Camera camera, string currentStorageSerial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNullOrWhiteSpace(currentStorageSerial, nameof(currentStorageSerial));

            try
            {
                await RemoveActionRulesAndStreamProfilesAsync(camera, ct);
                // Uninstall runs after the stream profiles are removed and before the link reset,
                // so a failure here leaves the camera's external-device info in place.
                await streamStorageService.UninstallAsync(camera, currentStorageSerial, ct);
                await SetCameraLinkToDefaultAsync(camera, currentStorageSerial);
            }
            catch (VapixException exception)
            {
                Log.Warn($"Failed to cleanup stream storage for {camera}. {exception}.");
            }
            catch (NvrException exception)
            {
                Log.Warn($"Failed to cleanup stream storage for {camera}. {exception}.");
            }
            catch (DeviceDiskException exception)
            {
                Log.Warn($"Failed to cleanup stream storage for {camera}. {exception}.");
            }
            catch (Axis.Web.AxisWebException exception)
            {
                Log.Warn($"Failed to cleanup stream storage for {camera}. {exception}.");
            }
        }

        /// <summary>
        /// Removes every action rule the device holds for this camera's serial number. It then
        /// reads the device's stream profile names, fetches the profiles containing those names and
        /// deletes them.
        /// </summary>
        private async Task RemoveActionRulesAndStreamProfilesAsync(Camera camera, CancellationToken ct)
        {
            await actionRuleService.RemoveAllAccActionRulesOnDeviceAsync(camera.Device, camera.SerialNumber, ct);

            var streamProfileNames = await streamProfileService.GetStreamProfileNamesAsync(camera.Device, ct);
            var allStreamProfiles = await streamProfileService.GetStreamProfilesContainingNamesAsync(camera.Device, streamProfileNames, ct);

            // The fixed two-second pause sits between fetching the profiles and removing them. No
            // token is passed to it, so it always runs to completion.
            await Task.Delay(TimeSpan.FromSeconds(2));
            await streamProfileService.RemoveStreamProfilesAsync(camera.Device, allStreamProfiles, ct);
        }

        /// <summary>
        /// Takes no cancellation token, so once reached, these four calls run without observing
        /// cancellation.
        /// </summary>
        private async Task SetCameraLinkToDefaultAsync(Camera camera, string storageSerial)
        {
            await externalDeviceLinkUpdater.RemoveAllExternalDeviceInfoAsync(camera.SerialNumber);
            // Site synchronization follows removal of the external-device info, so the
            // synchronized state no longer includes this camera's link.
            await internetSiteSyncService.SynchronizeCurrentSiteAsync(true);

            await cacheRefreshService.RefreshCachesAsync(camera, false);
            // Caches are refreshed for both the camera and the storage serial, so both sides of
            // the former link are reloaded.
            await cacheRefreshService.RefreshCachesAsync(storageSerial, false);
        }
    }
}
