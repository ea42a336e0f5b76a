using System;

namespace CameraCompanion.Recordings.Thumbnails
{
    /// <summary>Indicates if the client shows video or the timeline in <see cref="ThumbnailsControl"/>.</summary>
    public class VideoInThumbnailsEventArgs : EventArgs
    {
        /// <summary>Initializes a new <see cref="VideoInThumbnailsEventArgs"/>
        /// with the specified <paramref name="isShowingVideo"/> state.</summary>
        /// <param name="isShowingVideo">Whether or not the <see cref="ThumbnailsControl"/>
        /// is showing video.</param>
        public VideoInThumbnailsEventArgs(bool isShowingVideo)
        {
            // The value is fixed at construction; handlers see only the state at the moment the
            // event was raised.
            IsShowingVideo = isShowingVideo;
        }


        /// <summary>Gets whether or not the <see cref="ThumbnailsControl"/> is showing video.</summary>
        public bool IsShowingVideo { get; private set; }
    }
}
