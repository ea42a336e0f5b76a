/*
 * Keeps the latest configuration status per camera and per device serial, and passes each update
 * on to observers. Camera notifications go into statusCollection and out through a per-camera
 * BehaviorSubject that GetSubject creates on first use. Device notifications go into
 * deviceStatusCollection and out through one shared subject. Camera errors are folded into the
 * last stored camera status, and removed cameras have their subject completed and their status
 * dropped. The configurability and completion queries read only statusCollection, so a camera that
 * has never been notified counts as neither.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Devices;
using Common.ReactiveExtensions;

namespace CameraCompanion.Cameras.Status.Private
{
    [SingleInstance]
    internal class ConfigurationStatusService : IConfigurationStatusService
    {
        private readonly ICameraService cameraService;

    public ConfigurationStatusService(
            ICameraErrorService cameraErrorService,
        ICameraService cameraService,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier)
    {
        this.cameraService = cameraService;

        cameraErrorService.CameraError.Subscribe(HandleError);
            // Only Removed collection changes are handled, because subjects are created lazily and
            // additions need no work.
            cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(notification => notification.Action == CameraCollectionChangeAction.Removed)
                .Subscribe(notification => HandleCamerasRemoved(notification.Cameras));
        }

        private readonly IDistinctReplaySubject<DeviceStatusNotification> deviceStatusSubject = DistinctReplaySubjectFactory<DeviceStatusNotification>.Create(n => n.SerialNumber);
        /// <summary>
        /// Plain Dictionary of per-camera subjects, filled by GetSubject and emptied for removed
        /// cameras; the current status is kept separately in statusCollection.
        /// </summary>
        private readonly IDictionary<CameraId, BehaviorSubject<CameraConfigurationStatusNotification>> cameraStatusObservables = new Dictionary<CameraId, BehaviorSubject<CameraConfigurationStatusNotification>>();
        private readonly ConcurrentDictionary<CameraId, CameraConfigurationStatusNotification> statusCollection = new ConcurrentDictionary<CameraId, CameraConfigurationStatusNotification>();
        private readonly ConcurrentDictionary<string, DeviceStatusNotification> deviceStatusCollection =
                new ConcurrentDictionary<string, DeviceStatusNotification>();

        public IObservable<DeviceStatusNotification> DeviceStatusChanged => deviceStatusSubject;

        public IObservable<CameraConfigurationStatusNotification> ConfigurationStatusChanged(CameraId cameraId)
        {
            return GetSubject(cameraId);
        }

        /// <summary>
        /// Returns null when no status has been notified for the camera, even if a subject already
        /// exists holding its seeded value.
        /// </summary>
        public CameraConfigurationStatusNotification TryGetCurrentStatus(CameraId cameraId)
        {
            _ = statusCollection.TryGetValue(cameraId, out var status);
            return status;
        }

            public bool TryGetCurrentStatus(string serialNumber, out DeviceStatusNotification notification)
            {
                notification = deviceStatusCollection.TryGetValue(serialNumber, out var status) ? status : null;

            return notification != null;
            }

            public bool IsConfigurable(CameraId cameraId) => TryGetStatus(cameraId)?.IsConfigurable == true;

            public bool IsDeviceConfigurable(Device device)
        {
            Parameter.RequiresNotNull(device);
                // All is true for a device with no cameras, and a camera without a stored status
                // makes the device not configurable.
                return cameraService.GetCamerasForDevice(device.SerialNumber).All(camera => IsConfigurable(camera.Id));
            }

        public void NotifyStatus(DeviceStatusNotification newStatusNotification)
        {
            Log.Info("Notify: {0}", newStatusNotification);
            // Stored before publishing, so an observer that calls TryGetCurrentStatus during
            // OnNext sees this value.
            deviceStatusCollection.AddOrUpdate(newStatusNotification.SerialNumber, newStatusNotification);
            deviceStatusSubject.OnNext(newStatusNotification);
        }

            public bool IsDeviceConfigurable(CameraId cameraOnDevice)
            {
                return cameraService.GetCamerasForDevice(cameraOnDevice).All(camera => IsConfigurable(camera.Id));
            }

            public bool IsConfigurationComplete(string serialNumber)
            {
                Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
                return cameraService.GetCamerasForDevice(serialNumber).All(camera => IsCameraConfigurationComplete(camera.Id));
            }

            public void NotifyStatus(CameraConfigurationStatusNotification statusNotification)
            {
                Parameter.RequiresNotNull(statusNotification);

                // A device-wide notification is fanned out to every camera on the same device
                // instead of being stored for this camera alone.
                if (statusNotification.IsConfiguringDevice)
                {
                    SetStatusAndNotifyDeviceObservers(statusNotification);
                    return;
                }

                Log.Debug("Notifying new status {0}", statusNotification);
                statusCollection[statusNotification.CameraId] = statusNotification;
                GetSubject(statusNotification.CameraId).OnNext(statusNotification);
            }

        private bool IsCameraConfigurationComplete(CameraId cameraId) => TryGetStatus(cameraId)?.IsComplete == true;

        private void HandleCamerasRemoved(IEnumerable<Camera> cameras)
        {
                var addedCameras = cameraService.Cameras;

                foreach (var camera in cameras)
                {
                    // A camera that is again in the current camera list keeps its subject and its
                    // status.
                    if (addedCameras.Contains(camera))
                    {
                        Log.Debug("Avoid removing camera that has been added again {0}", camera);
                    continue;
                }

                // The entry is removed before the subject is completed, so a later call for the
                // same id gets a fresh subject rather than the disposed one. If no subject
                // existed, GetSubject creates one here only to complete it.
                var observable = GetSubject(camera.Id);
                cameraStatusObservables.Remove(camera.Id);

                observable.OnCompleted();
                observable.Dispose();

                if (statusCollection.TryRemove(camera.Id, out _))
                {
                    Log.Info("Camera {0} removed from configuration status service.", camera);
        }
    }
}

        /// <summary>
        /// Errors for cameras with no stored status are dropped. Otherwise the stored operations
        /// and device flag are kept with the new error and sent through NotifyStatus, so
        /// device-wide statuses fan out again.
        /// </summary>
        private void HandleError(ICameraError error)
        {
            if (statusCollection.TryGetValue(error.Camera.Id, out var currentStatusNotification))
            {
                NotifyStatus(new CameraConfigurationStatusNotification(currentStatusNotification.CameraId, currentStatusNotification.ConfigurationOperations, currentStatusNotification.IsConfiguringDevice, error));
            }
        }

            private void SetStatusAndNotifyDeviceObservers(CameraConfigurationStatusNotification newNotification)
            {
                var cameras = cameraService.GetCamerasForDevice(newNotification.CameraId);

                foreach (var deviceCamera in cameras.Select(camera => camera.Id))
                {
                statusCollection.TryGetValue(deviceCamera, out var oldNotification);
                var newError = GetError(deviceCamera, newNotification, oldNotification);
                    // Each camera gets a new notification that shares the same operation list and
                    // is flagged as configuring the device.
                    var newDeviceCameraNotification = new CameraConfigurationStatusNotification(deviceCamera, newNotification.ConfigurationOperations, isConfiguringDevice: true, newError);
                    Log.Info("Notifying new status {0}", newDeviceCameraNotification);
                statusCollection[deviceCamera] = newDeviceCameraNotification;
                GetSubject(deviceCamera).OnNext(newDeviceCameraNotification);
                }
            }

            private BehaviorSubject<CameraConfigurationStatusNotification> GetSubject(CameraId camera)
            {
                if (!cameraStatusObservables.TryGetValue(camera, out var subject))
                {
                // The seed has no operations and no error, so a new subscriber first receives a
                // complete Ok notification. This seed is not put into statusCollection.
                subject = new BehaviorSubject<CameraConfigurationStatusNotification>(new CameraConfigurationStatusNotification(camera, Enumerable.Empty<OperationState>(), isConfiguringDevice: false));

                cameraStatusObservables[camera] = subject;
                }

                return subject;
            }

            /// <summary>
            /// Keeps a sibling camera's previous error when the new error is device configurable;
            /// otherwise the new error, null included, is copied to every camera. Example: cameras
            /// A and B, with A notified with error E whose IsDeviceConfigurable is true. A gets E
            /// and B keeps its old error or none. If E is not device configurable, both get E.
            /// </summary>
            private static ICameraError GetError(CameraId deviceCamera, CameraConfigurationStatusNotification newNotification, CameraConfigurationStatusNotification oldNotification)
        {
            return deviceCamera != newNotification.CameraId && newNotification.Error?.IsDeviceConfigurable == true
                ? oldNotification?.Error
                : newNotification.Error;
        }

            private CameraConfigurationStatusNotification TryGetStatus(CameraId cameraId)
            {
            _ = statusCollection.TryGetValue(cameraId, out var status);
            return status;
        }
        }
    }
