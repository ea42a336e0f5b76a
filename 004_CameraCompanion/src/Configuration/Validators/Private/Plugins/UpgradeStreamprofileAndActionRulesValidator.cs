/*
 * Decides whether a camera's action rules and stream profiles need an upgrade. It reads the cached
 * stream profiles by camera id and converts the camera to its Vapix form, and the upgrade service
 * judges the two together. A needed upgrade yields a ConfigurationOutdatedError under the
 * UpgradeActionAndStreamProfiles priority; otherwise the result has no error.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Media.StreamProfiles;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.Validators.Private.Plugins
{
    internal class UpgradeStreamProfileAndActionRulesValidator : IConfigurationValidatorPlugin
    {
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IStreamProfilesCache streamProfilesCache;
        private readonly IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService;

        public UpgradeStreamProfileAndActionRulesValidator(
            IToVapixDeviceConverter toVapixDeviceConverter,
            IStreamProfilesCache streamProfilesCache,
            IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService)
        {
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.streamProfilesCache = streamProfilesCache;
            this.actionRuleStreamProfileUpgradeService = actionRuleStreamProfileUpgradeService;
        }

        public async Task<ValidationResult> ValidateAsync(Camera camera)
        {
            camera.RequiresNotNull(nameof(camera));

            // Both inputs are awaited one after the other: first the profiles, keyed by camera.Id,
            // then the Vapix conversion.
            var streamProfiles = await streamProfilesCache.GetStreamProfilesAsync(camera.Id);
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            // The decision itself is a synchronous call on the two fetched values.
            var isUpgradeNeeded = actionRuleStreamProfileUpgradeService.IsUpgradeNeeded(vapixCamera, streamProfiles);
            if (isUpgradeNeeded)
            {
                // The outdated case gets its own error type, separate from the ConfigurationError
                // and StorageError used by the other validators.
                Log.Warn($"Action rules and stream profile update needed for {camera}.");
                return new ValidationResult(
                    Priority.UpgradeActionAndStreamProfiles,
                    new ConfigurationOutdatedError(camera));
            }

            return new ValidationResult(Priority.UpgradeActionAndStreamProfiles);
        }
    }
}
