/*
 * Carries the new show-video-in-thumbnails value to VideoInThumbnailsChanged handlers; it is set
 * once, in the constructor.
 */
namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System;

    internal class VideoInThumbnailsEventArgs : EventArgs
    {
        public VideoInThumbnailsEventArgs(bool isShowingVideo)
        {
            this.IsShowingVideo = isShowingVideo;
        }

        public bool IsShowingVideo { get; private set; }
    }
}
