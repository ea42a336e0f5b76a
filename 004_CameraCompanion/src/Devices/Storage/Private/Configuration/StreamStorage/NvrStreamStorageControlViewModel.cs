/*
 * View model for the recorder-based storage section of one camera's storage settings. The
 * constructor takes the camera, the current storage and callbacks from StorageControlParameters
 * and builds three commands. OnLoadedAsync fills the device details, the reinstall flag and the
 * title, then raises change notifications, because most computed properties depend on those
 * fields. Confirming the select-recorder dialog hands the change either to the stream storage
 * service or to the network share services, then signals completion. FinishStorageConfiguration
 * pushes the current day limit to the existing stream storage unless a new storage is being set
 * up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard;
using ICommand = System.Windows.Input.ICommand;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    internal class NvrStreamStorageControlViewModel : Axis.UI.Mvvm.ViewModelBase, INvrStreamStorageControlViewModel
    {
        private readonly Axis.UI.Mvvm.IViewService viewService;
        private readonly Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider;
        private readonly Func<AddNetworkShareWizardParams, IAddNetworkShareWizardDialogViewModel> addNetworkShareWizardProvider;
        private readonly Sites.Access.Password.IPasswordService passwordService;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        /// <summary>
        /// This is a delegate and is called at each use, so the value read is the one current when
        /// the dialog is confirmed or configuration finishes, not the value at construction.
        /// </summary>
        private readonly Func<int?> getMaxNumberOfDays;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IWizardCameraFactory wizardCameraFactory;
        private readonly IChangeStreamStorageService changeStreamStorageService;
        private readonly INvrStreamStorageVerifier nvrStreamStorageVerifier;
        private readonly INetworkShareWebLinkService networkShareWebLinkService;
        private readonly IConfigureNetworkShareService configureNetworkShareService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IChangeNetworkStorageService changeNetworkStorageService;
        private readonly IDeviceModelService deviceModelService;
        private DeviceCapabilities deviceCapabilities;
        private readonly Camera camera;
        private readonly Action configurationCompleted;
        private bool isMultiplePortDevice;
        private bool isMultipleViewDevice;
        /// <summary>
        /// This is set by OnLoadedAsync and drives StatusText, ShowStatusAsLink, IsConfigurationOk
        /// and HasStorageOrNull.
        /// </summary>
        private bool needToReinstall;
        private int videoSourceCount;
        private string hardwareId;
        /// <summary>
        /// This is set to true once a recorder dialog is confirmed and is not cleared in this
        /// class. From then on FinishStorageConfiguration skips the retention update.
        /// </summary>
        private bool isConfiguringNewStorage;

        public NvrStreamStorageControlViewModel(StorageControlParameters storageControlParameters,
            Axis.UI.Mvvm.IViewService viewService,
            Sites.Access.Password.IPasswordService passwordService,
            IDeviceInfoCache deviceInfoCache,
            IDeviceCapabilitiesCache deviceCapabilitiesCache,
            Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider,
            Func<AddNetworkShareWizardParams, IAddNetworkShareWizardDialogViewModel> provider,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IWizardCameraFactory wizardCameraFactory,
            IChangeStreamStorageService changeStreamStorageService,
            INvrStreamStorageVerifier nvrStreamStorageVerifier,
            INetworkShareWebLinkService networkShareWebLinkService,
            IConfigureNetworkShareService configureNetworkShareService,
            IRecordedVideoProviderService recordedVideoProviderService,
            IChangeNetworkStorageService changeNetworkStorageService,
            IDeviceModelService deviceModelService)
        {
            this.viewService = viewService;
            this.wizardStorageCameraViewModelProvider = wizardStorageCameraViewModelProvider;
            addNetworkShareWizardProvider = provider;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.wizardCameraFactory = wizardCameraFactory;
            this.changeStreamStorageService = changeStreamStorageService;
            this.nvrStreamStorageVerifier = nvrStreamStorageVerifier;
            this.networkShareWebLinkService = networkShareWebLinkService;
            this.configureNetworkShareService = configureNetworkShareService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.changeNetworkStorageService = changeNetworkStorageService;
            this.deviceModelService = deviceModelService;
            this.passwordService = passwordService;
            this.deviceInfoCache = deviceInfoCache;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
            getMaxNumberOfDays = storageControlParameters.GetMaxNumberOfDays;
            
            OpenSelectRecorderDialogCommand = new Axis.UI.Mvvm.RelayCommandAsync(OpenSelectRecorderDialogAsync);

            camera = storageControlParameters.Camera;
            configurationCompleted = storageControlParameters.ConfigurationCompleted;

            // The as-cast leaves this null when the current storage is of another type, and null
            // then means no stream storage in every property below.
            StreamStorage = storageControlParameters.CurrentStorage as Devices.Storage.StreamStorage;
            
            CompanionRecorderWebLinkCommand = new Axis.UI.Mvvm.RelayCommandAsync(OpenWebLinkAsync);
  
            TroubleshootingCommand = new Axis.UI.Mvvm.RelayCommand(storageControlParameters.OpenStorageTroubleshooting);
        }

        public ICommand OpenSelectRecorderDialogCommand { get; }
        public ICommand TroubleshootingCommand { get; }
        public ICommand CompanionRecorderWebLinkCommand { get; }

        public Devices.Storage.StreamStorage StreamStorage { get; }

        /// <summary>
        /// The reinstall message takes precedence over the install prompt, which takes precedence
        /// over the converter's text for an existing storage.
        /// </summary>
        public string StatusText
        {
            get
            {
                if (needToReinstall)
                {
                    return CameraCompanion.Properties.Resources.StorageDialogViewModel_NeedToReinstall;
                }

                if (StreamStorage == null)
                {
                    return CameraCompanion.Properties.Resources.StorageDialogViewModel_OkToInstall;
                }

                return StorageStatusTextConverter.GetStatusText(StreamStorage);
            }
        }

        public bool ShowStatusAsLink => needToReinstall;

        public string StorageSize => GetStorageSize();

        /// <summary>
        /// This is true when the device that the recorded video provider returns for this camera
        /// carries the camera's own serial number.
        /// </summary>
        public bool HasQuota => recordedVideoProviderService.GetDevice(camera.SerialNumber).SerialNumber == camera.SerialNumber;

        public string DisplayText => CameraCompanion.Properties.Resources.CameraConfiguration_StorageNetworkShare;

        public bool IsConfigurationOk => StreamStorage != null && !needToReinstall;

        /// <summary>
        /// This never returns false. It returns null only when there is no stream storage and no
        /// reinstall is needed. For example, no storage with a reinstall flagged gives true.
        /// </summary>
        public bool? HasStorageOrNull
        {
            get
            {
                if (StreamStorage == null && needToReinstall == false)
                {
                    return null;
                }

                return true;
            }
        }

        public string StorageTitle
        {
            get => Get<string>();
            private set => Set(value);
        }

        /// <summary>
        /// This always returns true. The retention update is started without awaiting, and
        /// FailOnFaulted handles a failure of that task.
        /// </summary>
        public bool FinishStorageConfiguration()
        {
            if (isConfiguringNewStorage || StreamStorage == null)
            {
                return true;
            }

            changeStreamStorageService.UpdateMaxAgeAsync(camera.Device, StreamStorage.NvrSerial, StreamStorage.StorageId, getMaxNumberOfDays(), System.Threading.CancellationToken.None).FailOnFaulted();

            return true;
        }

        public bool IsStorageUsed()
        {
            return StreamStorage != null;
        }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync().ConfigureAwait(false);

            // The fields filled from here are used by CreateWizardCamera, so the recorder dialog
            // relies on this method having completed.
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device).ConfigureAwait(false);
            isMultiplePortDevice = deviceInfo.IsMultiplePortDevice;
            isMultipleViewDevice = deviceInfo.IsMultipleViewDevice;
            videoSourceCount = deviceInfo.VideoSourceCount;
            hardwareId = deviceInfo.HardwareId;

            deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber).ConfigureAwait(false);
            
            // The verifier reports whether the storage is OK, so the result is negated. This holds
            // even when StreamStorage is null.
            needToReinstall = !await nvrStreamStorageVerifier.IsStorageOkAsync(camera).ConfigureAwait(false);

            var modelInfo = StreamStorage != null
                ? await deviceModelService.GetModelInfoAsync(StreamStorage.NvrSerial).ConfigureAwait(false)
                : null;

            // When there is no stream storage, or the model service gives no model name, the title
            // falls back to the resource text.
            StorageTitle = modelInfo?.ModelName ?? Resources.Storage_ObbeVia_Recorder;

            // Every property is notified because the status, size and flag properties are computed
            // and have no setters that would raise change events.
            NotifyAllPropertiesChanged();
        }

        private async Task OpenSelectRecorderDialogAsync()
        {
            Log.Info("ControlEvent - Opening the select recorder dialog.");

            var wizardCamera = CreateWizardCamera();
            var storageSelectCameras = new List<IWizardStorageCameraViewModel> { wizardStorageCameraViewModelProvider(wizardCamera), };
            var viewModel = addNetworkShareWizardProvider(new AddNetworkShareWizardParams(storageSelectCameras, passwordService.Password));
            // ShowDialog returns a nullable bool, so only an explicit true applies a change. False
            // or null leaves everything as it was.
            var result = viewService.ShowDialog<AddNvrWizardDialog>(viewModel);

            if (result == true)
            {
                isConfiguringNewStorage = true;

                var selectedRecorder = viewModel.TryGetSelectedNvr();

                // The list holds exactly one camera view model, so First returns the one created
                // for this camera.
                var storageCamera = storageSelectCameras.First();

                viewModel.UpdateWizardCamera(storageCamera);
                
                // A recorder with disk CGI, or a camera whose hardware id counts as a mini camera,
                // goes through the stream storage change. Anything else, including a null
                // selection, goes through the network share setup.
                if (selectedRecorder != null && (selectedRecorder.SupportsDiskCgi || hardwareId.IsMiniCamera()))
                {
                    // This is not awaited, so configurationCompleted below runs while the storage
                    // change may still be in progress.
                    changeStreamStorageService.ChangeStorageAsync(wizardCamera, selectedRecorder, getMaxNumberOfDays(), IsStorageUsed(), System.Threading.CancellationToken.None).FailOnFaulted();
                }
                else
                {
                    // The network share is configured and awaited first, because its result is the
                    // storage handed to the change service on the next step, which is not awaited.
                    var newStorage = await configureNetworkShareService.ConfigureNetworkShareAsync(selectedRecorder, viewModel, wizardCamera, System.Threading.CancellationToken.None).ConfigureAwait(false);

                    changeNetworkStorageService.ConfigureNewNetworkShareAsync(camera, newStorage, System.Threading.CancellationToken.None).FailOnFaulted();
                }

                configurationCompleted();
            }
        }

        private WizardCamera CreateWizardCamera()
        {
            // Fixed literal model and firmware texts are passed. The port, view, source count and
            // capability arguments come from fields that OnLoadedAsync fills.
            return wizardCameraFactory.Create(camera, "model", isMultiplePortDevice, isMultipleViewDevice, videoSourceCount, "firmware", string.Empty, deviceCapabilities, ProductType.Camera);
        }

        private async Task OpenWebLinkAsync()
        {
            string nvrSerialNumber;
            // With a stream storage, its recorder serial is used. Otherwise the recorder is taken
            // from the camera's tunnel in the connection cache, and a missing tunnel serial ends
            // the command after a warning.
            if (StreamStorage != null)
            {
                nvrSerialNumber = StreamStorage.NvrSerial;
            }
            else
            {
                var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(camera.SerialNumber).ConfigureAwait(false);

                nvrSerialNumber = deviceConnectionInfo.Tunnel?.SerialNumber;
                if (nvrSerialNumber == null)
                {
                    Log.Warn($"No serialNumber found for {deviceConnectionInfo}");
                    return;
                }
            }

            // Connection info is fetched a second time, this time for the recorder, because the
            // web link opens the recorder and not the camera.
            var connectionInfo = await deviceConnectionInfoCache.GetAsync(nvrSerialNumber).ConfigureAwait(false);
            await networkShareWebLinkService.OpenNvrWebLinkAsync(this, connectionInfo).ConfigureAwait(false);
        }

        private string GetStorageSize()
        {
            // Dividing kilobytes by 1,000,000 gives decimal gigabytes. For example, 4,000,000 KB
            // gives 4 to the formatter, and a null storage or size gives an empty string.
            var storageSize = (StreamStorage?.TotalSizeInKB / 1_000_000);
            if (storageSize != null)
            {
                return StorageStatusTextConverter.FormatStorageSize((long)storageSize);
            }

            return string.Empty;
        }
    }
}
