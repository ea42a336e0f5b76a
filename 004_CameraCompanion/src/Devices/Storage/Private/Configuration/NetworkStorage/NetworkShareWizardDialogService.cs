/*
 * Shows a wizard dialog that connects one camera to a network share and returns the resulting
 * StorageConfiguration, or null when nothing is connected. The camera's capabilities and device
 * info are loaded from the caches to build a wizard camera, which is wrapped in a one-item
 * view-model list and shown modally together with the stored password. If the user confirms and
 * picked an NVR, any existing share on the camera is unmounted first, and then the NVR is
 * installed under a progress dialog. Without an NVR, the share details typed into the dialog are
 * used. Either way, the share address is then checked for auto-configurable NAS support before the
 * configuration is built.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites.Access.Password;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    internal class NetworkShareWizardDialogService : INetworkShareWizardDialogService
    {
        /// <summary>
        /// Called once per dialog opening to get the view model for the single camera shown in the
        /// wizard.
        /// </summary>
        private readonly Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider;
        /// <summary>
        /// Called once per dialog opening with the camera list and password to get the dialog's
        /// view model. The same instance is then queried after the dialog closes.
        /// </summary>
        private readonly Func<AddNetworkShareWizardParams, IAddNetworkShareWizardDialogViewModel> addNetworkShareWizardDialogViewModelProvider;
        private readonly IWizardCameraFactory wizardCameraFactory;
        private readonly IViewService viewService;
        private readonly IChangeNetworkStorageService changeNetworkStorageService;
        private readonly IProgressService progressService;
        private readonly INasService nasService;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IPasswordService passwordService;
        private readonly IPrepareStorageService prepareStorageService;

        public NetworkShareWizardDialogService(
            Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider,
            Func<AddNetworkShareWizardParams, IAddNetworkShareWizardDialogViewModel> addNetworkShareWizardDialogViewModelProvider,
            IWizardCameraFactory wizardCameraFactory,
            IViewService viewService,
            IChangeNetworkStorageService changeNetworkStorageService,
            IProgressService progressService,
            INasService nasService,
            IDeviceCapabilitiesCache deviceCapabilitiesCache,
            IDeviceInfoCache deviceInfoCache,
            IPasswordService passwordService,
            IPrepareStorageService prepareStorageService)
        {
            this.wizardStorageCameraViewModelProvider = wizardStorageCameraViewModelProvider;
            this.addNetworkShareWizardDialogViewModelProvider = addNetworkShareWizardDialogViewModelProvider;
            this.wizardCameraFactory = wizardCameraFactory;
            this.viewService = viewService;
            this.changeNetworkStorageService = changeNetworkStorageService;
            this.progressService = progressService;
            this.nasService = nasService;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
            this.deviceInfoCache = deviceInfoCache;
            this.passwordService = passwordService;
            this.prepareStorageService = prepareStorageService;
        }

        /// <summary>
        /// Returns null in two cases: the dialog was not confirmed, or the chosen path produced no
        /// share info (see ConnectNetworkShareAsync).
        /// </summary>
        public async Task<StorageConfiguration> OpenConnectNetworkShareDialogAsync(Camera camera)
        {
            Log.Info("ControlEvent - Opening the network share dialog.");
            // Both cache lookups finish before anything is shown, so the dialog opens only after
            // they complete.
            var wizardCamera = await CreateWizardCameraAsync(camera);
            var wizardStorageCameras = new List<IWizardStorageCameraViewModel>
                                           {
                                               wizardStorageCameraViewModelProvider(wizardCamera)
                                           };

            var viewModel = addNetworkShareWizardDialogViewModelProvider(new AddNetworkShareWizardParams(wizardStorageCameras, passwordService.Password));

            // Only a result equal to true counts as OK. Cancel, closing the window or any other
            // value falls through to the null return.
            var selectedButton = viewService.ShowDialog<AddNetworkShareWizardDialog>(viewModel);
            const bool windowButtonOkResult = true;
            if (selectedButton == windowButtonOkResult)
            {
                // A null result means no NVR was picked. ConfigureNetworkShareAsync then reads the
                // manually entered share instead.
                var selectedNvr = viewModel.TryGetSelectedNvr();
                // No cancellation token is passed, so NVR preparation started from here runs to
                // completion or failure.
                return await ConfigureNetworkShareAsync(selectedNvr, viewModel, camera, CancellationToken.None);
            }
            return null;
        }

        private async Task<WizardCamera> CreateWizardCameraAsync(Camera camera)
        {
            var deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);
            // The multi-port, multi-view and video-source-count values come from the device info
            // cache. The capabilities come from the capabilities cache, and the product type is
            // fixed to Camera.
            return wizardCameraFactory.Create(camera, "model", deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice, deviceInfo.VideoSourceCount, "firmware", string.Empty, deviceCapabilities, ProductInfo.ProductType.Camera);
        }

        private async Task<StorageConfiguration> ConfigureNetworkShareAsync(SelectableNvr selectedNvr, IAddNetworkShareWizardDialogViewModel addNetworkShareWizardDialogViewModel, Camera camera, CancellationToken ct)
        {
            // A null NVR reads the share details from the dialog, keyed by the camera's serial
            // number. Otherwise the whole preparation task runs behind a progress dialog with the
            // configuring title and message.
            var networkShareInfo = selectedNvr == null
                                       ? addNetworkShareWizardDialogViewModel.GetShareInformation(camera.SerialNumber)
                                       : await progressService.ShowProgressDialogAsync(
                                             PrepareNetworkShareInfoAsync(selectedNvr, camera, ct),
                                             Properties.Resources.StorageConfiguration_Configuring,
                                             Properties.Resources.NetworkShareAutoConfig_Configuring);
            return await ConnectNetworkShareAsync(networkShareInfo, camera);
        }

        private async Task<NetworkShareInfo> PrepareNetworkShareInfoAsync(SelectableNvr selectedNvr, Camera camera, CancellationToken ct)
        {
            // The existing share is unmounted and unbound before the NVR is installed. A
            // VapixException here is only logged, so installation still goes ahead. Any other
            // exception propagates out through the progress dialog.
            try
            {
                await prepareStorageService.UnmountAndUnbindExistingNetworkShareAsync(camera.Device, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to unmount and unbind existing network share. {e.Message}");
            }

            // The share info returned by the NVR install becomes the input to
            // ConnectNetworkShareAsync.
            return await changeNetworkStorageService.InstallNvrAndUpdateNvrUsersAsync(selectedNvr, camera.SerialNumber, ct);
        }

        private async Task<StorageConfiguration> ConnectNetworkShareAsync(NetworkShareInfo networkShareInfo, Camera camera)
        {
            // A null share info, from either path, ends the flow without probing the NAS.
            if (networkShareInfo == null)
            {
                return null;
            }

            Log.Info("A network share with path {0} will be added to camera {1}.", networkShareInfo.Path, camera);

            // The NAS probe uses only the share address. Its result is stored in the configuration
            // next to the share info.
            var isAutoConfigurableNas = await nasService.IsAutoConfigurableNasAsync(networkShareInfo.Address, CancellationToken.None);
            var result = new StorageConfiguration(networkShareInfo, isAutoConfigurableNas);
            return result;
        }
    }
}
