namespace CameraCompanion.Recordings
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CameraCompanion.Cameras;
    using CameraCompanion.Recordings.Timeline;

    /// <summary>
    /// Raised when a search starts: one running task per camera, the common "now" of the search
    /// and the searched interval.
    /// </summary>
    public class SearchStartedEventArgs : EventArgs
    {
        public SearchStartedEventArgs(IDictionary<CameraId, Task<RecordingSearchResult>> searchTasks, DateTime searchTime, DateTimeInterval searchInterval)
        {
            SearchTasks = searchTasks;
            SearchTime = searchTime;
            SearchInterval = searchInterval;
        }

        public IDictionary<CameraId, Task<RecordingSearchResult>> SearchTasks { get; }

        public DateTime SearchTime { get; }

        public DateTimeInterval SearchInterval { get; }
    }
}
