using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Status
{
    /// <summary>
    /// Status panel of one camera: follows its configuration status notifications (an error gives
    /// the error's status and message, an unfinished configuration gives Loading), opens the storage
    /// dialog and repairs a configuration error.
    /// </summary>
    internal class StatusViewModel : ViewModelBase, IStatusViewModel, IDisposable
    {
        private readonly CameraId cameraId;
        private readonly ICameraService cameraService;
        private readonly IRepairConfigurationOperation repairConfigurationOperation;
        private readonly IDisposable statusSubscription;

        public StatusViewModel(
            StatusViewModelParameters parameters,
            IConfigurationStatusService configurationStatusService,
            Func<CameraId, IConfigurationProgressControlViewModel> progressControlViewModelProvider,
            IRepairConfigurationOperation repairConfigurationOperation,
            ICameraService cameraService,
            IDisposer disposer)
        {
            cameraId = parameters.CameraId;
            this.cameraService = cameraService;
            this.repairConfigurationOperation = repairConfigurationOperation;

            // The storage dialog command is a command object behind its own interface.
            OpenStorageDialogCommand = parameters.OpenStorageDialogCommand as ICommand;
            RepairConfigurationErrorCommand = new RelayCommandAsync(RepairConfigurationErrorAsync, () => Status == ConfigurationStatus.ConfigurationError);
            ProgressControlViewModel = progressControlViewModelProvider(cameraId);

            var current = configurationStatusService.TryGetCurrentStatus(cameraId);
            if (current != null)
            {
                OnStatusChanged(current);
            }

            statusSubscription = configurationStatusService.ConfigurationStatusChanged(cameraId).Subscribe(OnStatusChanged);
            disposer.DisposeWhenCameraIsRemoved(this, cameraId);
        }

        public ConfigurationStatus Status
        {
            get => Get<ConfigurationStatus>();
            private set => Set(value);
        }

        public string CameraStatusText
        {
            get => Get<string>();
            private set => Set(value);
        }

        public ICommand OpenStorageDialogCommand { get; }

        public ICommand RepairConfigurationErrorCommand { get; }

        public IConfigurationProgressControlViewModel ProgressControlViewModel { get; }

        public void Dispose()
        {
            statusSubscription.Dispose();
        }

        private void OnStatusChanged(CameraConfigurationStatusNotification notification)
        {
            if (notification.HasError)
            {
                Status = notification.Error.ConfigurationStatus;
                CameraStatusText = notification.Error.ErrorStatusMessage;
            }
            else
            {
                Status = notification.IsComplete ? ConfigurationStatus.Ok : ConfigurationStatus.Loading;
                CameraStatusText = string.Empty;
            }
        }

        private Task RepairConfigurationErrorAsync()
        {
            Log.Info("ControlEvent - Repair configuration error of {0}", cameraId);
            return cameraService.TryGetCamera(cameraId, out var camera)
                ? repairConfigurationOperation.RunAsync(camera)
                : Task.CompletedTask;
        }
    }
}
