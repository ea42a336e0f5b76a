using System;
using System.Windows.Media;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Timeline.Private
{
    /// <summary>
    /// A camera's timeline image was rendered anew for the search interval.
    /// </summary>
    internal class CameraTimelineChangedEventArgs : EventArgs
    {
        public CameraTimelineChangedEventArgs(CameraId cameraId, DateTimeInterval searchInterval, Brush timelineBrush)
        {
            CameraId = cameraId;
            SearchInterval = searchInterval;
            TimelineBrush = timelineBrush;
        }

        public CameraId CameraId { get; }

        public DateTimeInterval SearchInterval { get; }

        public Brush TimelineBrush { get; }
    }
}
