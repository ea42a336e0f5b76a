/*
 * Decides whether a camera that records to storage has motion detection set up, returning a result
 * tagged with Priority.MotionAcapInstallation in every branch. A camera with no selected storage
 * passes at once. Devices whose capabilities report VMD Lite support pass only when VMD Lite is
 * configured. Other devices pass when a known motion detection application is installed, or else
 * when the camera's motion recording action rule uses the video motion condition. Any failure
 * carries a ConfigurationError for the camera.
 */
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Applications;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.VmdLite;

namespace CameraCompanion.Configuration.Validators.Private.Plugins
{
    internal class MotionAcapValidator : IConfigurationValidatorPlugin
    {
        private readonly IInstalledApplicationsCache installedApplicationsCache;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        private readonly IActionRuleCache actionRuleCache;
        private readonly IVmdLiteConfigurationCache vmdLiteConfigurationCache;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly IActionRuleFilterer actionRuleFilterer;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IDeviceInfoCache deviceInfoCache;

        public MotionAcapValidator(IInstalledApplicationsCache installedApplicationsCache, IDeviceCapabilitiesCache deviceCapabilitiesCache,
            IActionRuleCache actionRuleCache, IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
            IVmdLiteConfigurationCache vmdLiteConfigurationCache, IActionRuleFilterer actionRuleFilterer, ISelectedStorageService selectedStorageService, IDeviceInfoCache deviceInfoCache)
        {
            this.installedApplicationsCache = installedApplicationsCache;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
            this.actionRuleCache = actionRuleCache;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.vmdLiteConfigurationCache = vmdLiteConfigurationCache;
            this.actionRuleFilterer = actionRuleFilterer;
            this.selectedStorageService = selectedStorageService;
            this.deviceInfoCache = deviceInfoCache;
        }

        public async Task<ValidationResult> ValidateAsync(Camera camera)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(camera);

            // A null selected storage ends the check with a passing result before any device cache
            // is queried.
            if (await selectedStorageService.GetSelectedStorageAsync(camera.Id) == null)
            {
                Axis.Core.Logging.Log.Info($"No storage selected for {camera}. No VMD validation required.");
                return new ValidationResult(Priority.MotionAcapInstallation);
            }

            // The capability flag alone picks the branch, so a VMD Lite device is never checked
            // for installed applications or action rules, even if they would pass.
            if ((await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber)).HasVmdLiteSupport)
            {
                return await GetVmdLiteValidationResultAsync(camera);
            }

            return await GetVmdValidationResultAsync(camera);
        }

        private async Task<ValidationResult> GetVmdLiteValidationResultAsync(Camera camera)
        {
            // Only the cached VMD Lite configuration state decides this branch; there is no
            // fallback.
            if (await vmdLiteConfigurationCache.IsVmdLiteConfiguredAsync(camera.SerialNumber))
            {
                return new ValidationResult(Priority.MotionAcapInstallation);
            }

            return new ValidationResult(Priority.MotionAcapInstallation, new ConfigurationError(camera));
        }

        private async Task<ValidationResult> GetVmdValidationResultAsync(Camera camera)
        {
            var apps = await installedApplicationsCache.GetInstalledApplicationsAsync(camera.SerialNumber);
            // Names are compared with default string equality, so the match is exact and
            // case-sensitive: "VMD3" matches but "vmd3" does not.
            string[] vmdApplications = {"VideoMotionDetection", "VMD3", "vmd"};

            // Any one installed application with one of these names is enough to pass.
            if (apps.Contains(acap => vmdApplications.Contains(acap.Name)))
            {
                return new ValidationResult(Priority.MotionAcapInstallation);
            }

            // Without a known application, the camera can still pass through a motion recording
            // action rule.
            if (await IsMotionActionRuleConfiguredWithVmd1Async(camera))
            {
                return new ValidationResult(Priority.MotionAcapInstallation);
            }

            return new ValidationResult(Priority.MotionAcapInstallation, new ConfigurationError(camera));
        }

        private async Task<bool> IsMotionActionRuleConfiguredWithVmd1Async(Camera camera)
        {
            var actionRules = await actionRuleCache.GetActionRulesAsync(camera.Device.SerialNumber);
            // Only rules the filterer treats as recording rules for this camera are searched for
            // the expected name.
            var filteredActionRules = actionRuleFilterer.FilterOnRecordingActionRules(camera.SerialNumber, actionRules);

            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.SerialNumber);
            // The expected rule name depends on the serial number, the video source index and the
            // device's multi-port and multi-view flags, so each camera of a multi-view device
            // looks for its own rule.
            var motionActionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera.SerialNumber, camera.VideoSourceIndex, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice);

            // The first filtered rule whose name matches exactly is used; later rules with the
            // same name are ignored.
            ActionRule actionRule = filteredActionRules.FirstOrDefault(a => a.Name.Equals(motionActionRuleName));
            // No matching rule gives false, and a matching rule only counts when its condition
            // descriptions include the video motion condition.
            return actionRule?.ConditionDescriptions.Contains(RuleConditionApi.IsVideoMotion) ?? false;
        }
    }
}
