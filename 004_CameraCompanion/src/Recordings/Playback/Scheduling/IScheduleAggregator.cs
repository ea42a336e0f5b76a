/*
 * Collects per-camera recording search tasks for an interval and exposes all camera ids and the
 * available schedules. It reports progress through SearchStatusUpdated.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    public interface IScheduleAggregator
    {
        event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

        IList<CameraId> AllCameraIds { get; }
        IList<ISchedule> AvailableSchedules { get; }

        void AddSearchTasks(IDictionary<CameraId, Task<RecordingSearchResult>> searchTasks, DateTimeInterval searchInterval);
        ISchedule TryGetSchedule(CameraId cameraId);
    }
}
