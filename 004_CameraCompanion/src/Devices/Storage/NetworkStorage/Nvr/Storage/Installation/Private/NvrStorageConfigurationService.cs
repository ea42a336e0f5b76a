/*
 * Installs a newly chosen NVR as the storage target for one wizard camera. It first sets up the
 * NVR admin user, then re-creates the NVR device from the factory and puts it into the camera's
 * storage information. After that it configures the NVR, installs and configures its add-ons, and
 * sets up stream storage. The steps run strictly one after another, and each later step works with
 * the re-created device. The camera's rebuilt storage information is what the method returns.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.Applications.Addons;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private
{
    /// <summary>
    /// Runs the whole NVR setup for one camera by calling the injected services in a fixed order.
    /// </summary>
    internal class NvrStorageConfigurationService : INvrStorageConfigurationService
    {
        private readonly IAddonInstallationService addonInstallationService;
        private readonly INvrStreamStorageInstallationService nvrStreamStorageInstallationService;
        private readonly IPasswordService passwordService;
        private readonly INvrUserInstallation nvrUserInstallation;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrConfigurationService nvrConfigurationService;

        public NvrStorageConfigurationService(
            IAddonInstallationService addonInstallationService,
            INvrStreamStorageInstallationService nvrStreamStorageInstallationService,
            IPasswordService passwordService,
            INvrUserInstallation nvrUserInstallation,
            IDeviceFactory deviceFactory,
            INvrConfigurationService nvrConfigurationService)
        {
            this.addonInstallationService = addonInstallationService;
            this.nvrStreamStorageInstallationService = nvrStreamStorageInstallationService;
            this.passwordService = passwordService;
            this.nvrUserInstallation = nvrUserInstallation;
            this.deviceFactory = deviceFactory;
            this.nvrConfigurationService = nvrConfigurationService;
        }

        /// <summary>
        /// The camera's StorageInformation must already be a StreamStorageInfo, or the precondition
        /// check fails. The returned object is the replacement built by
        /// UpdateTunnelStorageInfoCredentials, not the instance that was passed in.
        /// </summary>
        public async Task<StreamStorageInfo> InstallNewStorageAsync(WizardCamera wizardCamera, int? maxDays, CancellationToken ct)
        {
            Parameter.RequiresNotNull(wizardCamera);
            Parameter.Requires(wizardCamera.StorageInformation is StreamStorageInfo);

            var newNvr = ((StreamStorageInfo)wizardCamera.StorageInformation).NvrDevice;

            await nvrUserInstallation.InstallAdminAndUpdateRootUserAsync(newNvr, ct);
            // The device is re-created by serial number after the user change. That new instance
            // then replaces the one inside the camera's storage information, so NVR configuration,
            // add-on installation and stream storage all see it rather than the instance held
            // before.
            newNvr = deviceFactory.Create(newNvr.SerialNumber);
            UpdateTunnelStorageInfoCredentials(wizardCamera, newNvr);

            await nvrConfigurationService.InstallAsync(newNvr, ct);
            Log.Info($"Installing addons on NVR {newNvr}.");
            await addonInstallationService.InstallAndConfigureAsync(newNvr, ProductType.PritaRo, ct);
            Log.Info("Configuring NVR tunnel with volumes.");
            // Stream storage is set up for this single camera only. A null maxDays becomes 30: for
            // example, null gives 30 days and 7 gives 7 days.
            await nvrStreamStorageInstallationService.InstallAsync(new[] { wizardCamera }, passwordService.Password, ct, maxDays ?? 30);

            return (StreamStorageInfo)wizardCamera.StorageInformation;
        }

        /// <summary>
        /// StreamStorageInfo is rebuilt, not changed in place. Name, update flag, installed-on
        /// serial number, credential and retention days are copied across, and only the NVR device
        /// is swapped. If the storage information is any other type, the camera is left untouched.
        /// </summary>
        private static void UpdateTunnelStorageInfoCredentials(WizardCamera wizardCamera, Device nvrDevice)
        {
            if (wizardCamera.StorageInformation is StreamStorageInfo storageInformation)
            {
                wizardCamera.StorageInformation = new StreamStorageInfo(nvrDevice, storageInformation.Name, storageInformation.ShouldBeUpdated, storageInformation.DeviceInstalledOnThisNvrSerialNumber, storageInformation.Credential,
                    storageInformation.RetentionTimeInDays);
            }
        }
    }
}
