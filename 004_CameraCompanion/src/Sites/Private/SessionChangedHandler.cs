/*
 * Turns site session changes published on the mediator into device and camera collection
 * notifications. When a session starts, each stored non-camera device is announced as Adding and
 * then Added, followed by the composed camera list as adding and then added. When a session ends,
 * the cameras are announced as removing first, then each non-camera device as Removing. The Ending
 * state produces no notifications, and a value outside the enum throws. The subscription begins in
 * Start and stops on Dispose.
 */
using System;
using Axis.Core.DependencyInjection;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.NonCameraDevices;
using Common.Mediating;

namespace CameraCompanion.Sites.Private
{
    [SingleInstance]
    internal class SessionChangedHandler : IAutoStartedPlugin, IDisposable
    {
        private readonly ICameraCollectionChangePublisher cameraCollectionChangePublisher;
        private readonly IDeviceCollectionChangePublisher deviceCollectionChangePublisher;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ICameraListComposer cameraListComposer;
        private readonly IMediator mediator;

        private IDisposable sessionChangedSubscription;

        public SessionChangedHandler(
            ICameraCollectionChangePublisher cameraCollectionChangePublisher,
            IDeviceCollectionChangePublisher deviceCollectionChangePublisher,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            ICameraListSettingService cameraListSettingService,
            ICameraListComposer cameraListComposer,
            IMediator mediator)
        {
            this.cameraCollectionChangePublisher = cameraCollectionChangePublisher;
            this.deviceCollectionChangePublisher = deviceCollectionChangePublisher;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.cameraListSettingService = cameraListSettingService;
            this.cameraListComposer = cameraListComposer;
            this.mediator = mediator;
        }

        public void Start()
        {
            sessionChangedSubscription = mediator.DataObservable<SessionStateNotification>().Subscribe(HandleSessionStateChanged);
        }

        public void Dispose()
        {
            // The null-conditional call covers Dispose running before Start.
            sessionChangedSubscription?.Dispose();
        }

        private void HandleSessionStateChanged(SessionStateNotification sessionStateNotification)
        {
            switch (sessionStateNotification.State)
            {
                case SessionStateNotification.SiteSessionState.Started:
                    NotifyAddDevices();
                    break;
                case SessionStateNotification.SiteSessionState.Ended:
                    NotifyRemoveDevices();
                    break;
                case SessionStateNotification.SiteSessionState.Ending:
                    break;
                default:
                    // Reached only for a value outside Started, Ending and Ended, such as an
                    // integer cast to the enum.
                    throw new ArgumentOutOfRangeException(nameof(sessionStateNotification));
            }
        }

        private void NotifyAddDevices()
        {
            // Devices are read from settings at notification time, and each device gets Adding
            // before Added, one device at a time.
            foreach (var nonCameraDevice in nonCameraDeviceSettingService.GetDevices())
            {
                deviceCollectionChangePublisher.Notify(nonCameraDevice.SerialNumber, DeviceCollectionChangeAction.Adding);
                deviceCollectionChangePublisher.Notify(nonCameraDevice.SerialNumber, DeviceCollectionChangeAction.Added);
            }

            // The camera list is composed from the stored camera settings on each call, so it
            // reflects the settings at the moment the session starts.
            var camerasToAdd = cameraListComposer.ComposeCameraList(cameraListSettingService.Cameras);
            // Adding is sent for the whole list before Added, matching the per-device order above.
            cameraCollectionChangePublisher.NotifyAdding(camerasToAdd);
            cameraCollectionChangePublisher.NotifyAdded(camerasToAdd);
        }

        private void NotifyRemoveDevices()
        {
            // Removal runs in the reverse order of adding, with cameras announced before
            // non-camera devices.
            var camerasToRemove = cameraListComposer.ComposeCameraList(cameraListSettingService.Cameras);
            // Only the removing stage is published, for cameras and devices alike; this handler
            // sends no removed notification.
            cameraCollectionChangePublisher.NotifyRemoving(camerasToRemove);

            foreach (var nonCameraDevice in nonCameraDeviceSettingService.GetDevices())
            {
                deviceCollectionChangePublisher.Notify(nonCameraDevice.SerialNumber, DeviceCollectionChangeAction.Removing);
            }
        }
    }
}
