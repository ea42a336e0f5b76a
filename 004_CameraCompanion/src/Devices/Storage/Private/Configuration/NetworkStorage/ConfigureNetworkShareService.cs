/*
 * Turns a choice made in the add-network-share wizard into a StorageConfiguration for one camera,
 * with a progress dialog shown. If an NVR was picked, any existing share on the camera is
 * unmounted first and the NVR is prepared through IChangeNetworkStorageService. Otherwise the
 * share details held by the wizard view model are used. The camera is then mapped as its own
 * recorded-video provider, and when that mapping changes, old stream storage is cleaned up and
 * stream profile action rules are installed. Finally the share address is checked for
 * auto-configurable NAS support, and that flag is wrapped with the share info in the result.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    internal class ConfigureNetworkShareService : IConfigureNetworkShareService
    {
        private readonly IProgressService progressService;
        private readonly INasService nasService;
        private readonly IPrepareStorageService prepareStorageService;
        private readonly IChangeNetworkStorageService changeNetworkStorageService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly ICleanUpStorageConfigurationService cleanUpStorageConfigurationService;
        private readonly IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation;

        public ConfigureNetworkShareService(
            IProgressService progressService,
            INasService nasService,
            IPrepareStorageService prepareStorageService,
            IChangeNetworkStorageService changeNetworkStorageService,
            IRecordedVideoProviderService recordedVideoProviderService,
            ICleanUpStorageConfigurationService cleanUpStorageConfigurationService,
            IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation)
        {
            
            this.progressService = progressService;
            this.nasService = nasService;
            this.prepareStorageService = prepareStorageService;
            this.changeNetworkStorageService = changeNetworkStorageService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.cleanUpStorageConfigurationService = cleanUpStorageConfigurationService;
            this.streamProfileActionRuleInstallation = streamProfileActionRuleInstallation;
        }

        public async Task<StorageConfiguration> ConfigureNetworkShareAsync(SelectableNvr selectedNvr, IAddNetworkShareWizardDialogViewModel addNetworkShareWizardDialogViewModel, WizardCamera wizardCamera, CancellationToken ct)
        {
            return await progressService.ShowProgressDialogAsync(
                    ChangeOrUpdateStorageAsync(selectedNvr, addNetworkShareWizardDialogViewModel, wizardCamera, ct),
                    Resources.StorageConfiguration_Configuring,
                    Resources.NetworkShareAutoConfig_Configuring);
        }

        /// <summary>
        /// Returns null when no share information is available. The provider mapping and the
        /// cleanup still run in that case, because they come before the null check in
        /// ConnectNetworkShareAsync.
        /// </summary>
        private async Task<StorageConfiguration> ChangeOrUpdateStorageAsync(SelectableNvr selectedNvr, IAddNetworkShareWizardDialogViewModel addNetworkShareWizardDialogViewModel, WizardCamera wizardCamera, CancellationToken ct)
        {
            // The WizardCamera is converted twice in this method: here for the camera's serial
            // number and device, and again below for the action rule installation.
            var camera = wizardCamera.ToInstallCamera().ToCamera();
            
            NetworkShareInfo shareInformation;
            
            // A null NVR sends this path to the wizard view model, which supplies the share
            // details for the camera's serial number.
            if (selectedNvr == null)
            {
                shareInformation = addNetworkShareWizardDialogViewModel.GetShareInformation(camera.SerialNumber);
            }
            else
            {
                // This progress dialog is nested inside the outer one opened by
                // ConfigureNetworkShareAsync.
                shareInformation = await progressService.ShowProgressDialogAsync(
                    PrepareNetworkShareInfoAsync(selectedNvr, camera, ct),
                    Resources.StorageConfiguration_Configuring,
                    Resources.NetworkShareAutoConfig_Configuring);
            }
            
            // Get returns the serial currently recorded as this camera's video provider. The next
            // line then maps the camera to its own serial.
            var previousSerialNumber = recordedVideoProviderService.Get(camera.SerialNumber);
            recordedVideoProviderService.AddOrUpdate(camera.SerialNumber, camera.SerialNumber);

            // For example, a camera previously mapped to another serial has its stream storage for
            // that serial cleaned up and its action rules reinstalled. A camera already mapped to
            // itself skips both steps.
            if (previousSerialNumber != camera.SerialNumber)
            {
                await cleanUpStorageConfigurationService.CleanUpStreamStorageAsync(camera, previousSerialNumber, ct);

                // The rule installation is given CancellationToken.None, so cancelling ct does not
                // interrupt it once the cleanup has finished.
                await streamProfileActionRuleInstallation.InstallAsync(new[] {wizardCamera.ToInstallCamera()}, CancellationToken.None);
            }
            
            return await ConnectNetworkShareAsync(shareInformation, camera);
        }

        /// <summary>
        /// A VapixException while removing the camera's current share is only logged, so NVR
        /// installation goes ahead. Other exceptions propagate to the caller.
        /// </summary>
        private async Task<NetworkShareInfo> PrepareNetworkShareInfoAsync(SelectableNvr selectedNvr, Camera camera, CancellationToken ct)
        {
            try
            {
                await prepareStorageService.UnmountAndUnbindExistingNetworkShareAsync(camera.Device, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to unmount and unbind existing network share. {e.Message}");
            }

            return await changeNetworkStorageService.InstallNvrAndUpdateNvrUsersAsync(selectedNvr, camera.SerialNumber, ct);
        }

        private async Task<StorageConfiguration> ConnectNetworkShareAsync(NetworkShareInfo networkShareInfo, Camera camera)
        {
            // Null share info yields a null configuration and skips the NAS probe.
            if (networkShareInfo == null)
            {
                return null;
            }
            
            Log.Info("A network share with path {0} will be added to camera {1}.", networkShareInfo.Path, camera);
            
            // The probe ignores cancellation because it is given CancellationToken.None.
            var isAutoConfigurableNas = await nasService.IsAutoConfigurableNasAsync(networkShareInfo.Address, CancellationToken.None);

            return new StorageConfiguration(networkShareInfo, isAutoConfigurableNas);
        }
    }
}
