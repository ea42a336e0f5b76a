/*
 * For each camera on a device, parses its action rules into recording configurations and marks any
 * camera that has at least one as already installed. When one of those configurations targets the
 * network share storage id, it tries to resolve the recorder behind the share. The camera's first
 * network share must match the companion recorder path for its serial number, discovery must find
 * a recorder at the share address, and credentials must be found on port 80 before a device is
 * created. Any failed step falls back to plain already-installed information. The recorder's name
 * comes from the known non-camera device settings while a site session is logged in, and from
 * discovery otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Disks;
using Axis.Vapix.Shares;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using NvrException = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrException;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.Sites;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class AlreadyInstalledStorageSelector : StorageSelectorPlugin
    {
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly INetworkShareService networkShareService;
        private readonly INvrDiscoveryService nvrDiscoveryService;
        private readonly INvrCredentialsService nvrCredentialsService;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrIdentifier nvrIdentifier;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly ISiteSession siteSession;

        public override StorageTypePriority Priority => StorageTypePriority.AlreadyInstalled;

        public AlreadyInstalledStorageSelector(IScheduledRecordingService scheduledRecordingService, 
                                               INetworkShareService networkShareService, 
                                               INvrDiscoveryService nvrDiscoveryService,
                                               INvrCredentialsService nvrCredentialsService, 
                                               IDeviceFactory deviceFactory,
                                               INvrIdentifier nvrIdentifier, 
                                               INonCameraDeviceSettingService nonCameraDeviceSettingService, 
                                               ISiteSession siteSession)
        {
            this.scheduledRecordingService = scheduledRecordingService;
            this.networkShareService = networkShareService;
            this.nvrDiscoveryService = nvrDiscoveryService;
            this.nvrCredentialsService = nvrCredentialsService;
            this.deviceFactory = deviceFactory;
            this.nvrIdentifier = nvrIdentifier;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.siteSession = siteSession;
        }

        /// <summary>
        /// Cameras are handled one at a time, each awaited before the next starts, so their network
        /// calls never overlap.
        /// </summary>
        public override async Task SetStorageInformationAsync(IEnumerable<WizardCamera> camerasOnDevice, IReadOnlyList<ActionRule> actionRules, IReadOnlyList<Disk> disks, CancellationToken ct)
        {
            foreach (var camera in camerasOnDevice)
            {
                await SetStorageInformationAsync(camera, actionRules);
            }
        }

        private async Task SetStorageInformationAsync(WizardCamera camera, IReadOnlyList<ActionRule> actionRules)
        {
            // The parse is scoped to this camera's serial number, video source index and
            // multi-port or multi-view flags, so one rule list can yield different results for
            // each view of the same device.
            var records = await scheduledRecordingService.ParseToRecordConfigurationsAsync(camera.SerialNumber, actionRules, camera.VideoSourceIndex, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);

            // A camera with no parsed records keeps whatever StorageInformation it already had.
            if (records.Any())
            {
                Log.Info("Camera {0}{1} is already installed, i.e. has defined action rules.", camera.SerialNumber, camera.IsMultiplePortDevice ? " - " + camera.VideoSourceIndex : string.Empty);
                // One record on the network share id is enough, even if other records use local
                // disks.
                if (records.Any(c => c.StorageId == StatusActionRuleApi.NetworkShareId))
                {
                    var (nvrDevice, nvrName) = await TryGetNvrDeviceAsync(camera);

                    // A null device from the lookup means the recorder could not be resolved, so
                    // the camera is still marked installed but without recorder details.
                    camera.StorageInformation = nvrDevice != null
                                                    ? new AlreadyInstalledNvrStorageInformation(nvrDevice, nvrName)
                                                    : new AlreadyInstalledStorageInformation();
                }
                else
                {
                    camera.StorageInformation = new AlreadyInstalledStorageInformation();
                }
            }
        }

        /// <summary>
        /// Returns (null, null) as soon as any step fails, so callers only need to check the
        /// device.
        /// </summary>
        private async Task<(Device, string)> TryGetNvrDeviceAsync(WizardCamera camera)
        {
            var nvrNetworkShare = await TryGetNvrNetworkShareAsync(camera);

            if (nvrNetworkShare is null)
            {
                return (null, null);
            }

            // Only NvrException is caught here and logged as a warning. Any other exception
            // reaches the caller and stops processing of the remaining cameras.
            try
            {
                var foundNvr = await nvrDiscoveryService.TryFindNvrDeviceAsync(nvrNetworkShare.Address);

                if (foundNvr == null)
                {
                    return (null, null);
                }

                // The camera's own credentials are passed along to the lookup for the recorder's
                // IPv4 address on fixed port 80.
                var credentials = await nvrCredentialsService.TryFindCredentialsAsync(foundNvr.Ipv4Address, 80, CancellationToken.None, camera.Credentials);
                if (credentials is null)
                {
                    return (null, null);
                }

                // The device is built from the discovered identifier, addresses and port, not from
                // the share address.
                var device = await deviceFactory.CreateAsync(foundNvr.Identifier, credentials, foundNvr.Ipv4Address, foundNvr.Port, foundNvr.Ipv6Address);
                var name = GetNameOfDevice(foundNvr);
                return (device, name);
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed to find credentials for NVR {nvrNetworkShare.Address}, {e}");
            }

            // Reached only after an NvrException has been logged.
            return (null, null);
        }

        /// <summary>
        /// Returns null when the camera has no shares, when its first share is not a companion
        /// recorder path for this serial number, or when listing fails with DeviceDiskException.
        /// </summary>
        private async Task<NetworkShare> TryGetNvrNetworkShareAsync(WizardCamera camera)
        {
            try
            {
                var networkShares = await networkShareService.ListNetworkSharesAsync(camera.ToDevice(), CancellationToken.None);

                // Only the first listed share is checked, and later shares are never considered.
                var networkShare = networkShares.FirstOrDefault();

                if (networkShare is null) { return null; }

                return nvrIdentifier.IsCompanionRecorderPath(networkShare, camera.SerialNumber) ? networkShare : null;
            }
            catch (DeviceDiskException)
            {
                return null;
            }
        }

        private string GetNameOfDevice(DiscoveredDevice discoveredNvr)
        {
            // The stored name is used only when logged in and the identifier is known. For
            // example, when logged out, the discovered name is returned even if settings hold
            // another name.
            if (!siteSession.IsLoggedIn || !nonCameraDeviceSettingService.TryGetDevice(discoveredNvr.Identifier, out var knownDevice)) { return discoveredNvr.Name; }
            return knownDevice.Name;
        }
    }
}
