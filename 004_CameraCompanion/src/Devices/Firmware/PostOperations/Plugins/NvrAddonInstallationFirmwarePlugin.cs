/*
 * NVR post-firmware plugin that logs the start and then runs add-on installation and configuration
 * for the device through the add-on installation service.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Applications.Addons;
using CameraCompanion.Devices.ProductInfo;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.Firmware.PostOperations.Plugins
{
    public class NvrAddonInstallationFirmwarePlugin : INvrPostFirmwarePlugin
    {
        private readonly IAddonInstallationService addonInstallationService;

        public NvrAddonInstallationFirmwarePlugin(IAddonInstallationService addonInstallationService)
        {
            this.addonInstallationService = addonInstallationService;
        }

        /// <summary>
        /// Installs and configures add-ons for the PritaRo product type; this runs without
        /// cancellation.
        /// </summary>
        public Task ExecuteAsync(Device nvrDevice)
        {
            Log.Info($"Starting post firmware upgrade addon installation for {nvrDevice}.");

            // The task is returned unawaited, so a failure surfaces where
            // PostFirmwareUpgradeService awaits it, and later NVR plugins then do not run.
            return addonInstallationService.InstallAndConfigureAsync(nvrDevice, ProductType.PritaRo, CancellationToken.None);
        }

        public bool CanExecute(NvrExecutionTrigger trigger)
        {
            // Same trigger as the HTTPS and IPv6 plugins, so all three run on a dialog upgrade.
            return trigger == NvrExecutionTrigger.NvrDialogUpgraded;
        }
    }
}
