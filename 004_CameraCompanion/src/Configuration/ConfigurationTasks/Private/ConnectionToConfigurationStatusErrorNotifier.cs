/*
 * Turns connection status changes into camera configuration errors. Start subscribes to connection
 * updates, and Dispose ends the subscription. On each update, it reports a NoContact or
 * InvalidCredentials error for the device's first camera, with an empty operation list. This
 * happens only if the device has cameras and none of them has an incomplete configuration status.
 */
using System;
using System.Linq;
using Axis.Core.DependencyInjection;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
	[SingleInstance]
	class ConnectionToConfigurationStatusErrorNotifier : IAutoStartedPlugin, IDisposable {
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly ICameraService cameraService;

        /// <summary>
        /// Null until Start runs, which is why Dispose uses a null check.
        /// </summary>
        private IDisposable connectionStatusSubscription;

        public ConnectionToConfigurationStatusErrorNotifier(IConnectionStatusService connectionStatusService, IConfigurationStatusService configurationStatusService, ICameraService cameraService) {
			this.connectionStatusService = connectionStatusService;
            this.configurationStatusService = configurationStatusService;
            this.cameraService = cameraService;
        }

        public void Start()
		{
            connectionStatusSubscription = connectionStatusService.ConnectionStatusChanged.Subscribe(HandleConnectionUpdated);
		}

		public void Dispose()
		{
			connectionStatusSubscription?.Dispose();
		}

        private void HandleConnectionUpdated(ConnectionStatusChangedNotification connectionStatusChangedNotification)
        {
            if(ShouldReportConfigurationStatusError(connectionStatusChangedNotification, out var cameraError))
            {
                configurationStatusService.NotifyStatus(new CameraConfigurationStatusNotification(cameraError.Camera.Id , Enumerable.Empty<OperationState>(), true, cameraError));
            }
        }

        /// <summary>
        /// Other statuses, a device with no cameras, or any camera with an unfinished operation all
        /// yield false with a null error.
        /// </summary>
        private bool ShouldReportConfigurationStatusError(ConnectionStatusChangedNotification notification, out ICameraError cameraError)
        {
            var camerasForDevice = cameraService.GetCamerasForDevice(notification.SerialNumber);

            if(!camerasForDevice.Any())
			{
                cameraError = null;
                return false;
			}

            // Cameras without a current status are ignored. One incomplete status is enough to
            // suppress the error while an operation is running.
            bool anyCameraInOperation = camerasForDevice
                .Select(c => configurationStatusService.TryGetCurrentStatus(c.Id))
                .Where(n => n != null)
                .Where(n => n.IsComplete == false)
                .Any();

            if (anyCameraInOperation)
			{
                cameraError = null;
                return false;
			}

            // Only the first camera of the device carries the error, even when the device has
            // several.
            var camera = camerasForDevice.First();

            switch (notification.NewStatus)
            {
                case ConnectionStatus.NoContact:
                    cameraError = new NoContactError(camera);
                    return true;
                case ConnectionStatus.InvalidCredentials:
                    cameraError = new InvalidCredentialsError(camera);
                    return true;
                default:
                    cameraError = null;
                    return false;
            }
        }
    }
}
