/*
 * Resets the selected camera to factory defaults: after the user answers Yes to a warning, it
 * opens a maintenance dialog for that camera. The constructor subscribes to camera selection
 * changes. Each change stores the camera, asks whether it is remote, and resubscribes to that
 * camera's configuration status. Status notifications set the enabled flag and ask the command
 * manager to requery, so CanExecute combines that flag with the remote flag. The async handlers
 * share state through fields, and a version counter stops stale selection results from being
 * applied.
 */
namespace CameraCompanion.Devices.FactoryDefault.Private
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Extensions;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Cameras;
    using Cameras.Status;
    using global::Common.Commands;
    using Maintenance;
    using Properties;
    using RemoteAccess;
    using static System.FormattableString;

    [SingleInstance]
    internal class FactoryDefaultCommand : CommandBase, IFactoryDefaultCommand
    {
        private readonly ICameraService cameraService;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly ICommandManagerService commandManagerService;
        private readonly Func<MaintenanceInfo, IMaintenanceDialogViewModel> maintenanceProvider;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly IViewService viewService;

        private Camera selectedCamera;
        private IDisposable configurationStatusSubscription;
        /// <summary>
        /// Written only by HandleConfigurationStatusChanged, so it stays false until the first
        /// status notification arrives after a selection.
        /// </summary>
        private bool canFactoryDefaultDevice;
        private bool isRemote;
        /// <summary>
        /// Incremented on every selection change. A handler compares its captured value after the
        /// await, so only the newest selection applies isRemote and the status subscription.
        /// </summary>
        private int selectionVersion;

        public FactoryDefaultCommand(
            Configuration.ICameraSelectionService cameraSelectionService, 
            ICameraService cameraService, 
            IConfigurationStatusService configurationStatusService,
            IViewService viewService, 
            ICommandManagerService commandManagerService,
            Func<MaintenanceInfo, IMaintenanceDialogViewModel> maintenanceProvider,
            IRemoteAccessInformationService remoteAccessInformationService)
        {
            this.cameraService = cameraService;
            this.configurationStatusService = configurationStatusService;
            this.viewService = viewService;
            this.commandManagerService = commandManagerService;
            this.maintenanceProvider = maintenanceProvider;
            this.remoteAccessInformationService = remoteAccessInformationService;

            // The subscription lasts for the command's lifetime. The handler's task is not awaited
            // here; it is passed to FailOnFaulted instead.
            cameraSelectionService.SelectedCameraChanged.Subscribe(a => HandleSelectedCameraChangedAsync(a).FailOnFaulted());
        }

        public override bool CanExecute(object parameter = null)
        {
            // Both conditions must hold: a camera whose status is complete and configurable but
            // which is remote still gives false.
            return canFactoryDefaultDevice && !isRemote;
        }

        public override string TrackName { get; } = "Factory default command";

        public override void ExecuteCommand(object parameter = null)
        {
            // Does nothing when no camera is selected, even if CanExecute had returned true.
            if (selectedCamera == null)
            {
                return;
            }

            if (ConfirmFactoryDefaultDevice())
            {
                // The camera is looked up again as a device by serial number. If it is not found,
                // a warning is logged and no dialog opens; the result is used only for this check.
                var camera = cameraService.TryGetDevice(selectedCamera.SerialNumber);
                if (camera == null)
                {
                    Log.Warn(Invariant($"Failed to find device for camera: {selectedCamera}"));
                    return;
                }

                var maintenanceInfo = new MaintenanceInfo(selectedCamera.SerialNumber, MaintenanceOperation.FactoryDefault);
                viewService.ShowDialog<MaintenanceDialog>(maintenanceProvider(maintenanceInfo));
            }
        }

        private async Task HandleSelectedCameraChangedAsync(CameraId cameraId)
        {
            // Example: selecting A and then B quickly gives A version 1 and B version 2. If A's
            // remote query finishes after B's handler started, 1 != 2 and A returns without
            // changing isRemote or the subscription. selectedCamera is assigned before the await,
            // so the latest call sets it.
            var version = ++selectionVersion;
            var camera = cameraService.TryGetCamera(cameraId);
            selectedCamera = camera;
            // Short-circuits: a null camera skips the remote query and counts as not remote.
            var remote = camera != null && await remoteAccessInformationService.IsRemoteAsync(camera);
            if (version != selectionVersion)
            {
                return;
            }

            isRemote = remote;
            // The previous camera's subscription is disposed first, so its notifications stop
            // changing canFactoryDefaultDevice. A subscription is made even when the camera was
            // not found, keyed by cameraId.
            configurationStatusSubscription?.Dispose();
            configurationStatusSubscription = configurationStatusService
                .ConfigurationStatusChanged(cameraId)
                .Subscribe(HandleConfigurationStatusChanged);
        }

        private void HandleConfigurationStatusChanged(CameraConfigurationStatusNotification cameraStatusNotification)
        {
            // Example: a complete status with no error gives true, and so does an error whose
            // IsDeviceConfigurable is true. An incomplete status, or an error with
            // IsDeviceConfigurable false, gives false.
            canFactoryDefaultDevice = selectedCamera != null &&
                                      cameraStatusNotification.IsComplete &&
                                      (cameraStatusNotification.Error?.IsDeviceConfigurable ?? true);
            // Makes the UI call CanExecute again so the new flag takes effect.
            commandManagerService.InvalidateRequerySuggested();
        }

        private bool ConfirmFactoryDefaultDevice()
        {
            // The default result is No, so only an explicit Yes confirms the reset.
            var result = viewService.ShowMessageBox(
                Resources.DeviceFactoryDefault_Description, 
                Resources.DeviceFactoryDefault_Title, 
                MessageBoxButton.YesNo, 
                MessageBoxImage.Warning, 
                MessageBoxResult.No);

            return result == MessageBoxResult.Yes;
        }
    }
}
