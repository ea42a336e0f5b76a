/*
 * Builds and holds the configuration row for one camera. The constructor creates per-camera child
 * view models and commands from factory delegates, keyed by the camera or its id, and keeps the
 * shared commands as passed in. It then starts a device lookup that is not awaited and that fills
 * the device-type flags later. It also subscribes to connection status changes for this camera's
 * serial number, and that subscription lives until the camera is removed. ConnectionStatus and
 * three of the flags go through the base class's keyed Get/Set, while IsSultanDevice and
 * HasExternalRecordedVideoProvider are plain auto-properties.
 */
#region

using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.ImageSettings;
using CameraCompanion.Cameras.Rotation;
using CameraCompanion.Configuration.NetworkSettings;
using CameraCompanion.Configuration.Private.Cameras.Private.DoorStation;
using CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings;
using CameraCompanion.Configuration.Private.Cameras.Private.Recordings;
using CameraCompanion.Configuration.Private.Cameras.Private.Status;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.FactoryDefault;
using CameraCompanion.Devices.Notifications;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Restart;
using CameraCompanion.Devices.Restore;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.SDCard;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Media.Audio.Configuration;
using CameraCompanion.Recordings.Info;
using CameraCompanion.Recordings.Profiles.Settings;
using CameraCompanion.Recordings.RecordedVideoProvider;

#endregion

namespace CameraCompanion.Configuration.Private.Cameras.Private {
    internal class CameraConfigurationViewModel : ViewModelBase, ICameraConfigurationViewModel {
        /// <summary>
        /// Kept as a field because RetrieveDeviceInformationAsync reads it; the other services it
        /// needs are passed in as arguments instead.
        /// </summary>
        private readonly ISultanDeviceService sultanDeviceService;

        public CameraConfigurationViewModel(Camera camera,
                                            Func<CameraId, IOpenVideoSettingsDialogCommand> openVideoSettingsDialogCommandProvider,
                                            Func<CameraId, IOpenDoorStationSettingsDialogCommand> doorStationSettingsDialogCmdProvider,
                                            Func<CameraId, IFormatSDCardCommand> formatSDCardCommandProvider,
                                            Func<CameraId, ICameraSnapshotViewModel> cameraSnapshotViewModelProvider,
                                            Func<Camera, ICameraNameViewModel> cameraNameViewModelProvider,
                                            Func<StatusViewModelParameters, IStatusViewModel> statusViewModelProvider,
                                            Func<ToggleRecordingViewModelParameters, IToggleRecordingViewModel> toggleRecordingProvider,
                                            Func<CameraId, IStorageSettingsViewModel> storageSettingsViewModelProvider,
                                            Func<Camera, IAudioConfigurationViewModel> audioConfigurationViewModelProvider,
                                            IDeviceInfoCache deviceInfoCache,
                                            IConnectionStatusService connectionStatusService,
                                            IDisposer disposer,
                                            ISultanDeviceService sultanDeviceService,
                                            IRecordedVideoProviderService recordedVideoProviderService,
                                            IRotateClockwiseCommand rotateClockwiseCommand,
                                            IRotateCounterclockwiseCommand rotateCounterclockwiseCommand,
                                            IOpenImageSettingsDialogCommand openImageSettingsDialogCommand,
                                            IOpenNetworkSettingsDialogCommand openNetworkSettingsDialogCommand,
                                            IOpenNotificationSettingsDialogCommand openNotificationSettingsDialogCommand,
                                            IFactoryDefaultCommand factoryDefaultCommand,
                                            IRestartCommand restartCommand,
                                            IRestoreCommand restoreCommand,
                                            ITimeSettingsCommand timeSettingsCommand) {
            // Must be assigned before the lookup starts further down, because
            // RetrieveDeviceInformationAsync uses this field before its first await.
            this.sultanDeviceService = sultanDeviceService;
            // Camera must be set before BuildToggleParameter, the Camera.Id reads below and the
            // device lookup, all of which read this property.
            Camera = camera;

            CameraSnapshotViewModel = cameraSnapshotViewModelProvider(camera.Id);
            CameraNameViewModel = cameraNameViewModelProvider(camera);
            // The two recording view models differ only in their RecordingInfoType, and
            // HasActiveRecordings checks both of them.
            ContinuousRecordingSettingsViewModel = toggleRecordingProvider(BuildToggleParameter(RecordingInfoType.Continuous));
            MotionRecordingSettingsViewModel = toggleRecordingProvider(BuildToggleParameter(RecordingInfoType.Motion));
            StorageSettingsViewModel = storageSettingsViewModelProvider(camera.Id);
            // Built after StorageSettingsViewModel because the status view takes that view model's
            // OpenStorageDialogCommand.
            StatusViewModel = statusViewModelProvider(new StatusViewModelParameters(Camera.Id, StorageSettingsViewModel.OpenStorageDialogCommand));
            AudioConfigurationViewModel = audioConfigurationViewModelProvider(Camera);

            // Unlike the commands assigned after this block, these three are created per camera
            // id.
            OpenVideoSettingsDialogCommand = openVideoSettingsDialogCommandProvider(Camera.Id);
            FormatSDCardCommand = formatSDCardCommandProvider(Camera.Id);
            OpenDoorStationSettingsDialogCommand = doorStationSettingsDialogCmdProvider(Camera.Id);
            // These act on the selected camera (or device), which the list selects before a button
            // of its row runs.
            RotateClockwiseCommand = rotateClockwiseCommand;
            RotateCounterclockwiseCommand = rotateCounterclockwiseCommand;
            OpenImageSettingsDialogCommand = openImageSettingsDialogCommand;
            OpenNetworkSettingsDialogCommand = openNetworkSettingsDialogCommand;
            OpenNotificationSettingsDialogCommand = openNotificationSettingsDialogCommand;
            FactoryDefaultCommand = factoryDefaultCommand;
            RestartCommand = restartCommand;
            RestoreCommand = restoreCommand;
            TimeSettingsCommand = timeSettingsCommand;

            // The task is not awaited, so the constructor returns before the flags are filled;
            // IsSultanDevice and HasExternalRecordedVideoProvider read false until their lookups
            // finish.
            RetrieveDeviceInformationAsync(deviceInfoCache, recordedVideoProviderService).FailOnFaulted();
            // Notifications for other serial numbers are dropped, and each matching notification
            // overwrites ConnectionStatus. The filter captures the constructor's camera, so it
            // keeps that serial number even after UpdateCamera.
            var disposable = connectionStatusService.ConnectionStatusChanged
                                                    .Where(n => n.SerialNumber == camera.SerialNumber)
                                                    .Subscribe(notification => { ConnectionStatus = notification.NewStatus; });
            // The subscription is tied to removal of the camera id rather than to this view
            // model's own lifetime.
            disposer.DisposeWhenCameraIsRemoved(disposable, camera.Id);
        }

