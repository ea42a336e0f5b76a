/*
 * Tracks whether every camera attached to one NVR device is configurable and publishes that as
 * status notifications. Registration is allowed once. It finds the cameras through the NVR's
 * related devices and the camera service, then subscribes to each camera's configuration status
 * and to connection changes for those cameras, and returns a subject. Each change recomputes the
 * status over all cameras and pushes it. GetCurrentStatus needs registration first; Dispose ends
 * the subscriptions and completes the subject.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Devices.Status.Private
{
    internal class NvrStatusService : INvrStatusService
    {
        private readonly Device nvrDevice;
        private readonly INvrRelatedDevicesCacheService nvrRelatedDevicesService;
        private readonly ICameraService cameraService;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly IConnectionStatusService connectionStatusService;
        /// <summary>
        /// Latest configuration status per camera, written by the change handler and by
        /// GetCurrentStatus; a camera with no entry counts as configurable.
        /// </summary>
        private readonly ConcurrentDictionary<CameraId, CameraConfigurationStatusNotification> configurationStatus = new ConcurrentDictionary<CameraId, CameraConfigurationStatusNotification>();

        /// <summary>
        /// Starts as an empty list, so Dispose can loop over it even when registration never ran.
        /// </summary>
        private IReadOnlyList<IDisposable> deviceConfigurationStatusSubjects = new List<IDisposable>();
        private IDisposable connectionStatusSubscription;
        private IReadOnlyList<Camera> connectedCameras;
        private Subject<StatusNotification> observable;

        public NvrStatusService(
            Device nvrDevice,
            INvrRelatedDevicesCacheService nvrRelatedDevicesService,
            ICameraService cameraService,
            IConfigurationStatusService configurationStatusService,
            IConnectionStatusService connectionStatusService)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            this.nvrDevice = nvrDevice;
            this.nvrRelatedDevicesService = nvrRelatedDevicesService;
            this.cameraService = cameraService;
            this.configurationStatusService = configurationStatusService;
            this.connectionStatusService = connectionStatusService;
        }

        public async Task<IObservable<StatusNotification>> RegisterStatusChangedAsync()
        {
            // The null check on the subject both enforces and marks single registration; a second
            // call fails here.
            Parameter.Requires(observable == null, "Only supports registration once.");
            // The subject and the camera list are set before any subscription, so a notification
            // that arrives while subscribing can already be pushed by UpdateState.
            observable = new Subject<StatusNotification>();
            connectedCameras = await GetConnectedCamerasAsync();

            deviceConfigurationStatusSubjects = connectedCameras.Select(camera =>
                configurationStatusService.ConfigurationStatusChanged(camera.Id).Subscribe(ConfigurationStatusChangedHandler)).ToList();

            // Connection changes are filtered to this set, so changes for devices outside the
            // NVR's cameras never trigger a recompute.
            var serialNumbers = new HashSet<string>(connectedCameras.Select(c => c.SerialNumber).Distinct());
            connectionStatusSubscription = connectionStatusService.ConnectionStatusChanged
                .Where(c => serialNumbers.Contains(c.SerialNumber))
                .Subscribe(a => UpdateState());

            return observable;
        }

        public StatusNotification GetCurrentStatus()
        {
            Parameter.RequiresNotNull(connectedCameras, "Call RegisterStatusChangedAsync first.");
            foreach (var camera in connectedCameras)
            {
                var configStatus = configurationStatusService.TryGetCurrentStatus(camera.Id);
                if (configStatus != null)
                {
                    // Pulls current values so the result does not depend on change notifications
                    // having arrived; a camera with no current status keeps any earlier entry.
                    configurationStatus.AddOrUpdate(configStatus.CameraId, configStatus);
                }
            }

            return new StatusNotification(GetIsConfigurable());
        }

        public void Dispose()
        {
            foreach (var deviceConfigurationStatusSubject in deviceConfigurationStatusSubjects)
            {
                deviceConfigurationStatusSubject.Dispose();
            }

            connectionStatusSubscription?.Dispose();
            observable?.OnCompleted();
        }

        private async Task<IReadOnlyList<Camera>> GetConnectedCamerasAsync()
        {
            var connections = await nvrRelatedDevicesService.GetAffectedDevicesAsync(nvrDevice.SerialNumber);
            // A null result from the related-devices lookup means no cameras, and then
            // GetIsConfigurable returns true, because All is true on an empty list.
            return (connections?.SelectMany(cameraService.GetCamerasForDevice).ToList()
                   ?? new List<Camera>()).AsReadOnly();
        }

        private void ConfigurationStatusChangedHandler(CameraConfigurationStatusNotification notification)
        {
            configurationStatus.AddOrUpdate(notification.CameraId, notification);
            UpdateState();
        }

        private void UpdateState()
        {
            observable?.OnNext(new StatusNotification(GetIsConfigurable()));
        }

        private bool GetIsConfigurable()
        {
            // For example, a single camera whose stored status is Loading makes the whole NVR not
            // configurable.
            return connectedCameras.All(IsValidConfiguration);
        }

        private bool IsValidConfiguration(Camera camera)
        {
            // The maintenance check applies only to cameras with a stored configuration status; a
            // camera without one returns true below, whatever its connection state.
            var connectionStatus = connectionStatusService.GetStatus(camera.SerialNumber);

            if (configurationStatus.TryGetValue(camera.Id, out var status))
            {
                return status.Status != Configuration.ConfigurationTasks.ConfigurationStatus.Loading &&
                       connectionStatus != ConnectionStatus.InMaintenance;
            }

            Log.Info($"No configuration status found for {camera}.");
            return true;
        }
    }
}
