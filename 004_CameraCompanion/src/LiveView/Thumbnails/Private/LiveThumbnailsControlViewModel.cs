/*
 * Backs the thumbnail strip by passing its bindings through to shared services: the camera list
 * from the live cameras service, the show-video toggle from the thumbnail display service and the
 * selection from the selected camera service. While loaded, it listens for selection changes from
 * any source and then refreshes every binding, so the displayed selection follows changes made
 * elsewhere.
 */
namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System;

    using Axis.UI.Mvvm;

    using Cameras;

    internal class LiveThumbnailsControlViewModel : ViewModelBase
    {
        private readonly IThumbnailDisplayService thumbnailDisplayService;
        private readonly ISelectedLiveCameraService selectedLiveCameraService;
        private readonly LiveView.Private.ILiveCamerasService liveCamerasService;

        public LiveThumbnailsControlViewModel(
            IThumbnailDisplayService thumbnailDisplayService,
            ISelectedLiveCameraService selectedLiveCameraService,
            LiveView.Private.ILiveCamerasService liveCamerasService)
        {
            this.thumbnailDisplayService = thumbnailDisplayService;
            this.selectedLiveCameraService = selectedLiveCameraService;
            this.liveCamerasService = liveCamerasService;
        }

        public bool ShowVideoInThumbnails
        {
            get => this.thumbnailDisplayService.ShowVideoInThumbnails;
            set => this.thumbnailDisplayService.ShowVideoInThumbnails = value;
        }

        public LiveView.Private.ILiveCameraViewModel SelectedCamera
        {
            // The service may swap in the first camera when the stored one has left the list, so
            // the value read can differ from the one last set.
            get => this.selectedLiveCameraService.SelectedCameraViewModel;
            set
            {
                // Writing to the service raises CameraSelectionChanged, which, while this view
                // model is loaded, also refreshes all bindings.
                this.selectedLiveCameraService.SelectedCameraViewModel = value;
                this.Set(value);
            }
        }

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<LiveView.Private.ILiveCameraViewModel> Cameras => this.liveCamerasService.Cameras;

        /// <inheritdoc />
        public override void OnLoaded()
        {
            // Paired with the removal in OnUnloaded so the single shared service no longer
            // references or refreshes an unloaded view model.
            this.selectedLiveCameraService.CameraSelectionChanged += this.OnCameraSelectionChanged;

            base.OnLoaded();
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
            this.selectedLiveCameraService.CameraSelectionChanged -= this.OnCameraSelectionChanged;

            base.OnUnloaded();
        }

        private void OnCameraSelectionChanged(object sender, EventArgs e)
        {
            this.NotifyAllPropertiesChanged();
        }
    }
}
