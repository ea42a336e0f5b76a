/*
 * Holds the selected live camera view model over the shared live camera list and moves the
 * selection forward or back with wrap-around. Reading the selection checks that the stored view
 * model is still in the list; otherwise it falls back to the first one, or to null when the list
 * is empty. Every assignment through SelectedCameraViewModel raises CameraSelectionChanged, even
 * for the same value, while the fallback does not.
 */
namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System;
    using System.Linq;

    using Axis.Core.DependencyInjection;

    using Cameras;

    using CameraCompanion.LiveView.Thumbnails;

    /// <inheritdoc />
    [SingleInstance]
    internal class SelectedLiveCameraService : ISelectedLiveCameraService
    {
        private readonly LiveView.Private.ILiveCamerasService liveCamerasService;
        private LiveView.Private.ILiveCameraViewModel selectedCameraViewModel;

        public SelectedLiveCameraService(
            LiveView.Private.ILiveCamerasService liveCamerasService)
        {
            this.liveCamerasService = liveCamerasService;
        }

        /// <inheritdoc />
        public event EventHandler<EventArgs> CameraSelectionChanged;

        /// <inheritdoc />
        public Camera SelectedCamera => this.SelectedCameraViewModel?.Camera;

        /// <inheritdoc />
        public LiveView.Private.ILiveCameraViewModel SelectedCameraViewModel
        {
            get => this.GetSelectedCamera();
            set
            {
                this.selectedCameraViewModel = value;
                this.OnSelectionChanged();
            }
        }

        /// <inheritdoc />
        public void SelectNextCamera()
        {
            if (!this.liveCamerasService.Cameras.Any())
            {
                return;
            }

            if (this.SelectedCamera == null)
            {
                this.SelectedCameraViewModel = this.liveCamerasService.Cameras.First();

                return;
            }

            // Finds the selected camera's index by Id and wraps past the end: with 3 cameras and
            // index 2 selected, 2 + 1 = 3 and 3 % 3 = 0 selects the first.
            var next = this.liveCamerasService.Cameras
                                .Select(camera => camera.Camera)
                                .IndexOf(camera => camera.Id == this.SelectedCamera.Id) + 1;
            next %= this.liveCamerasService.Cameras.Count;

            this.SelectedCameraViewModel = this.liveCamerasService.Cameras[next];
        }

        /// <inheritdoc />
        public void SelectPreviousCamera()
        {
            if (!this.liveCamerasService.Cameras.Any())
            {
                return;
            }

            if (this.SelectedCamera == null)
            {
                this.SelectedCameraViewModel = this.liveCamerasService.Cameras.Last();

                return;
            }

            var previous = this.liveCamerasService.Cameras
                                   .Select(camera => camera.Camera)
                                   .IndexOf(camera => camera.Id == this.SelectedCamera.Id) - 1;
            // Adding Count before the modulo keeps the index non-negative: with 3 cameras and
            // index 0 selected, 0 - 1 = -1, then (-1 + 3) % 3 = 2 selects the last.
            previous = ((previous + this.liveCamerasService.Cameras.Count) % this.liveCamerasService.Cameras.Count);

            this.SelectedCameraViewModel = this.liveCamerasService.Cameras[previous];
        }

        private LiveView.Private.ILiveCameraViewModel GetSelectedCamera()
        {
            if (this.liveCamerasService.Cameras.Contains(this.selectedCameraViewModel))
            {
                return this.selectedCameraViewModel;
            }

            // The fallback is stored without raising CameraSelectionChanged, so listeners are not
            // told about it.
            this.selectedCameraViewModel = this.liveCamerasService.Cameras.FirstOrDefault();

            return this.selectedCameraViewModel;
        }

        private void OnSelectionChanged()
        {
            this.CameraSelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
