/*
 * Exposes a video-in-thumbnails flag and an event typed with VideoInThumbnailsEventArgs.
 */
using System;

namespace CameraCompanion.Recordings.Thumbnails;

public interface IThumbnailDisplayService
{
    event EventHandler<VideoInThumbnailsEventArgs> VideoInThumbnailsChanged;

    bool ShowVideoInThumbnails { get; set; }
}
