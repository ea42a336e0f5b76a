/*
 * Runs the add-NVR wizard dialog for one camera and sends the user's choice down the matching
 * configuration path. It gathers device info and capabilities to build a WizardCamera. That camera
 * is wrapped in the single storage-camera view model the wizard receives, together with the
 * current password, and the dialog is shown. After a confirmed dialog, an NVR that supports the
 * disk CGI, or any mini camera, is handled by IChangeStreamStorageService and yields null. Every
 * other confirmed choice, including one with no selected NVR, goes to
 * IConfigureNetworkShareService, whose result is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Dialog;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites.Access.Password;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    internal class NvrWizardDialogService : INvrWizardDialogService
    {
        private readonly Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider;
        private readonly Func<AddNetworkShareWizardParams, IAddNetworkShareWizardDialogViewModel> addNetworkShareWizardDialogViewModelProvider;
        private readonly IWizardCameraFactory wizardCameraFactory;
        private readonly IViewService viewService;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IPasswordService passwordService;
        private readonly IChangeStreamStorageService changeStreamStorageService;
        private readonly IConfigureNetworkShareService configureNetworkShareService;

        public NvrWizardDialogService(
            Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider,
            Func<AddNetworkShareWizardParams, IAddNetworkShareWizardDialogViewModel> addNetworkShareWizardDialogViewModelProvider,
            IWizardCameraFactory wizardCameraFactory,
            IViewService viewService,
            IDeviceCapabilitiesCache deviceCapabilitiesCache,
            IDeviceInfoCache deviceInfoCache,
            IPasswordService passwordService,
            IChangeStreamStorageService changeStreamStorageService,
            IConfigureNetworkShareService configureNetworkShareService)
        {
            
            this.wizardStorageCameraViewModelProvider = wizardStorageCameraViewModelProvider;
            this.addNetworkShareWizardDialogViewModelProvider = addNetworkShareWizardDialogViewModelProvider;
            this.wizardCameraFactory = wizardCameraFactory;
            this.viewService = viewService;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
            this.deviceInfoCache = deviceInfoCache;
            this.passwordService = passwordService;
            this.changeStreamStorageService = changeStreamStorageService;
            this.configureNetworkShareService = configureNetworkShareService;
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or the stream-storage path is taken. Otherwise
        /// it returns the configuration built by ConfigureNetworkShareAsync, which can itself be
        /// null.
        /// </summary>
        public async Task<StorageConfiguration> OpenAddNvrDialogAsync(Camera camera)
        {
            Log.Info("ControlEvent - Opening the network share dialog.");

            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);

            var wizardCamera = await CreateWizardCameraAsync(camera, deviceInfo);

            var wizardStorageCameras = new List<IWizardStorageCameraViewModel>
            {
                wizardStorageCameraViewModelProvider(wizardCamera)
            };

            // The wizard gets only this camera plus the current password from the password
            // service.
            var wizardParams = new AddNetworkShareWizardParams(wizardStorageCameras, passwordService.Password);

            var addNetworkShareWizardDialogViewModel = addNetworkShareWizardDialogViewModelProvider(wizardParams);
            
            var dialogResult = viewService.ShowDialog<AddNvrWizardDialog>(addNetworkShareWizardDialogViewModel);

            // ShowDialog yields a nullable bool, so both false and null count as cancelled.
            if (dialogResult == true)
            {
                var selectedNvr = addNetworkShareWizardDialogViewModel.TryGetSelectedNvr();
                
                // A null NVR skips this branch and reaches ConfigureNetworkShareAsync with
                // selectedNvr null, which then reads the share details from the view model.
                if (selectedNvr != null)
                {
                    // Either condition is enough, so a mini camera takes this path even with an
                    // NVR that lacks disk CGI support.
                    if (selectedNvr.SupportsDiskCgi || deviceInfo.HardwareId.IsMiniCamera())
                    {
                        // This call gets no cancellation, and the method returns null rather than
                        // a configuration on this path.
                        await changeStreamStorageService.ChangeStorageAsync(wizardCamera, selectedNvr, null, true, CancellationToken.None);
                        return null;
                    }
                }

                return await configureNetworkShareService.ConfigureNetworkShareAsync(
                    selectedNvr,
                    addNetworkShareWizardDialogViewModel,
                    wizardCamera,
                    CancellationToken.None);
            }
            
            return null;
        }

        /// <summary>
        /// Combines the cached device info's multi-port, multi-view and video-source-count values
        /// with capabilities looked up by serial number. Model and firmware are passed as fixed
        /// strings, and the product type is always Camera.
        /// </summary>
        private async Task<WizardCamera> CreateWizardCameraAsync(Camera camera, DeviceInfo deviceInfo)
        {
            var deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);
            
            return wizardCameraFactory.Create(camera, "model", deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice, deviceInfo.VideoSourceCount, "firmware", string.Empty, deviceCapabilities, ProductType.Camera);
        }
    }
}
