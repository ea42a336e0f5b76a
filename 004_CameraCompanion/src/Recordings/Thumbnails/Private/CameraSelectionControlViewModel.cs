namespace CameraCompanion.Recordings.Thumbnails.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Linq;

    using Axis.UI.Mvvm;

    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.CollectionChanges;
    using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
    using CameraCompanion.LiveView.Thumbnails.Private;
    using CameraCompanion.Media.Status;
    using CameraCompanion.Recordings.Playback;

    /// <summary>
    /// The camera strip of the recordings page: one playback thumbnail per camera of the site, kept
    /// in step with the camera list. Choosing a thumbnail selects that camera in the playback
    /// service, and a selection made elsewhere (timeline) shows here too.
    /// </summary>
    internal class CameraSelectionControlViewModel : ViewModelBase, ICameraSelectionControlViewModel
    {
        private readonly IPlaybackService playbackService;
        private readonly IThumbnailDisplayService thumbnailDisplayService;
        private readonly Func<bool, IPlaybackStatusControlViewModel> statusControlViewModelProvider;
        private readonly Func<IPlaybackStatusControlViewModel, Camera, IItemPlaybackControlViewModel> itemProvider;

        public CameraSelectionControlViewModel(
            IPlaybackService playbackService,
            IThumbnailDisplayService thumbnailDisplayService,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            ISchedulerProvider schedulerProvider,
            Func<bool, IPlaybackStatusControlViewModel> statusControlViewModelProvider,
            Func<IPlaybackStatusControlViewModel, Camera, IItemPlaybackControlViewModel> itemProvider)
        {
            this.statusControlViewModelProvider = statusControlViewModelProvider;
            this.playbackService = playbackService;
            this.thumbnailDisplayService = thumbnailDisplayService;
            this.itemProvider = itemProvider;
            this.Cameras = new ObservableCollection<IItemPlaybackControlViewModel>();

            this.playbackService.SelectedCameraChanged += (sender, e) => this.NotifyAllPropertiesChanged();
            this.thumbnailDisplayService.VideoInThumbnailsChanged += (sender, e) => this.OnPropertyChanged(nameof(this.ShowVideoInThumbnails));

            // Observed on the UI scheduler, as the collection is bound to the view.
            cameraCollectionChangeNotifier.CameraCollectionChanges.ObserveOn(schedulerProvider.GetScheduler()).Subscribe(this.OnCameraCollectionChanged);
        }

        public bool ShowVideoInThumbnails
        {
            get => this.thumbnailDisplayService.ShowVideoInThumbnails;
            set => this.thumbnailDisplayService.ShowVideoInThumbnails = value;
        }

        public string SelectedCameraName => this.SelectedCamera?.CameraName;

        public ObservableCollection<IItemPlaybackControlViewModel> Cameras { get; }

        /// <summary>
        /// The thumbnail of the camera the playback service has selected; setting it selects that
        /// camera for playback (null clears the selection).
        /// </summary>
        public IItemPlaybackControlViewModel SelectedCamera
        {
            get
            {
                var selectedCamera = this.playbackService.SelectedCamera;
                return selectedCamera == null ? null : this.Cameras.FirstOrDefault(item => item.Camera.Id == selectedCamera.Id);
            }

            set
            {
                if (value != this.SelectedCamera)
                {
                    this.playbackService.SetSelectedCamera(value?.Camera);
                }
            }
        }

        private void OnCameraCollectionChanged(CameraCollectionChangeNotification notification)
        {
            switch (notification.Action)
            {
                case CameraCollectionChangeAction.Added:
                    this.AddCameras(notification.Cameras);
                    break;
                case CameraCollectionChangeAction.Updated:
                    foreach (var camera in notification.Cameras)
                    {
                        this.Find(camera)?.UpdateCamera(camera);
                    }

                    break;
                case CameraCollectionChangeAction.Removing:
                    foreach (var camera in notification.Cameras)
                    {
                        var item = this.Find(camera);
                        if (item != null)
                        {
                            this.Cameras.Remove(item);
                        }
                    }

                    break;
                case CameraCollectionChangeAction.Reordered:
                    this.ReorderCameras(notification.Cameras.ToList());
                    break;
            }

            this.NotifyAllPropertiesChanged();
        }

        private void AddCameras(IEnumerable<Camera> cameras)
        {
            // A camera already in the strip is skipped, so a repeated Added makes no second item.
            foreach (var camera in cameras.Where(camera => this.Find(camera) == null))
            {
                // Each thumbnail gets its own status, made as a thumbnail one.
                this.Cameras.Add(this.itemProvider(this.statusControlViewModelProvider(true), camera));
            }
        }

        private void ReorderCameras(IList<Camera> reorderedCameras)
        {
            // Only a full, matching set is reordered; moves keep the existing items.
            if (reorderedCameras.Count != this.Cameras.Count)
            {
                return;
            }

            for (var i = 0; i < reorderedCameras.Count; i++)
            {
                var item = this.Find(reorderedCameras[i]);
                if (item != null && this.Cameras.IndexOf(item) != i)
                {
                    this.Cameras.Move(this.Cameras.IndexOf(item), i);
                }
            }
        }

        private IItemPlaybackControlViewModel Find(Camera camera)
        {
            return this.Cameras.FirstOrDefault(item => item.Camera.Id == camera.Id);
        }
    }
}
