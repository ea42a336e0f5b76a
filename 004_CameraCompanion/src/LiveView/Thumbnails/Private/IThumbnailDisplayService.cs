/*
 * Holds a settable flag for showing video in thumbnails, with an event for changes.
 */
using System;

namespace CameraCompanion.LiveView.Thumbnails.Private
{
    internal interface IThumbnailDisplayService
    {
        event EventHandler<VideoInThumbnailsEventArgs> VideoInThumbnailsChanged;

        bool ShowVideoInThumbnails { get; set; }
    }
}
