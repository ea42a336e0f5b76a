/*
 * Installs or upgrades the motion-detection camera application while cameras are being added.
 * InstallApplicationAsync takes a group of cameras that share a serial number and works on the
 * first of them. A camera with VMD Lite support only gets a default VMD Lite configuration. Any
 * other camera first has its newest installed version detected, from the installed application
 * names or else from the conditions of its motion action rule. That version then decides whether
 * to install the newest supported version, handle an existing VMD4 next to VMD3, or hand older
 * versions to the upgrade service. VapixExceptions from these steps are rethrown as
 * CameraInstallException with status VmdInstallationError, and the class keeps no state beyond its
 * injected services.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Applications;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd4;
using CameraCompanion.Recordings.MotionDetection.VmdLite;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard.InstallCameras;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal class VmdInstallationService : IAcapInstallationPlugin, IVmdInstallationService
    {
        private readonly IVmdUpgradeService vmdUpgradeService;
        private readonly IVmdApplicationService vmdApplicationService;
        private readonly IVmd4ConfigurationService vmd4ConfigurationService;
        private readonly IVmdLiteConfigurationService vmdLiteConfigurationService;
        private readonly IActionRuleService actionRuleService;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        public VmdInstallationService(IVmdUpgradeService vmdUpgradeService, IVmdApplicationService vmdApplicationService, IVmd4ConfigurationService vmd4ConfigurationService, IVmdLiteConfigurationService vmdLiteConfigurationService, IActionRuleService actionRuleService, IRecordActionRuleNameBuilder recordActionRuleNameBuilder, IRecordedVideoProviderService recordedVideoProviderService)
        {
            this.vmdUpgradeService = vmdUpgradeService;
            this.vmdApplicationService = vmdApplicationService;
            this.vmd4ConfigurationService = vmd4ConfigurationService;
            this.vmdLiteConfigurationService = vmdLiteConfigurationService;
            this.actionRuleService = actionRuleService;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.recordedVideoProviderService = recordedVideoProviderService;
        }

        public async Task InstallApplicationAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<CameraApplication> installedApplications, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camerasSameSerial);
            // An empty group is rejected here, before First() is called below.
            Parameter.Requires(camerasSameSerial.Any());

            // Capabilities and installation come from the first camera only; the other cameras of
            // the group are used only by the VMD4 configuration update.
            InstallCamera device = camerasSameSerial.First();
            // VMD Lite support takes precedence, and the return below means no VMD version
            // detection or install runs for such a camera.
            if (device.DeviceCapabilities.HasVmdLiteSupport)
            {
                try
                {
                    await vmdLiteConfigurationService.AddDefaultConfigurationIfMissingAsync(device.ToCamera(), ct);
                }
                catch (VapixException ex)
                {
                    throw new CameraInstallException($"Failed to add default VMD Lite application for {device}.", CameraInstallStatus.VmdInstallationError, ex);
                }

                return;
            }

            // Any CameraInstallException raised during detection or install reaches the caller
            // unchanged.
            await InstallOrUpgradeVmdAsync(camerasSameSerial, installedApplications, ct);
        }

        /// <summary>
        /// Picks the highest supported version, VMD4 over VMD3, and falls back to VMD2. A VMD2
        /// install the camera fails is only logged and still reported as success, so a camera
        /// without newer support is not blocked from being added; a failed VMD3 or VMD4 install,
        /// or any install on a camera that refuses the credentials or cannot be reached, returns
        /// false with the message.
        /// </summary>
        public async Task<(bool isOk, string errorMessage)> InstallLatestSupportedVmdAsync(Device device, Devices.Cache.DeviceCapabilities deviceCapabilities, CancellationToken ct)
        {
            // VMD4 is tested first, so a camera with both VMD4 and VMD3 support gets Vmd4, and a
            // camera with neither gets Vmd2.
            RecordingType type = deviceCapabilities switch
            {
                { HasVmd4Support: true } => RecordingType.Vmd4,
                { HasVmd3Support: true } => RecordingType.Vmd3,
                _ => RecordingType.Vmd2
            };

            CameraApplicationStatus installationResult = await vmdApplicationService.InstallAndStartAsync(device, type, ct);
            if (installationResult != CameraApplicationStatus.Ok)
            {
                string message = FormattableString.Invariant($"Failed to install latest {type} on: {device}");
                // For example, a VMD3-only camera whose install fails returns (false, message),
                // while a Vmd2 attempt failing with any status other than InvalidCredentials or
                // NoContact only logs a warning.
                if (type != RecordingType.Vmd2 || installationResult == CameraApplicationStatus.InvalidCredentials || installationResult == CameraApplicationStatus.NoContact)
                {
                    return (false, message);
                }

                Log.Warn(message);
            }

            return (true, null);
        }

        /// <summary>
        /// Two separate try blocks keep a failure to detect the installed version apart, in the
        /// message, from a failure to install or upgrade.
        /// </summary>
        private async Task InstallOrUpgradeVmdAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<CameraApplication> installedApplications, CancellationToken ct)
        {
            InstallCamera device = camerasSameSerial.First();
            InstalledVmdVersion latestInstalledVersion;
            try
            {
                // Detection can read action rules from the camera or its recorder, which is where
                // a VapixException may come from.
                latestInstalledVersion = await GetLatestInstalledVersionAsync(device, installedApplications, ct);
            }
            catch (VapixException ex)
            {
                throw new CameraInstallException($"Failed to retrieve latest VMD version installed on: {device}", CameraInstallStatus.VmdInstallationError, ex);
            }

            try
            {
                await HandleVmdInstallationAsync(camerasSameSerial, installedApplications, device, latestInstalledVersion, ct);
            }
            catch (VapixException ex)
            {
                throw new CameraInstallException($"Failed to install latest VMD on: {device}", CameraInstallStatus.VmdInstallationError, ex);
            }
        }

        private async Task HandleVmdInstallationAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<CameraApplication> installedApplications, InstallCamera device, InstalledVmdVersion latestInstalledVersion, CancellationToken ct)
        {
            // A version value not listed in these cases leaves the camera unchanged.
            switch (latestInstalledVersion)
            {
                case InstalledVmdVersion.None:
                    (bool isOk, string errorMessage) = await InstallLatestSupportedVmdAsync(device.ToDevice(), device.DeviceCapabilities, ct);
                    if (!isOk)
                    {
                        // The inner exception is null because this failure arrives as a status and
                        // message, not as an exception.
                        throw new CameraInstallException(errorMessage, CameraInstallStatus.VmdInstallationError, null);
                    }

                    break;
                case InstalledVmdVersion.Vmd4:
                    await HandleInstalledVmd4Async(camerasSameSerial, installedApplications, ct);
                    break;
                case InstalledVmdVersion.Vmd2:
                case InstalledVmdVersion.Vmd1:
                case InstalledVmdVersion.Vmd3:
                    // The upgrade service may return without any change, either for unsupported
                    // cameras or when the version is already current. It logs VapixExceptions from
                    // the upgrade itself rather than throwing them.
                    await vmdUpgradeService.UpgradeToLatestSupportedVmdAsync(device, latestInstalledVersion, ct);
                    break;
            }
        }

        private async Task HandleInstalledVmd4Async(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<CameraApplication> installedApplications, CancellationToken ct)
        {
            // The name match is exact and case-sensitive; VMD4 itself is detected under the name
            // "vmd", so this finds a leftover VMD3 next to it.
            bool vmd3IsInstalled = installedApplications.Any(application => application.Name.Equals("VMD3"));
            InstallCamera camera = camerasSameSerial.First();
            if (vmd3IsInstalled)
            {
                // The motion rule's conditions are read only when VMD3 is present, to learn
                // whether recordings still depend on it.
                IList<EventDescription> eventDescription = await GetMotionActionRuleEventDescriptionsAsync(camera, ct);
                bool isVmd3Used = await IsMotionActionRuleConfiguredWithVmd3Async(camera.ToDevice(), eventDescription, ct);
                // When VMD3 is in use, the upgrade service converts its configuration and action
                // rules itself, so the VMD4 configuration update below is skipped.
                await vmdUpgradeService.UpgradeVmd3ToVmd4Async(camera, isVmd3Used, ct);
                if (!isVmd3Used)
                {
                    await vmd4ConfigurationService.UpdateConfigurationAsync(camerasSameSerial);
                }
            }
            else if (await InstallAndStartVmd4Async(camera.ToDevice(), ct))
            {
                await vmd4ConfigurationService.UpdateConfigurationAsync(camerasSameSerial);
            }
            else
            {
                throw new CameraInstallException($"Failed to install latest VMD on: {camera.ToDevice()}", CameraInstallStatus.VmdInstallationError, null);
            }
        }

        private async Task<bool> InstallAndStartVmd4Async(Device device, CancellationToken ct)
        {
            CameraApplicationStatus installationResult = await vmdApplicationService.InstallAndStartAsync(device, RecordingType.Vmd4, ct);
            if (installationResult != CameraApplicationStatus.Ok)
            {
                Log.Warn($"Failed to install and start VMD 4 application. {device}, Result: {installationResult}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Names are checked from newest to oldest, so a camera listing both "vmd" and "VMD3"
        /// reports Vmd4. The action-rule lookup, which contacts a device, runs only when none of
        /// the three names is present.
        /// </summary>
        private async Task<InstalledVmdVersion> GetLatestInstalledVersionAsync(InstallCamera camera, IEnumerable<CameraApplication> installedApplications, CancellationToken ct)
        {
            IEnumerable<string> installedApplicationNames = installedApplications.Select(application => application.Name);
            if (installedApplicationNames.Contains("vmd"))
            {
                return InstalledVmdVersion.Vmd4;
            }

            if (installedApplicationNames.Contains("VMD3"))
            {
                return InstalledVmdVersion.Vmd3;
            }

            if (installedApplicationNames.Contains("VideoMotionDetection"))
            {
                return InstalledVmdVersion.Vmd2;
            }

            IList<EventDescription> actionRuleEventDescriptions = await GetMotionActionRuleEventDescriptionsAsync(camera, ct);
            if (IsMotionActionRuleConfiguredWithVmd1(actionRuleEventDescriptions))
            {
                return InstalledVmdVersion.Vmd1;
            }

            return InstalledVmdVersion.None;
        }

        /// <summary>
        /// Returns the condition list of the camera's motion recording rule, or an empty list when
        /// no rule matches.
        /// </summary>
        private async Task<IList<EventDescription>> GetMotionActionRuleEventDescriptionsAsync(InstallCamera camera, CancellationToken ct)
        {
            string recordingProviderSerialNumber = recordedVideoProviderService.Get(camera.SerialNumber);
            // Rules are read from the camera when the recorded-video provider's serial equals the
            // camera's serial. Otherwise they are read from the NVR when the camera records
            // through stream storage, and from the camera in any other case.
            Device storageDevice = camera.SerialNumber == recordingProviderSerialNumber
                ? camera.ToDevice()
                : camera.StorageInformation is StreamStorageInfo streamStorageInfo
                    ? streamStorageInfo.NvrDevice
                    : camera.ToDevice();

            IReadOnlyList<ActionRule> actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(storageDevice, camera.SerialNumber, ct);
            string motionActionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera.SerialNumber, camera.VideoSourceIndex, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);
            // The rule name must match exactly; with no match the empty list means neither VMD1
            // nor VMD3 is found in use.
            ActionRule matchedActionRule = actionRules.FirstOrDefault(actionRule => actionRule.Name.Equals(motionActionRuleName));
            return matchedActionRule?.ConditionDescriptions ?? new List<EventDescription>();
        }

        private async Task<bool> IsMotionActionRuleConfiguredWithVmd3Async(Device device, IEnumerable<EventDescription> eventDescriptions, CancellationToken ct)
        {
            // If VMD3 is not installed, the result is false without looking at the rule's
            // conditions.
            if (!await vmdApplicationService.IsApplicationInstalledAsync(device, RecordingType.Vmd3, ct))
            {
                Log.Debug("VMD 3 not installed on {0}", device);
                return false;
            }

            return eventDescriptions.Contains(RuleConditionApi.IsVideoMotionDetection3);
        }

        private static bool IsMotionActionRuleConfiguredWithVmd1(IEnumerable<EventDescription> eventDescriptions)
        {
            return eventDescriptions.Contains(RuleConditionApi.IsVideoMotion);
        }
    }
}
