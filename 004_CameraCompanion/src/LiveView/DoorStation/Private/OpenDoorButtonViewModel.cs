using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// View model class which can be used to control whether the unlock
    /// button for a Door Station is visible
    /// </summary>
    internal class OpenDoorButtonViewModel : ViewModelBase, IOpenDoorButtonViewModel
    {
        private readonly CameraId cameraId;

        private readonly IDeviceInfoCache deviceInfoCache;

        private readonly IOpenDoorCommandFactory openDoorCommandFactory;

        private readonly IConnectionStatusService connectionStatusService;

        private readonly ICameraService cameraService;

        private readonly ISchedulerProvider schedulerProvider;

        private IDisposable subscription;

        public OpenDoorButtonViewModel(
            CameraId cameraId,
            IDeviceInfoCache deviceInfoCache,
            IOpenDoorCommandFactory openDoorCommandFactory,
            IConnectionStatusService connectionStatusService,
            ICameraService cameraService,
            ISchedulerProvider schedulerProvider)
        {
            this.cameraId = cameraId;
            this.deviceInfoCache = deviceInfoCache;
            this.openDoorCommandFactory = openDoorCommandFactory;
            this.connectionStatusService = connectionStatusService;
            this.cameraService = cameraService;
            this.schedulerProvider = schedulerProvider;
            // Stays hidden until the device is found and reported connected as a door station.
            ButtonVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Visiblity of the Door Control button.
        /// </summary>
        public Visibility ButtonVisibility
        {
            get => Get<Visibility>();
            private set => Set(value);
        }

        /// <summary>
        /// Command which will allow the door to be unlocked
        /// </summary>
        public IAsyncCommand UnlockDoorAsyncCommand
        {
            get => Get<IAsyncCommand>();
            private set => Set(value);
        }

        /// <summary>
        /// Called when the instance has been retained by the UI
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();

            // If the device is unknown, no command or subscription is made and the button stays
            // hidden.
            if (this.cameraService.TryGetDevice(cameraId, out var device))
            {
                UnlockDoorAsyncCommand = this.openDoorCommandFactory.CreateCommand(device.SerialNumber);

                // Changes are observed on the provided scheduler so that ButtonVisibility is set
                // there; each change re-queries the device info.
                subscription = this.connectionStatusService.ConnectionStatusChanged
                    .Where(status => status.SerialNumber == device.SerialNumber)
                    .ObserveOn(this.schedulerProvider.GetScheduler())
                    .Subscribe(status => OnConnectionStatusUpdatedAsync(status).FailOnFaulted());

                // The current status is read after subscribing, so a change made in between is
                // still seen by the subscription.
                var newStatus = this.connectionStatusService.GetStatus(device.SerialNumber);

                ButtonVisibility = await UpdateButtonVisibilityAsync(newStatus);
            }
        }

        /// <summary>
        /// Called when the owner has removed the instance from it's visual tree
        /// </summary>
        public override void OnUnloaded()
        {
            // Only the subscription is released; the command is kept by the shared factory.
            this.subscription?.Dispose();
        }

        private async Task OnConnectionStatusUpdatedAsync(ConnectionStatusChangedNotification changedStatus)
        {
            ButtonVisibility =  await UpdateButtonVisibilityAsync(changedStatus.NewStatus);
        }

        private async Task<Visibility> UpdateButtonVisibilityAsync(ConnectionStatus newStatus)
        {
            // Visible only if the camera still exists, reports the DoorStation product type and is
            // connected (status Ok); otherwise hidden.
            if(cameraService.TryGetCamera(cameraId, out var camera))
            {
                bool isDoorStation =
                    (await this.deviceInfoCache.GetDeviceInfoAsync(camera.SerialNumber)).ProductType == ProductType.DoorStation;

                return isDoorStation && newStatus == ConnectionStatus.Ok ? Visibility.Visible : Visibility.Hidden;
            }

            return Visibility.Hidden;
        }
    }
}
