/*
 * Exposes refreshing of the non-camera device cache as a UI command. Execution hands off to the
 * cache refresher's RefreshValidDevicesAsync, and availability follows the refresher's
 * HasDevicesToRefresh. That answer can change when device statuses change, so the constructor
 * hooks the status service's change stream and asks the command manager to re-query CanExecute on
 * every notification.
 */
namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.Commands
{
    using System;
    using System.Threading.Tasks;

    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using global::Common.Commands;

    using CameraCompanion.NonCameraDevices;
    using CameraCompanion.Cameras.Status;

    [SingleInstance]
    internal class RefreshNonCameraDevicesCommand : AsyncCommandBase, IRefreshNonCameraDevicesCommand
    {
        private readonly INonCamerasCacheRefresher nonCamerasCacheRefresher;

        public RefreshNonCameraDevicesCommand(
            INonCamerasCacheRefresher nonCamerasCacheRefresher,
            IConfigurationStatusService configurationStatusService,
            ICommandManagerService commandManagerService)
        {
            this.TrackName = "Refresh non camera devices command";

            this.nonCamerasCacheRefresher = nonCamerasCacheRefresher;

            _ = configurationStatusService.DeviceStatusChanged.Subscribe(
                (DeviceStatusNotification n) =>
                {
                    // Makes bound controls ask CanExecute again. The content of the notification
                    // is ignored.
                    commandManagerService.InvalidateRequerySuggested();
                });
        }

        public override string TrackName { get; }

        public override bool CanExecute(object parameter = null)
        {
            return this.nonCamerasCacheRefresher.HasDevicesToRefresh();
        }

        public override Task ExecuteAsync(object parameter = null)
        {
            // The parameter is ignored. The returned task is the refresher's own, so its failures
            // reach the caller unchanged.
            return this.nonCamerasCacheRefresher.RefreshValidDevicesAsync();
        }
    }
}
