/*
 * Runs as an installation plugin for one physical device, given all install cameras sharing its
 * serial, and brings motion detection onto it. Devices with VMD Lite support only get a default
 * configuration added. For other devices, the latest installed VMD version is detected from
 * application names and, failing that, from the motion recording action rule. That version then
 * selects a fresh install, an upgrade through IVmdUpgradeService, or the VMD4 reconciliation path.
 * VapixException failures on both top-level paths are logged and swallowed, so the installation
 * call itself completes.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.ActionRules;
    using Axis.Vapix.Applications;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.ActionRules;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.MotionDetection.Vmd3;
    using CameraCompanion.Recordings.MotionDetection.Vmd4;
    using CameraCompanion.Recordings.MotionDetection.VmdLite;
    using CameraCompanion.SetupWizard.InstallCameras;

    using global::Common.FeatureToggling;
    using Devices.Applications;

    internal class VmdService : IAcapInstallationPlugin
    {
        private readonly IVmdUpgradeService vmdUpgradeService;
        private readonly IVmd3ApplicationService vmd3ApplicationService;
        private readonly IVmd4ApplicationService vmd4ApplicationService;
        private readonly IVmdLiteConfigurationService vmdLiteConfigurationService;
        private readonly IActionRuleService actionRuleService;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly Cameras.IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IFeatureToggleService featureToggleService;

        public VmdService(
            IVmdUpgradeService vmdUpgradeService,
            IVmd3ApplicationService vmd3ApplicationService,
            IVmd4ApplicationService vmd4ApplicationService,
            IVmdLiteConfigurationService vmdLiteConfigurationService,
            IActionRuleService actionRuleService,
            IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
            Cameras.IToVapixDeviceConverter toVapixDeviceConverter,
            IFeatureToggleService featureToggleService)
        {
            this.vmdUpgradeService = vmdUpgradeService;
            this.vmd3ApplicationService = vmd3ApplicationService;
            this.vmd4ApplicationService = vmd4ApplicationService;
            this.vmdLiteConfigurationService = vmdLiteConfigurationService;
            this.actionRuleService = actionRuleService;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.featureToggleService = featureToggleService;
        }

        public async Task InstallApplicationAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<CameraApplication> installedApplications, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camerasSameSerial, nameof(camerasSameSerial));
            // The list must be non-empty because the first camera stands for the whole device in
            // every step below.
            Parameter.Requires(camerasSameSerial.Any(), nameof(camerasSameSerial));

            var device = camerasSameSerial.First();
            if (device.DeviceCapabilities.HasVmdLiteSupport)
            {
                try
                {
                    await vmdLiteConfigurationService.AddDefaultConfigurationIfMissingAsync(device.ToCamera(), ct);
                }
                catch (VapixException e)
                {
                    // A failure here is only logged, and the method returns normally.
                    Log.Warn($"Failed to add default VMD Lite application. {device}. Error: {e}.");
                }
            }
            else
            {
                await InstallOrUpgradeVmdAsync(camerasSameSerial, installedApplications, ct);
            }
        }

        private async Task InstallOrUpgradeVmdAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<CameraApplication> installedApplications, CancellationToken ct)
        {
            var device = camerasSameSerial.First();
            try
            {
                // Version detection and the following install or upgrade are both inside this try,
                // so a VapixException from either ends VMD handling for the device with a warning.
                var latestInstalledVersion = await GetLatestInstalledVersionAsync(device, installedApplications, ct);
                await HandleVmdInstallationAsync(camerasSameSerial, installedApplications, device, latestInstalledVersion, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to retrieve latest VMD version installed on: {device}. {e.Message}");
            }
        }

        private async Task HandleVmdInstallationAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<CameraApplication> installedApplications, InstallCamera device, InstalledVmdVersion latestInstalledVersion, CancellationToken ct)
        {
            // Any version value without a case leaves the device untouched.
            switch (latestInstalledVersion)
            {
                case InstalledVmdVersion.None:
                    await InstallLatestSupportedVmdAsync(camerasSameSerial, ct);
                    break;
                case InstalledVmdVersion.Vmd4:
                    await HandleInstalledVmd4Async(camerasSameSerial, installedApplications, ct);
                    break;
                case InstalledVmdVersion.Vmd1:
                case InstalledVmdVersion.Vmd2:
                case InstalledVmdVersion.Vmd3:
                    // Vmd1 to Vmd3 are handed to the upgrade service together with the detected
                    // version.
                    await vmdUpgradeService.UpgradeToLatestSupportedVmdAsync(device, latestInstalledVersion, ct);
                    break;
            }
        }

        /// <summary>
        /// Handles a device where the "vmd" application is installed and the Vmd4Enabled toggle is
        /// on.
        /// </summary>
        private async Task HandleInstalledVmd4Async(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<CameraApplication> installedApplications, CancellationToken ct)
        {
            // The name is compared with string.Equals, so only an exact, case-sensitive "VMD3"
            // counts.
            var isVmd3ApplicationInstalled = installedApplications.Any(application => application.Name.Equals("VMD3"));
            var camera = camerasSameSerial.First();
            if (isVmd3ApplicationInstalled)
            {
                var motionActionConditions = await GetMotionActionRuleEventDescriptionsAsync(camera, ct);
                var isVmd3Used = await IsMotionActionRuleConfiguredWithVmd3Async(camera.ToDevice(), motionActionConditions, ct);
                await vmdUpgradeService.UpgradeVmd3ToVmd4Async(camera, isVmd3Used, ct);
                // When a motion rule still uses VMD3, the VMD4 configuration is not pushed after
                // the upgrade call; otherwise it is updated for all cameras of the device.
                if (!isVmd3Used)
                {
                    await vmd4ApplicationService.UpdateConfigurationAsync(camerasSameSerial);
                }
            }
            else
            {
                // A non-Ok status from installing and starting is logged, not thrown, so the
                // configuration update below still follows.
                await InstallAndStartVmd4Async(camera.ToDevice(), ct);
                await vmd4ApplicationService.UpdateConfigurationAsync(camerasSameSerial);
            }
        }

        private async Task<bool> InstallAndStartVmd4Async(Device device, CancellationToken ct)
        {
            var result = await vmd4ApplicationService.InstallAndStartAsync(device, ct);
            if (result != CameraApplicationStatus.Ok)
            {
                Log.Warn($"Failed to install and start VMD 4 application. {device}, Result: {result}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs when neither a known VMD application nor a VMD1 motion rule was found.
        /// </summary>
        private async Task InstallLatestSupportedVmdAsync(IEnumerable<InstallCamera> camerasSameSerial, CancellationToken ct)
        {
            var device = camerasSameSerial.First();
            // VMD4 is preferred when the device supports both; with neither capability, nothing is
            // installed.
            if (device.DeviceCapabilities.HasVmd4Support)
            {
                await vmd4ApplicationService.InstallAndStartAsync(device.ToDevice(), ct);
            }
            else if (device.DeviceCapabilities.HasVmd3Support)
            {
                await vmd3ApplicationService.InstallAndStartAsync(device.ToDevice(), ct);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first hit wins: for example, with both "vmd" and
        /// "VMD3" installed, Vmd4 is returned when the Vmd4Enabled toggle is on and Vmd3 when it is
        /// off. All name matches are exact and case-sensitive.
        /// </summary>
        private async Task<InstalledVmdVersion> GetLatestInstalledVersionAsync(InstallCamera camera, IEnumerable<CameraApplication> installedApplications, CancellationToken ct)
        {
            var installedVmdApplicationNames = installedApplications.Select(application => application.Name);
            if (installedVmdApplicationNames.Contains("vmd") && featureToggleService.Vmd4Enabled)
            {
                return InstalledVmdVersion.Vmd4;
            }

            if (installedVmdApplicationNames.Contains("VMD3"))
            {
                return InstalledVmdVersion.Vmd3;
            }

            if (installedVmdApplicationNames.Contains("VideoMotionDetection"))
            {
                return InstalledVmdVersion.Vmd2;
            }

            // Reached only when none of the three application names is present; only here does
            // detection make device requests through the action rule service.
            var motionActionConditions = await GetMotionActionRuleEventDescriptionsAsync(camera, ct);
            if (IsMotionActionRuleConfiguredWithVmd1(motionActionConditions))
            {
                return InstalledVmdVersion.Vmd1;
            }

            return InstalledVmdVersion.None;
        }

        private async Task<IList<EventDescription>> GetMotionActionRuleEventDescriptionsAsync(InstallCamera camera, CancellationToken ct)
        {
            // Converted once, so the same camera object serves both the rule listing and the
            // rule-name lookup.
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(vapixCamera.Device, ct);
            var motionActionRuleName = await recordActionRuleNameBuilder.GetMotionActionRuleNameAsync(vapixCamera);
            var motionActionRule = actionRules.FirstOrDefault(actionRule => actionRule.Name.Equals(motionActionRuleName));

            // A missing motion rule yields an empty condition list rather than null.
            return motionActionRule?.ConditionDescriptions ?? new List<EventDescription>();
        }

        private async Task<bool> IsMotionActionRuleConfiguredWithVmd3Async(Device device, IEnumerable<EventDescription> eventDescriptions, CancellationToken ct)
        {
            bool IsMotionConfiguredWithVmd3(EventDescription eventDescription)
            {
                return eventDescription.IsVideoMotionDetection3();
            }

            // If the VMD3 application is absent on the device, the conditions are not inspected
            // and false is returned.
            var isVmd3ApplicationInstalled = await vmd3ApplicationService.IsApplicationInstalledAsync(device, ct);
            if (!isVmd3ApplicationInstalled)
            {
                Log.Debug("VMD 3 not installed on {0}", device); 
                return false;
            }

            var result = eventDescriptions.Contains(IsMotionConfiguredWithVmd3);

            return result;
        }

        /// <summary>
        /// Unlike the VMD3 check, this makes no device query and depends only on the passed
        /// conditions.
        /// </summary>
        private static bool IsMotionActionRuleConfiguredWithVmd1(IEnumerable<EventDescription> eventDescriptions)
        {
            bool IsMotionConfiguredWithVmd1(EventDescription eventDescription)
            {
                return eventDescription.IsVideoMotion();
            }

            var result = eventDescriptions.Contains(IsMotionConfiguredWithVmd1);

            return result;
        }
    }
}
