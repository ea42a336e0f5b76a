/*
 * Backs the storage control that shows and changes where a camera's recordings are stored on a
 * recorder. The constructor takes the camera, its current storage and the callbacks from the
 * storage control parameters. OnLoadedAsync then fills the device info and capabilities and checks
 * whether the recorder setup is still valid. Status and size properties read the stored storage
 * and the reinstall flag. The select-recorder command builds a wizard camera from the loaded
 * values, shows the add-network-share wizard and, on confirmation, starts the storage change.
 * FinishStorageConfiguration pushes the maximum age to the existing storage unless a new storage
 * was just chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using IViewService = Axis.UI.Mvvm.IViewService;
using RelayCommand = Axis.UI.Mvvm.RelayCommand;
using RelayCommandAsync = Axis.UI.Mvvm.RelayCommandAsync;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SetupWizard;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage;
using Common.Extensions;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    internal class AcrStreamStorageControlViewModel : ViewModelBase, IAcrStreamStorageControlViewModel
    {
        private readonly IViewService viewService;
        private readonly IPasswordService passwordService;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IWizardCameraFactory wizardCameraFactory;
        private readonly IChangeAcrStreamStorageService changeAcrStreamStorageService;
        private readonly INvrStreamStorageVerifier nvrStreamStorageVerifier;
        private readonly INetworkShareWebLinkService networkShareWebLinkService;
        private readonly Camera camera;
        private readonly Action configurationCompleted;
        private readonly Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider;
        private readonly Func<AddNetworkShareWizardParams, IAddNetworkShareWizardDialogViewModel> addNetworkShareWizardProvider;
        /// <summary>
        /// Read each time it is used, so the day count reflects the value the caller holds when the
        /// dialog is confirmed or the configuration finishes.
        /// </summary>
        private readonly Func<int?> getMaxNumberOfDays;
        private DeviceCapabilities deviceCapabilities;
        private bool isMultiplePortDevice;
        private bool isMultipleViewDevice;
        /// <summary>
        /// Set from the recorder verifier in OnLoadedAsync; while true it overrides the status text
        /// and makes IsConfigurationOk false.
        /// </summary>
        private bool needToReinstall;
        private int videoSourceCount;
        /// <summary>
        /// Set once the wizard is confirmed, so a later FinishStorageConfiguration does not also
        /// update the max age of the storage being replaced.
        /// </summary>
        private bool isConfiguringNewStorage;

        public AcrStreamStorageControlViewModel(
            StorageControlParameters storageControlParameters,
            IViewService viewService,
            IPasswordService passwordService,
            IDeviceInfoCache deviceInfoCache,
            IDeviceCapabilitiesCache deviceCapabilitiesCache,
            Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider,
            Func<AddNetworkShareWizardParams, IAddNetworkShareWizardDialogViewModel> provider,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IWizardCameraFactory wizardCameraFactory,
            IChangeAcrStreamStorageService changeAcrStreamStorageService,
            INvrStreamStorageVerifier nvrStreamStorageVerifier,
            INetworkShareWebLinkService networkShareWebLinkService)
        {
            this.viewService = viewService;
            this.wizardStorageCameraViewModelProvider = wizardStorageCameraViewModelProvider;
            addNetworkShareWizardProvider = provider;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.wizardCameraFactory = wizardCameraFactory;
            this.changeAcrStreamStorageService = changeAcrStreamStorageService;
            this.nvrStreamStorageVerifier = nvrStreamStorageVerifier;
            this.networkShareWebLinkService = networkShareWebLinkService;
            this.passwordService = passwordService;
            this.deviceInfoCache = deviceInfoCache;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
            getMaxNumberOfDays = storageControlParameters.GetMaxNumberOfDays;
            OpenSelectRecorderDialogCommand = new RelayCommand(OpenSelectRecorderDialog);
            camera = storageControlParameters.Camera;
            configurationCompleted = storageControlParameters.ConfigurationCompleted;
            // Null when the current storage is not a stream storage or there is none; most
            // properties below treat null as "no storage configured".
            StreamStorage = storageControlParameters.CurrentStorage as Devices.Storage.StreamStorage;
            CompanionRecorderWebLinkCommand = new RelayCommandAsync(OpenWebLinkAsync);
            TroubleshootingCommand = new RelayCommand(storageControlParameters.OpenStorageTroubleshooting);
        }

        public ICommand OpenSelectRecorderDialogCommand { get; }

        public ICommand TroubleshootingCommand { get; }

        public ICommand CompanionRecorderWebLinkCommand { get; }

        public Devices.Storage.StreamStorage StreamStorage { get; }

        /// <summary>
        /// The reinstall message wins over any storage status, and with no storage and no reinstall
        /// needed it reports that installing is possible.
        /// </summary>
        public string StatusText
        {
            get
            {
                if (needToReinstall)
                {
                    return Properties.Resources.StorageDialogViewModel_NeedToReinstall;
                }

                return StreamStorage == null ? Properties.Resources.StorageDialogViewModel_OkToInstall : StorageStatusTextConverter.GetStatusText(StreamStorage);
            }
        }

        public bool ShowStatusAsLink => needToReinstall;

        public string StorageSize => GetStorageSize();

        public string DisplayText => Properties.Resources.CameraConfiguration_StorageNetworkShare;

        public bool IsConfigurationOk => StreamStorage != null && !needToReinstall;

        /// <summary>
        /// Never false: null only when there is no storage and no reinstall is needed, otherwise
        /// true.
        /// </summary>
        public bool? HasStorageOrNull => StreamStorage == null && !needToReinstall ? (bool?)null : true;

        /// <summary>
        /// Always returns true. With an existing storage it starts the max-age update on the
        /// recorder and camera but does not wait for it to finish.
        /// </summary>
        public bool FinishStorageConfiguration()
        {
            if (isConfiguringNewStorage || StreamStorage == null)
            {
                return true;
            }

            changeAcrStreamStorageService.UpdateMaxAgeAsync(camera.Device, StreamStorage.NvrSerial, StreamStorage.StorageId,
                getMaxNumberOfDays(), CancellationToken.None).FailOnFaulted();

            return true;
        }

        public bool IsStorageUsed()
        {
            return StreamStorage != null;
        }

        /// <summary>
        /// Must complete before the select-recorder command is used, because CreateWizardCamera
        /// reads the port, view, video source and capability fields set here.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            var deviceInfo   = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);
			isMultiplePortDevice = deviceInfo.IsMultiplePortDevice;
			isMultipleViewDevice = deviceInfo.IsMultipleViewDevice;
            videoSourceCount = deviceInfo.VideoSourceCount;
            deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);

            var isNvrConfigurationOk = await nvrStreamStorageVerifier.IsStorageOkAsync(camera);
            needToReinstall = !isNvrConfigurationOk;
            // Raised after needToReinstall is updated, so bound status, link and configuration-ok
            // properties are read again with the new value.
            NotifyAllPropertiesChanged();
        }

        private void OpenSelectRecorderDialog()
        {
            Log.Info("ControlEvent - Opening the select recorder dialog.");

            var wizardCamera = CreateWizardCamera();
            var wizardStorageCameraViewModels = new List<IWizardStorageCameraViewModel>
            {
                wizardStorageCameraViewModelProvider(wizardCamera)
            };

            // The wizard receives a list with only this camera's view model, and later reads its
            // first entry back after UpdateWizardCamera.
            var viewModel = addNetworkShareWizardProvider(new AddNetworkShareWizardParams(wizardStorageCameraViewModels, passwordService.Password));
            var result = viewService.ShowDialog<AddNetworkShareWizardDialog>(viewModel);
            // Only an explicit confirmation starts the change; a cancelled or closed dialog leaves
            // the storage untouched.
            if (result == true)
            {
                isConfiguringNewStorage = true;
                var selectedNvr = viewModel.TryGetSelectedNvr();
                var wizardStorageCameraViewModel = wizardStorageCameraViewModels.First();
                viewModel.UpdateWizardCamera(wizardStorageCameraViewModel);
                // IsStorageUsed is evaluated now, so it reports whether the camera had a storage
                // before the change. The change task is not awaited, and configurationCompleted
                // runs right away without waiting for it.
                changeAcrStreamStorageService.ChangeStorageAsync(wizardCamera, selectedNvr, getMaxNumberOfDays(), IsStorageUsed(), CancellationToken.None).FailOnFaulted();
                configurationCompleted();
            }
        }

        private WizardCamera CreateWizardCamera()
        {
			return wizardCameraFactory.Create(camera, "model", isMultiplePortDevice, isMultipleViewDevice, videoSourceCount, "firmware", string.Empty, deviceCapabilities, ProductType.Camera);
        }

        /// <summary>
        /// Opens the recorder web page, preferring the recorder serial stored on the current
        /// storage and otherwise using the tunnel serial from the camera's connection info.
        /// </summary>
        private async Task OpenWebLinkAsync()
        {
            string nvrSerialNumber;
            if (StreamStorage != null)
            {
                nvrSerialNumber = StreamStorage.NvrSerial;
            }
            else
            {
                var connectionInfo = await deviceConnectionInfoCache.GetAsync(camera.SerialNumber);
                var serial = connectionInfo.Tunnel?.SerialNumber;
                // Without a tunnel serial there is no recorder to open, so it logs a warning and
                // returns without opening a link.
                if (serial == null)
                {
                    Log.Warn($"No serialNumber found for {connectionInfo}");
                    return;
                }
                nvrSerialNumber = serial;
            }
            var nvrConnectionInfo = await deviceConnectionInfoCache.GetAsync(nvrSerialNumber);
            await networkShareWebLinkService.OpenNvrWebLinkAsync(this, nvrConnectionInfo);
        }

        /// <summary>
        /// Returns an empty string when there is no storage. Otherwise it divides the size in KB by
        /// 1,000,000, so 2,000,000 KB is formatted as 2.
        /// </summary>
        private string GetStorageSize()
        {
            var totalStorage = StreamStorage?.TotalSizeInKB / 1000000; // Scale down to GB
            if (totalStorage == null)
            {
                return string.Empty;
            }
            return StorageStatusTextConverter.FormatStorageSize(totalStorage.Value);
        }
    }
}
