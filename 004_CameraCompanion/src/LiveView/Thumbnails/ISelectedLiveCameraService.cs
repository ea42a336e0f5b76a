using System;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.Private;

namespace CameraCompanion.LiveView.Thumbnails
{
    /// <summary>
    /// Tracks the selected live camera and raises CameraSelectionChanged when it changes.
    /// </summary>
    internal interface ISelectedLiveCameraService
    {
        /// <summary>
        /// Raised after SelectedCameraViewModel changes.
        /// </summary>
        event EventHandler<EventArgs> CameraSelectionChanged;

        /// <summary>
        /// Gets or sets the selected live camera.
        /// </summary>
        ILiveCameraViewModel SelectedCameraViewModel { get; set; }

        /// <summary>
        /// Gets the currently selected camera.
        /// </summary>
        Camera SelectedCamera { get; }

        /// <summary>
        /// Selects the previous camera in the <see cref="ILiveCamerasService.Cameras"/> collection.
        /// </summary>
        void SelectPreviousCamera();

        /// <summary>
        /// Selects the next camera in the <see cref="ILiveCamerasService.Cameras"/> collection.
        /// </summary>
        void SelectNextCamera();
    }
}
