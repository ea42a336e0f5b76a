/*
 * Keeps track of the selected camera and pushes each change to subscribers. On every call to
 * SelectCamera, it also passes the serial number of that camera's device to the device-selection
 * publisher.
 */
using System;
using System.Reactive.Subjects;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.NonCameraDeviceConfig;

namespace CameraCompanion.Configuration.Private
{
    [SingleInstance]
    internal class CameraSelectionService : IDisposable, ICameraSelectionService
    {
        private readonly IDeviceSelectionPublisher deviceSelectionPublisher;
        private readonly ICameraService cameraService;
        /// <summary>
        /// The subject starts at CameraId.None. Because a BehaviorSubject replays its current
        /// value, anyone who subscribes to SelectedCameraChanged gets the current selection at
        /// once.
        /// </summary>
        private readonly BehaviorSubject<CameraId> selectedCameraSubject = new BehaviorSubject<CameraId>(CameraId.None);

        public CameraSelectionService(IDeviceSelectionPublisher deviceSelectionPublisher, ICameraService cameraService)
        {
            this.deviceSelectionPublisher = deviceSelectionPublisher;
            this.cameraService = cameraService;
        }

        public CameraId SelectedCamera => selectedCameraSubject.Value;

        public IObservable<CameraId> SelectedCameraChanged => selectedCameraSubject;

        public void SelectCamera(CameraId cameraId)
        {
            // Selecting the camera that is already selected emits nothing to subscribers, but the
            // publisher below is still notified.
            if(cameraId != selectedCameraSubject.Value)
            {
                selectedCameraSubject.OnNext(cameraId);
            }

            // If the camera service finds no device for the camera, an empty serial number is
            // published instead.
            deviceSelectionPublisher.NotifySelectionChange(cameraService.TryGetDevice(cameraId, out var device) ? device.SerialNumber : string.Empty);
        }

        public void Dispose()
        {
            selectedCameraSubject.Dispose();
        }
    }
}
