/*
 * Declares the selected camera id, an observable of its changes, and a method to select a camera.
 */
using System;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration
{
    internal interface ICameraSelectionService
    {
        CameraId SelectedCamera { get; }

        IObservable<CameraId> SelectedCameraChanged { get; }

        void SelectCamera(CameraId cameraId);
    }
}
