/*
 * Opens the notification settings dialog for the selected camera and keeps the command's enabled
 * state in step with camera selection and configuration status. Selection changes arrive from the
 * selection service. Each one replaces the per-camera configuration status subscription and resets
 * isConfigurable until the new camera reports its status. On execution it looks up the camera,
 * then its device info from the cache, then its event topics from the devices client behind a
 * progress dialog. It passes all three to the view model factory and shows the dialog, and any
 * missing piece ends the run early with a warning log or an error dialog.
 */
using System;
using System.Collections.Generic;
using Axis.UI.Mvvm;
using CameraCompanion.NorraRia.Devices;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Properties;
using CameraCompanion.Wrappers.Connect.Devices;
using Common.Commands;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.Notifications.Private
{
    internal class OpenNotificationSettingsDialogCommand : AsyncCommandBase, IOpenNotificationSettingsDialogCommand
    {
        private readonly IViewService viewService;
        private readonly ICameraService cameraService;
        private readonly Func<CameraId, DeviceInfo, IReadOnlyList<DeviceEventTopicInfo>, INotificationsDialogViewModel> notificationsDialogViewModelProvider;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly ICommandManagerService commandManagerService;
        private readonly IProgressService progressService;
        private readonly IDevicesClientWrapper devicesClientWrapper;
        private readonly IErrorMessageService errorMessageService;

        /// <summary>
        /// Updated only by HandleCameraSelectionChanged; CameraId.None means nothing is selected,
        /// which disables the command.
        /// </summary>
        private CameraId selectedCameraId;
        /// <summary>
        /// False from construction and after every selection change, until the status stream for
        /// the selected camera reports a value.
        /// </summary>
        private bool isConfigurable;
        /// <summary>
        /// Holds the status subscription for the current camera only; it is disposed before a new
        /// one is made, so a previously selected camera no longer updates isConfigurable.
        /// </summary>
        private IDisposable configurationStatusSubscription;

        public OpenNotificationSettingsDialogCommand(Func<CameraId, DeviceInfo, IReadOnlyList<DeviceEventTopicInfo>, INotificationsDialogViewModel> notificationsDialogViewModelProvider,
            IViewService viewService,
            ICameraSelectionService cameraSelectionService,
            ICameraService cameraService,
            IDeviceInfoCache deviceInfoCache,
            IConfigurationStatusService configurationStatusService,
            ICommandManagerService commandManagerService,
            IProgressService progressService,
            IDevicesClientWrapper devicesClientWrapper,
            IErrorMessageService errorMessageService)
        {
            TrackName = "Open notification setting dialog command";

            this.notificationsDialogViewModelProvider = notificationsDialogViewModelProvider;
            this.viewService = viewService;
            this.cameraService = cameraService;
            this.deviceInfoCache = deviceInfoCache;
            this.configurationStatusService = configurationStatusService;
            this.commandManagerService = commandManagerService;
            this.progressService = progressService;
            this.devicesClientWrapper = devicesClientWrapper;
            this.errorMessageService = errorMessageService;

            // The subscription lasts as long as the command, and selection events drive all the
            // state that CanExecute reads.
            cameraSelectionService.SelectedCameraChanged.Subscribe(HandleCameraSelectionChanged);
        }

        public override string TrackName { get; }

        public override bool CanExecute(object parameter = null) => selectedCameraId != CameraId.None && isConfigurable;

        public override async System.Threading.Tasks.Task ExecuteAsync(object parameter = null)
        {
            Log.Info("Control event - Edit notification settings");

            // A camera that cannot be found ends the run with only a warning, and no dialog is
            // shown.
            var selectedCamera = cameraService.TryGetCamera(selectedCameraId);

            if (selectedCamera == null)
            {
                Log.Warn($"Could not find camera with id: {selectedCameraId}.");
                return;
            }

            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(selectedCamera.SerialNumber);

            // The cache reports a miss as DeviceInfo.Empty rather than null, so the check compares
            // against that value.
            if (deviceInfo == DeviceInfo.Empty)
            {
                Log.Warn($"Could not find device info for camera with serial: {selectedCamera.SerialNumber}");
                return;
            }

            // The topic request runs while a progress dialog is shown, using the camera id as a
            // string and a default token, so the load cannot be cancelled from here.
            var deviceEventTopics = await progressService.ShowProgressDialogAsync(
                devicesClientWrapper.GetDeviceEventTopicsAsync(selectedCameraId.ToString(), default),
                Resources.NotificationDialogProgress_Title,
                Resources.NotificationDialogProgress_Loading_Text,
                Resources.NotificationDialogProgress_ErrorMessage);

            // A null result is treated as a failed load and reported to the user in an error
            // dialog instead of opening an empty settings dialog.
            if (deviceEventTopics == null)
            {
                ShowErrorMessage();
                return;
            }

            // The factory receives the same camera id used for the topic request, so the view
            // model and its topics refer to one camera.
            var viewModel = notificationsDialogViewModelProvider(selectedCameraId, deviceInfo, deviceEventTopics);
            viewService.ShowDialog<NotificationsDialog>(viewModel);
        }

        private void ShowErrorMessage()
        {
            errorMessageService.ShowErrorMessage(
                caption: Resources.NotificationDialog_ErrorDialog_Title,
                message: Resources.NotificationDialogProgress_ErrorMessage);
        }

        private void HandleCameraSelectionChanged(CameraId cameraId)
        {
            // Runs first so a status update for the previous camera cannot enable the command for
            // the new one, and so the command stays disabled while the new status is awaited.
            UnregisterSubscriptions();

            selectedCameraId = cameraId;

            if (selectedCameraId == CameraId.None)
            {
                UnregisterSubscriptions();
                return;
            }

            // Each camera has its own status stream, and HandleStatusChanged enables or disables
            // the command as that camera's configurability changes.
            configurationStatusSubscription = configurationStatusService
                .ConfigurationStatusChanged(selectedCameraId)
                .Subscribe(HandleStatusChanged);
        }

        private void UnregisterSubscriptions()
        {
            configurationStatusSubscription?.Dispose();

            isConfigurable = false;
            // Asks the command system to requery CanExecute, since isConfigurable has just been
            // reset.
            commandManagerService.InvalidateRequerySuggested();
        }

        private void HandleStatusChanged(CameraConfigurationStatusNotification status)
        {
            isConfigurable = status.IsConfigurable;
            commandManagerService.InvalidateRequerySuggested();
        }
    }
}
