/*
 * Wraps one camera as a thumbnail tile. Each time a camera is set, UpdateVideo asks the injected
 * factory for a new thumbnail video control, using the low-quality stream profile and the camera's
 * global view-mode area identifier. It then mutes that control and sets Smooth H.264 quality.
 * Selection and streaming state live only on that video control, so IsSelected, StartStreaming and
 * StopStreaming forward to it.
 */
using System;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.ViewModes;
using JetBrains.Annotations;
using Axis.UI.Mvvm;

namespace CameraCompanion.LiveView.Thumbnails.Private
{
    internal class LiveCameraViewModel : ViewModelBase, ILiveCameraViewModel
    {
        [NotNull]
        private readonly Func<VideoControlViewModelParameters, IThumbnailVideoControlViewModel> videoProvider;
        [NotNull]
        private readonly IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder;
        [NotNull]
        private Camera camera;

        public LiveCameraViewModel(
            [NotNull] Camera camera,
            [NotNull] Func<VideoControlViewModelParameters, IThumbnailVideoControlViewModel> videoProvider,
            [NotNull] IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder)
        {
            this.camera = camera;
            this.videoProvider = videoProvider;
            this.viewModeAreaIdentityBuilder = viewModeAreaIdentityBuilder;
            // Must run here, because IsSelected and the Camera setter read Video and would find it
            // unset.
            UpdateVideo();
        }

        [NotNull]
        public Camera Camera 
        { 
            get { return camera; }
            set
            {
                // Both values must be read before UpdateVideo runs. After it, they would come from
                // the new control.
                bool isSelected = IsSelected;
                bool isStreamingEnabled = Video.IsStreamingEnabled;
                camera = value;
                // Replacing the camera builds a new video control; the old one's selection and
                // streaming state are carried over to it.
                UpdateVideo();
                Video.IsSelected = isSelected;
                Video.IsStreamingEnabled = isStreamingEnabled;
            }
        }

        public bool IsSelected
        {
            get { return Video.IsSelected; }
            set
            {
                Video.IsSelected = value;
                // Notifies all properties, because IsSelected is stored on Video and not through
                // Set.
                NotifyAllPropertiesChanged();
            }
        }

        [CanBeNull]
        public string CameraName => camera.Name;

        public IThumbnailVideoControlViewModel Video
        {
            get { return Get<IThumbnailVideoControlViewModel>(); }
            private set { Set(value); }
        }

        public void StartStreaming()
        {
            Video.IsStreamingEnabled = true;
        }

        public void StopStreaming()
        {
            Video.IsStreamingEnabled = false;
        }
        
        private void UpdateVideo()
        {
            Video = videoProvider(new VideoControlViewModelParameters(
                camera,
                StreamProfileQuality.Low,
                viewModeAreaIdentityBuilder.ToGlobalIdentifier(camera.Id),
                true));
            // Applied on every rebuild, because each call creates a new control.
            Video.Volume = 0;
            Video.QualityMode = AxisVideoElementLib.H264QualityMode.Smooth;
        }
    }
}
