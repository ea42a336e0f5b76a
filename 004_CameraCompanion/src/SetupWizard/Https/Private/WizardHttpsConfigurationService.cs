/*
 * Configures HTTPS on wizard cameras by passing each camera to IHttpsConfigurationService. The
 * entry method keeps one camera per serial number and drops any camera whose firmware version is
 * unsupported or cannot be parsed. It then configures the remaining cameras one at a time, each
 * inside a logging context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Https;
using Common.Extensions;

namespace CameraCompanion.SetupWizard.Https.Private
{
    internal class WizardHttpsConfigurationService : IWizardHttpsConfigurationService
    {
        private readonly IHttpsConfigurationService httpsConfigurationService;

        public WizardHttpsConfigurationService(IHttpsConfigurationService httpsConfigurationService)
        {
            this.httpsConfigurationService = httpsConfigurationService;
        }

        public async Task ConfigureHttpsAndUpdateCacheAsync(IEnumerable<WizardCamera> wizardCameras)
        {
            Parameter.RequiresNotNull(wizardCameras, nameof(wizardCameras));

            // DistinctBy keeps the first camera for each serial, so a device listed twice is
            // configured only once. The query is lazy and is evaluated by the loop.
            var httpsWizardCameras = wizardCameras.DistinctBy(c => c.SerialNumber)
                .Where(FirmwareSupportsHttps);

            foreach (var wizardDevice in httpsWizardCameras)
                await Log.Context(() => ConfigureSecurityModeAsync(wizardDevice));
        }

        private Task ConfigureSecurityModeAsync(WizardCamera wizardCamera)
        {
            return httpsConfigurationService.ConfigureHttpsAsync(wizardCamera.ProductType, wizardCamera);
        }

        private static bool FirmwareSupportsHttps(WizardCamera wizardCamera)
        {
            var firmwareVersionStatus = SupportedFirmwareVersionChecker.IsHttpsSupported(
                wizardCamera.FirmwareVersion,
                wizardCamera.ProductType);

            // An unparsable version is logged and treated as unsupported. Any other status except
            // Supported also skips the camera.
            if (firmwareVersionStatus == FirmwareVersionStatus.Unparsable)
            {
                Log.Warn($"Failed to parse firmware version of {wizardCamera}.");
                return false;
            }

            return firmwareVersionStatus == FirmwareVersionStatus.Supported;
        }
    }
}
