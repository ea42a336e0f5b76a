/*
 * Sets up a new NVR as stream storage for one wizard camera and returns that camera's updated
 * storage info. It finds the single NVR the camera affects, installs the admin user with the site
 * password, and rebuilds the device object from its serial number. It then points the camera's
 * storage info at that rebuilt device before running NVR configuration, installing addons and
 * configuring the tunnel with volumes. The order matters, because each later step works with the
 * rebuilt device and with storage info that refers to it.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Applications.Addons;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using Axis.Core.Logging;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.Tunnel
{
    internal class NvrStorageConfigurationService : INvrStorageConfigurationService
    {
        private readonly IAddonInstallationService addonInstallationService;
        private readonly INvrTunnelStorageInstallationService nvrTunnelConfigurationService;
        private readonly IPasswordService passwordService;
        private readonly INvrUserInstallation nvrUserInstallation;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrConfigurationService nvrConfigurationService;

        public NvrStorageConfigurationService(IAddonInstallationService addonInstallationService,
            INvrTunnelStorageInstallationService nvrTunnelConfigurationService,
            IPasswordService passwordService,
            INvrUserInstallation nvrUserInstallation,
            IDeviceFactory deviceFactory,
            INvrConfigurationService nvrConfigurationService)
        {
            this.addonInstallationService = addonInstallationService;
            this.nvrTunnelConfigurationService = nvrTunnelConfigurationService;
            this.passwordService = passwordService;
            this.nvrUserInstallation = nvrUserInstallation;
            this.deviceFactory = deviceFactory;
            this.nvrConfigurationService = nvrConfigurationService;
        }

        public async Task<StreamStorageInfo> InstallNewStorageAsync(WizardCamera wizardCamera, int? maxDays, CancellationToken ct)
        {
            Parameter.RequiresNotNull(wizardCamera);
            // The cast in the return statement depends on this precondition.
            Parameter.Requires(wizardCamera.StorageInformation is StreamStorageInfo);

            // Single throws unless exactly one NVR is affected, so zero or several matching NVRs
            // stop the installation here.
            var newNvr = nvrTunnelConfigurationService.GetAffectedNvrDevices(new[] { wizardCamera })
                .ToList().Single();

            await nvrUserInstallation.InstallAdminAndUpdateRootUserAsync(newNvr, passwordService.Password, ct);
            // The device is rebuilt from its serial number after the user update, so every later
            // step uses the factory's object and not the one created before the admin user
            // changed.
            newNvr = deviceFactory.Create(newNvr.SerialNumber);

            // This must run before the tunnel installation, which receives the wizard camera and
            // so sees the storage info bound to the rebuilt NVR.
            UpdateTunnelStorageInfoCredentials(wizardCamera, newNvr);

            await nvrConfigurationService.InstallAsync(newNvr, ct);

            Log.Info($"Installing addons on NVR {newNvr}.");
            await addonInstallationService.InstallAndConfigureAsync(newNvr, ProductInfo.ProductType.PritaRo, ct);

            Log.Info($"Configuring NVR tunnel with volumes.");

            // When no retention limit is given, maxDays falls back to 30.
            await nvrTunnelConfigurationService.InstallAsync(new[] { wizardCamera }, passwordService.Password, ct, maxDays ?? 30);

            return (StreamStorageInfo)wizardCamera.StorageInformation;
        }

        /// <summary>
        /// Replaces the storage info with a new StreamStorageInfo bound to nvrDevice, copying the
        /// name, update flag and installed-on serial number; any other storage type is left
        /// unchanged.
        /// </summary>
        private static void UpdateTunnelStorageInfoCredentials(WizardCamera wizardCamera, Device nvrDevice)
        {
            if (wizardCamera.StorageInformation is StreamStorageInfo storageInfo)
            {
                wizardCamera.StorageInformation = new StreamStorageInfo(nvrDevice,
                    storageInfo.Name,
                    storageInfo.ShouldBeUpdated,
                    storageInfo.DeviceInstalledOnThisNvrSerialNumber);
            }
        }
    }
}
