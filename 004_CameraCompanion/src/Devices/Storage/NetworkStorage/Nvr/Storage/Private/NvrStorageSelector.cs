/*
 * Picks an NVR as the storage choice for cameras in the setup wizard. InitializeAsync must be
 * called first: it discovers NVRs, finds or creates credentials for each, and gathers the ones
 * that are reachable into a shared list. SetStorageInformationAsync then takes a copy of that
 * list. It picks the first NVR whose switch reports the camera's device, and it stops if the NVR
 * has no room for it. Each camera is then given either stream storage on that NVR or device
 * storage on it. A lock guards the list between these two calls, and a second lock on the list
 * itself guards adds from parallel discovery tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SetupWizard;
using CameraCompanion.Wrappers.Vapix.Users;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private
{
    [SingleInstance]
    internal class NvrStorageSelector : StorageSelectorPlugin
    {
        private readonly INvrDiscoveryService discoveryService;
        private readonly ISelectableNvrProvider selectableNvrProvider;
        private readonly IAdminUserNameSetting adminUserNameSetting;
        private readonly INvrCredentialsService credentialsService;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrService nvrService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly ISiteSession siteSession;
        private readonly IUsersClientWrapper usersClientWrapper;
        private readonly ISecurityModeService securityModeService;
        private readonly IStreamStorageFactory streamStorageFactory;
        /// <summary>
        /// Serializes InitializeAsync against itself and against the copy taken in
        /// SetStorageInformationAsync.
        /// </summary>
        private readonly AsyncLock asyncLock = new AsyncLock();
        /// <summary>
        /// Stays null until InitializeAsync runs. Each run of InitializeAsync replaces it with a
        /// fresh list, so the previous results are dropped.
        /// </summary>
        private IList<SelectableNvr> selectableNvrs;

        public NvrStorageSelector(
            INvrDiscoveryService discoveryService,
            ISelectableNvrProvider selectableNvrProvider,
            IAdminUserNameSetting adminUserNameSetting,
            INvrCredentialsService credentialsService,
            IDeviceFactory deviceFactory,
            INvrService nvrService,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            ISiteSession siteSession,
            IUsersClientWrapper usersClientWrapper,
            ISecurityModeService securityModeService,
            IStreamStorageFactory streamStorageFactory)
        {
            this.discoveryService = discoveryService;
            this.selectableNvrProvider = selectableNvrProvider;
            this.adminUserNameSetting = adminUserNameSetting;
            this.credentialsService = credentialsService;
            this.deviceFactory = deviceFactory;
            this.nvrService = nvrService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.siteSession = siteSession;
            this.usersClientWrapper = usersClientWrapper;
            this.securityModeService = securityModeService;
            this.streamStorageFactory = streamStorageFactory;
        }

        public override StorageTypePriority Priority => StorageTypePriority.Nvr;

        public override async Task InitializeAsync(string suggestedPassword, CancellationToken ct)
        {
            using (await asyncLock.LockAsync(ct))
            {
                selectableNvrs = new List<SelectableNvr>();
                var discoveredNvrDevices = await discoveryService.GetNvrDevicesAsync(ct);
                // The admin user name setting together with the password the caller suggests is
                // offered as a first guess when looking for credentials on each NVR.
                var suggestedCredentials = new NetworkCredential(adminUserNameSetting.Value, suggestedPassword);

                var tasks = new List<Task>();
                foreach (var discoveredNvr in discoveredNvrDevices)
                {
                    tasks.Add(TryAddSelectableNvrAsync(discoveredNvr, suggestedCredentials, ct));
                }

                // The tasks add to the shared list under a lock on it. The outer lock only stops
                // other callers, not these sibling tasks.
                await Task.WhenAll(tasks);
            }
        }

        public override async Task SetStorageInformationAsync(IEnumerable<WizardCamera> camerasOnDevice, IReadOnlyList<ActionRule> actionRules, IReadOnlyList<Disk> disks, CancellationToken ct)
        {
            IList<SelectableNvr> selectableNvrsCopy;
            using (await asyncLock.LockAsync(ct))
            {
                // Calling this before InitializeAsync fails here, because the list is still null.
                Asserter.Requires(selectableNvrs != null, "InitializeAsync has not been called");
                // The copy lets the lock be released before the matching work below. A later
                // InitializeAsync then does not affect this call.
                selectableNvrsCopy = selectableNvrs.ToList();
            }

            // Every camera passed in is assumed to share one device serial number, taken from the
            // first camera. An empty sequence makes First throw.
            var deviceSerialNumber = camerasOnDevice.First().SerialNumber;
            // When several NVRs see the device on their switch, the one that appears first in the
            // list wins. That order depends on which discovery task finished first.
            var nvr = selectableNvrsCopy.FirstOrDefault(selectableNvr => selectableNvr.IsDeviceConnectedToSwitch(deviceSerialNumber));

            // If no NVR fits, the cameras' StorageInformation is left as it was.
            if (nvr != null && CanAddDeviceToNvr(deviceSerialNumber, nvr))
            {
                foreach (var camera in camerasOnDevice)
                {
                    // Stream storage is chosen when the NVR supports the disk CGI or when the
                    // camera has no network storage support. Only an NVR without that CGI paired
                    // with a camera that does have network storage gets NvrDeviceStorageInfo.
                    if (nvr.SupportsDiskCgi || !camera.DeviceCapabilities.HasNetworkStorageSupport)
                    {
                        camera.StorageInformation = streamStorageFactory.Create(
                            wizardNvr: nvr,
                            nvrName: nvr.Name,
                            cameraSerialNumber: deviceSerialNumber,
                            retentionTimeInDays: null);
                    }
                    else
                    {
                        camera.StorageInformation = new NvrDeviceStorageInfo(nvr, deviceSerialNumber);
                    }
                }
            }
        }

        private static bool CanAddDeviceToNvr(string deviceSerialNumber, SelectableNvr nvr)
        {
            if (!nvr.HasFreeSlots)
            {
                Log.Info($"{deviceSerialNumber} cannot be added. {nvr} has no free slots.");
            }

            // A device already installed on the NVR is allowed even when no slots are free. For
            // example, a full NVR returns true for an installed camera and false for a new one;
            // only the second case is worth the log line.
            return nvr.IsDeviceInstalledOnNvr(deviceSerialNumber) || nvr.HasFreeSlots;
        }

        /// <summary>
        /// Adds nothing when no credentials are found or the NVR cannot be read. All failures are
        /// logged and swallowed, so one bad NVR does not fail InitializeAsync.
        /// </summary>
        private async Task TryAddSelectableNvrAsync(DiscoveredDevice discoveredNvr, NetworkCredential suggestedCredentials, CancellationToken ct)
        {
            NetworkCredential credential = null;
            Device nvrDevice;

            // An NVR the service already knows is reused with its existing credentials, and all
            // credential searching is skipped.
            if (!nvrService.TryGetDevice(discoveredNvr.Identifier, out nvrDevice))
            {
                try
                {
                    credential = await credentialsService.TryFindCredentialsAsync(discoveredNvr.Ipv4Address, discoveredNvr.Port, ct, suggestedCredentials);
                }
                catch (NvrUserSetupRequiredException)
                {
                    Log.Info($"User setup required on NVR: {discoveredNvr}.");
                    // These calls use CancellationToken.None, so cancelling the wizard does not
                    // cut off root user creation halfway through. The port 443 is passed to the
                    // security mode lookup.
                    var securityModeInfo = await securityModeService.GetSecurityModeInfoAsync(discoveredNvr.Ipv4Address, discoveredNvr.Port, 443, CancellationToken.None);
                    try
                    {
                        await usersClientWrapper.AddDefaultRootUserAsync(discoveredNvr.Ipv4Address, securityModeInfo, new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword), CancellationToken.None);
                        // After the default root user is added, the same DefaultCredentials pair
                        // is used to connect.
                        credential = new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword);
                    }
                    catch (VapixException ex)
                    {
                        Log.Info($"Unable to add user to {discoveredNvr}. {ex.Message}");
                    }
                }
                catch (NvrException ex)
                {
                    Log.Warn($"Failed to contact NVR: {discoveredNvr}. {ex} ");
                }

                // Reached with null when the credential search gave nothing, when contacting the
                // NVR failed, or when adding the root user failed.
                if (credential == null)
                {
                    return;
                }

                nvrDevice = await deviceFactory.CreateAsync(discoveredNvr.Identifier, credential, discoveredNvr.Ipv4Address, discoveredNvr.Port, discoveredNvr.Ipv6Address);
            }

            var nvrName = GetNameOfDevice(discoveredNvr);
            var selectableNvr = await selectableNvrProvider.TryGetSelectableNvrAsync(nvrDevice, nvrName, ct);
            if (selectableNvr != null)
            {
                // Sibling discovery tasks can finish at the same time. Locking the list itself
                // keeps each Add safe.
                lock (selectableNvrs)
                {
                    selectableNvrs.Add(selectableNvr);
                }
            }
        }

        /// <summary>
        /// The name saved for this device in the site is only used while logged in to a site.
        /// Otherwise the name from discovery is used.
        /// </summary>
        private string GetNameOfDevice(DiscoveredDevice discoveredNvr)
        {
            if (siteSession.IsLoggedIn && nonCameraDeviceSettingService.TryGetDevice(discoveredNvr.Identifier, out var nonCameraDevice))
            {
                return nonCameraDevice.Name;
            }

            return discoveredNvr.Name;
        }
    }
}