        /// <summary>
        /// Replaced only through UpdateCamera, which leaves the child view models holding whatever
        /// they were built from.
        /// </summary>
        public Camera Camera { get; private set; }
        public ICameraSnapshotViewModel CameraSnapshotViewModel { get; }
        public ICameraNameViewModel CameraNameViewModel { get; }
        public IStatusViewModel StatusViewModel { get; }
        public IToggleRecordingViewModel ContinuousRecordingSettingsViewModel { get; }
        public IToggleRecordingViewModel MotionRecordingSettingsViewModel { get; }
        public IStorageSettingsViewModel StorageSettingsViewModel { get; }

        public IOpenVideoSettingsDialogCommand OpenVideoSettingsDialogCommand { get; }
        public IFormatSDCardCommand FormatSDCardCommand { get; }
        public IOpenDoorStationSettingsDialogCommand OpenDoorStationSettingsDialogCommand { get; }
        public IRotateClockwiseCommand RotateClockwiseCommand { get; }
        public IRotateCounterclockwiseCommand RotateCounterclockwiseCommand { get; }
        public IOpenImageSettingsDialogCommand OpenImageSettingsDialogCommand { get; }
        public IOpenNetworkSettingsDialogCommand OpenNetworkSettingsDialogCommand { get; }
        public IOpenNotificationSettingsDialogCommand OpenNotificationSettingsDialogCommand { get; }
        public IFactoryDefaultCommand FactoryDefaultCommand { get; }
        public IRestartCommand RestartCommand { get; }
        public IRestoreCommand RestoreCommand { get; }
        public ITimeSettingsCommand TimeSettingsCommand { get; }

        public IAudioConfigurationViewModel AudioConfigurationViewModel { get; }

        public ConnectionStatus ConnectionStatus {
            get => Get<ConnectionStatus>("ConnectionStatus");
            private set => Set(value, "ConnectionStatus");
        }

        public bool IsMultipleViewDevice {
            get => Get<bool>("IsMultipleViewDevice");
            private set => Set(value, "IsMultipleViewDevice");
        }

        public bool IsMultiplePortDevice {
            get => Get<bool>("IsMultiplePortDevice");
            private set => Set(value, "IsMultiplePortDevice");
        }

        public bool IsDoorStation {
            get => Get<bool>("IsDoorStation");
            private set => Set(value, "IsDoorStation");
        }

        /// <summary>
        /// Set once by the device lookup; unlike the flags above, it does not go through the base
        /// Get/Set.
        /// </summary>
        public bool HasExternalRecordedVideoProvider { get; private set; }

        public bool IsSultanDevice { get; private set; }

        /// <summary>
        /// True when either continuous or motion recording is active; Convert.To reads it when
        /// building a RemovableCamera.
        /// </summary>
        public bool HasActiveRecordings() => ContinuousRecordingSettingsViewModel.IsActive || MotionRecordingSettingsViewModel.IsActive;

        /// <summary>
        /// Only swaps the Camera reference; the child view models, the connection filter and the
        /// device flags are not rebuilt.
        /// </summary>
        public void UpdateCamera(Camera camera) {
            Log.Info("ControlEvent - Update camera");
            Camera = camera;
        }

        /// <summary>
        /// The steps run one after another. If the Sultan check or the cache lookup throws, every
        /// flag after that point keeps its earlier value.
        /// </summary>
        private async Task RetrieveDeviceInformationAsync(IDeviceInfoCache deviceInfoCache, IRecordedVideoProviderService recordedVideoProviderService) {
            IsSultanDevice = await sultanDeviceService.IsSultanDeviceAsync(Camera.SerialNumber);
            DeviceInfo deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(Camera.SerialNumber);
            IsMultiplePortDevice = deviceInfo.IsMultiplePortDevice;
            IsMultipleViewDevice = deviceInfo.IsMultipleViewDevice;
            IsDoorStation = deviceInfo.ProductType == ProductType.DoorStation;
            // Get returns a serial number. If the camera is A and Get(A) returns B, the flag is
            // true; if it returns A, it is false.
            HasExternalRecordedVideoProvider = recordedVideoProviderService.Get(Camera.SerialNumber) != Camera.SerialNumber;
        }

        /// <summary>
        /// Reads the Camera property, so it only works once the constructor has assigned it.
        /// </summary>
        private ToggleRecordingViewModelParameters BuildToggleParameter(RecordingInfoType recordingInfoType) => new ToggleRecordingViewModelParameters(Camera.Id,
                                                                                                                                                   recordingInfoType);
    }
}
