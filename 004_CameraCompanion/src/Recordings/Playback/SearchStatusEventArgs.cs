namespace CameraCompanion.Recordings.Playback
{
    using System;
    using CameraCompanion.Cameras;
    using CameraCompanion.Recordings.Timeline;

    /// <summary>How far the search and scheduling of one camera has come.</summary>
    public class SearchStatusEventArgs : EventArgs
    {
        public SearchStatusEventArgs(CameraId cameraId, SearchStatus searchStatus, DateTimeInterval searchInterval, SchedulerResult schedulerResult)
        {
            CameraId = cameraId;
            SearchStatus = searchStatus;
            SearchInterval = searchInterval;
            SchedulerResult = schedulerResult;
        }

        public CameraId CameraId { get; }

        public SearchStatus SearchStatus { get; }

        public DateTimeInterval SearchInterval { get; }

        public SchedulerResult SchedulerResult { get; }
    }
}
