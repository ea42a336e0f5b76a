/*
 * Opens the door station settings dialog for one camera. Whether it can run follows that camera's
 * configuration status stream: each notification stores a flag that CanExecute returns. Running it
 * gets a view model for the camera from the injected factory and shows the dialog through the view
 * service. Dispose ends the status subscription, and the disposer is asked to call it when the
 * camera is removed.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using Common.Commands;
using Axis.Core.Logging;
using System;
using System.Reactive.Disposables;

namespace CameraCompanion.Configuration.Private.Cameras.Private.DoorStation
{
    internal class OpenDoorStationSettingsDialogCommand : CommandBase, IOpenDoorStationSettingsDialogCommand, System.IDisposable
    {
        private readonly CameraId cameraId;
        private readonly IDisposable configurationStatusSubscription;
        private readonly IViewService viewService;
        private readonly Func<CameraId, IDoorStationSettingsDialogViewModel> doorStationSettingsViewModelProvider;
        /// <summary>
        /// False until the first configuration status notification arrives.
        /// </summary>
        private bool canExecute;

        public OpenDoorStationSettingsDialogCommand(CameraId cameraId, IConfigurationStatusService configurationStatusService,
            IViewService viewService, Func<CameraId, IDoorStationSettingsDialogViewModel> doorStationSettingsDialogProvider,
            IDisposer disposer)
        {
            TrackName = "Open door station settings dialog command";
            this.viewService = viewService;
            doorStationSettingsViewModelProvider = doorStationSettingsDialogProvider;
            this.cameraId = cameraId;
            configurationStatusSubscription = configurationStatusService.ConfigurationStatusChanged(cameraId)
                .Subscribe(HandleConfigurationStatusChanged);

            // Ties Dispose to the camera's removal, so the status subscription ends with the
            // camera.
            disposer.DisposeWhenCameraIsRemoved(this, cameraId);
        }

        public override string TrackName { get; }

        public void Dispose()
        {
            configurationStatusSubscription.Dispose();
        }

        public override bool CanExecute(object parameter = null)
        {
            return canExecute;
        }

        public override void ExecuteCommand(object parameter = null)
        {
            Log.Info("ControlEvent - Opening door station settings dialog.");
            // The factory receives the camera id, so the dialog works on this command's camera.
            var viewModel = doorStationSettingsViewModelProvider(cameraId);
            viewService.ShowDialog<DoorStationSettingsDialog>(viewModel);
        }

        private void HandleConfigurationStatusChanged(CameraConfigurationStatusNotification notification)
        {
            // Only the latest notification counts; each one replaces the previous flag.
            canExecute = notification.IsConfigurable;
        }
    }
}
