/*
 * Exposes the show-video-in-thumbnails choice, stored in a setting object, and announces changes
 * to it. Setting a new value logs it, writes the setting and raises VideoInThumbnailsChanged with
 * that value; setting the current value does nothing, so no event fires.
 */
namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System;

    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;

    using CameraCompanion.Recordings.Playback;

    /// <inheritdoc />
    [SingleInstance]
    internal class ThumbnailDisplayService : IThumbnailDisplayService
    {
        private readonly IShowVideoInThumbnailsSetting showVideoInThumbnailsSetting;

        public ThumbnailDisplayService(IShowVideoInThumbnailsSetting showVideoInThumbnailsSetting)
        {
            this.showVideoInThumbnailsSetting = showVideoInThumbnailsSetting;
        }

        /// <inheritdoc />
        public event EventHandler<VideoInThumbnailsEventArgs> VideoInThumbnailsChanged;

        /// <inheritdoc />
        public bool ShowVideoInThumbnails
        {
            get => this.showVideoInThumbnailsSetting.Value;
            set
            {
                // Returning early keeps thumbnail tiles from restarting or stopping their streams
                // when the value did not change.
                if (value == this.showVideoInThumbnailsSetting.Value)
                {
                    return;
                }

                Log.Info("ControlEvent - Show video in thumbnails set to {0}", value);

                this.showVideoInThumbnailsSetting.Value = value;

                this.OnVideoInThumbnailsChanged(value);
            }
        }

        private void OnVideoInThumbnailsChanged(bool isShowingVideo)
        {
            VideoInThumbnailsChanged?.Invoke(this, new VideoInThumbnailsEventArgs(isShowingVideo));
        }
    }
}
