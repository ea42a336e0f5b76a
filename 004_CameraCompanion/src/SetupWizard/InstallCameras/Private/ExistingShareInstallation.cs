/*
 * Converts a camera's recorder network shares to IPv6 link-local shares when the camera already
 * has NVR storage installed. TryConvertStorageAsync picks one camera from the same-serial group,
 * lists that device's shares, keeps those that are companion recorder paths for its serial and are
 * not IPv6 link-local, and converts them concurrently. Each conversion goes through
 * TryConvertToIpv6ShareAsync. If the device is already in the camera service, the share is
 * converted directly. Otherwise the enabled recording action rules are disabled first and
 * re-enabled in a finally block. A DeviceDiskException from listing or converting is logged, and
 * the whole call then ends without rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Shares;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Recordings.RecordedVideoProvider;
using Common.Net;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class ExistingShareInstallation : IExistingShareInstallation
    {
        private readonly ICameraService cameraService;
        private readonly INvrIdentifier nvrIdentifier;
        private readonly INetworkShareService networkShareService;
        private readonly IConvertShareService convertShareService;
        private readonly IActionRuleService actionRuleService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        public ExistingShareInstallation(
            ICameraService cameraService,
            INvrIdentifier nvrIdentifier,
            INetworkShareService networkShareService,
            IConvertShareService convertShareService,
            IActionRuleService actionRuleService,
            IRecordedVideoProviderService recordedVideoProviderService)
        {
            this.cameraService = cameraService;
            this.nvrIdentifier = nvrIdentifier;
            this.networkShareService = networkShareService;
            this.convertShareService = convertShareService;
            this.actionRuleService = actionRuleService;
            this.recordedVideoProviderService = recordedVideoProviderService;
        }

        public Task TryConvertStorageAsync(IEnumerable<InstallCamera> camerasSameSerial, CancellationToken ct)
        {
            return Log.Context(async () =>
                               {
                                   Parameter.RequiresNotNull(camerasSameSerial);

                                   // First() throws on an empty sequence, so an empty group fails
                                   // here before any device call.
                                   Log.Info($"Running for {camerasSameSerial.First()}.");

                                   // Only the first camera whose storage is
                                   // AlreadyInstalledNvrStorageInformation is used; if none
                                   // qualifies, the method returns without touching any device.
                                   var camera = camerasSameSerial.FirstOrDefault(c => c.StorageInformation is AlreadyInstalledNvrStorageInformation);
                                   if ((camera?.StorageInformation as AlreadyInstalledNvrStorageInformation) is not { } storageInfo)
                                   {
                                       return;
                                   }

                                   var device = camera.ToDevice();

                                   try
                                   {
                                       // Listing uses CancellationToken.None, so ct does not stop
                                       // it; ct reaches only the conversions.
                                       var shares = await this.networkShareService.ListNetworkSharesAsync(device, CancellationToken.None);

                                       var tasks = new List<Task>();
                                       // A share must pass both checks: it is a companion recorder
                                       // path for this serial, and LinkLocalIdentifier does not
                                       // report its address as IPv6 link-local.
                                       foreach (var share in shares.Where(s => this.nvrIdentifier.IsCompanionRecorderPath(s, device.SerialNumber) && IsIpv4Share(s)))
                                       {
                                           // Tasks are started without awaiting, so all matching
                                           // shares on the device are converted concurrently.
                                           tasks.Add(TryConvertToIpv6ShareAsync(device, share, storageInfo, ct));
                                       }

                                       // If any conversion throws, awaiting WhenAll rethrows one
                                       // of the exceptions; only DeviceDiskException is caught
                                       // below, and others propagate.
                                       await Task.WhenAll(tasks);
                                   }
                                   catch (DeviceDiskException)
                                   {
                                       Log.Warn($"Unable to try and convert any shares. Camera has storage error. {camera}.");
                                   }
                               });
        }

        private async Task TryConvertToIpv6ShareAsync(Device device, NetworkShare networkShare, AlreadyInstalledNvrStorageInformation storageInformation, CancellationToken ct)
        {
            // Membership in cameraService.Devices decides between the direct conversion and the
            // conversion wrapped in disabling and re-enabling action rules.
            var isComingFromSameNvr = this.cameraService.Devices.Contains(device);

            Log.Info($"Existing NVR storage exist for {device}. Device in site={isComingFromSameNvr}.");

            if (isComingFromSameNvr)
            {
                await this.convertShareService.ConvertToIpv6ShareAsync(device, networkShare, storageInformation.NvrDevice, ct);
            }
            else
            {
                var nvrShareDevice = this.recordedVideoProviderService.GetDevice(device.SerialNumber);

                // Rules are listed on the recorded-video-provider device for this serial, but they
                // are disabled and re-enabled on the camera device itself.
                var actionRules = await this.actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(nvrShareDevice, device.SerialNumber, ct);
                var enabledActionRules = actionRules.Where(a => a.IsEnabled);

                Log.Debug($"Disabling action rules on {device}.");
                // Disabling happens outside the try, so if it throws, neither the conversion nor
                // the re-enable runs.
                await this.actionRuleService.DisableActionRulesAsync(device, enabledActionRules, ct);

                try
                {
                    Log.Debug($"Calling convert for {device}.");
                    await this.convertShareService.ConvertToIpv6ShareAsync(device, networkShare, storageInformation.NvrDevice, ct);
                }
                finally
                {
                    Log.Debug($"Enabling action rules on {device}.");
                    // Runs even if the conversion throws or is cancelled, and uses
                    // CancellationToken.None so a cancelled ct cannot keep the rules from being
                    // restored.
                    await this.actionRuleService.EnableActionRulesAsync(device, enabledActionRules, CancellationToken.None);
                }
            }
        }

        /// <summary>
        /// Any address that is not IPv6 link-local counts as IPv4 here, so a share with a
        /// non-link-local IPv6 address also passes this check.
        /// </summary>
        private static bool IsIpv4Share(NetworkShare networkShare) => !LinkLocalIdentifier.IsIpv6LinkLocalAddress(networkShare.Address);
    }
}
