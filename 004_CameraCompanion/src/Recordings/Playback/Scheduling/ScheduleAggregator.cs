/*
 * Collects per-camera recording searches and turns each finished search into a schedule.
 * AddSearchTasks clears stored schedules, records the camera ids and starts an asynchronous
 * handler per task. Each handler asks the recording scheduler for clips, trims them with
 * RecordingSplitter, builds an ISchedule through the injected factory and stores it by camera. Per
 * camera, SearchStatusUpdated reports Searching, then Scheduling when recordings were found, then
 * Completed with the result. syncRoot guards the id list and the schedule map, and the getters
 * return copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    [SingleInstance]
    public class ScheduleAggregator : IScheduleAggregator
    {
        private readonly IRecordingScheduler recordingScheduler;
        /// <summary>
        /// Ids are appended on every AddSearchTasks call and not removed here, so repeats and ids
        /// from earlier searches remain.
        /// </summary>
        private readonly List<CameraId> cameraIds;
        private readonly Dictionary<CameraId,ISchedule> cameraSchedules;
        /// <summary>
        /// Factory that builds an ISchedule from the trimmed clips.
        /// </summary>
        private readonly Func<ScheduledRecordingClips, ISchedule> scheduledRecordingsProvider;
        private readonly object syncRoot = new object();

        public ScheduleAggregator(IRecordingScheduler recordingScheduler,
            Func<ScheduledRecordingClips, ISchedule> scheduledRecordingsProvider)
        {
            this.recordingScheduler = recordingScheduler;
            this.scheduledRecordingsProvider = scheduledRecordingsProvider;
            cameraIds = new List<CameraId>();
            cameraSchedules = new Dictionary<CameraId, ISchedule>();
        }

        public event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

        public IList<CameraId> AllCameraIds
        {
            get
            {
                lock (syncRoot)
                {
                    return cameraIds.ToList();
                }
            }
        }

        public IList<ISchedule> AvailableSchedules
        {
            get
            {
                lock (syncRoot)
                {
                    return
                        cameraSchedules.Values.Where(schedule => schedule != null).ToList();
                }
            }
        }

        /// <summary>
        /// The lock covers only the shared collections; events are raised and handlers started
        /// after it is released.
        /// </summary>
        public void AddSearchTasks(
            IDictionary<CameraId, Task<RecordingSearchResult>> searchTasks, DateTimeInterval searchInterval)
        {
            lock (syncRoot)
            {
                Log.Debug("Clear schedules");
                // Start from an empty list, this will allow the UI to reset the playhead position to the beginning
                // even if the previous schedule ended at the same position
                cameraSchedules.Clear();

                Log.Debug("Add search tasks to schedule");
                cameraIds.AddRange(searchTasks.Keys);
            }

            Log.Info("Recording search tasks added for scheduling.");

            foreach (var searchTask in searchTasks)
            {
                OnSearchStatusUpdated(
                    new SearchStatusEventArgs(searchTask.Key, SearchStatus.Searching,
                        searchInterval, SchedulerResult.None));
                // Not awaited: each result is handled whenever its task completes, in any order
                // across cameras.
                HandleSearchResultAsync(searchTask.Value).FailOnFaulted();
            }
        }

        public ISchedule TryGetSchedule(CameraId cameraId)
        {
            lock (syncRoot)
            {
                ISchedule schedule;
                // Returns null both for an unknown camera and for a null entry.
                return (cameraSchedules.TryGetValue(cameraId, out schedule) && schedule != null) ? schedule : null;
            }
        }

        protected virtual void OnSearchStatusUpdated(SearchStatusEventArgs e)
        {
            Log.Info("Search status updated - SearchStatus: {0}, SearchResultType: {1}",
                     e.SearchStatus, e.SchedulerResult);
            this.SearchStatusUpdated?.Invoke(this, e);
        }

        /// <summary>
        /// A found result that yields no clips after scheduling is reported as NoRecordingsFound.
        /// Other results are passed on as mapped by ToSchedulerResult.
        /// </summary>
        private async Task HandleSearchResultAsync(Task<RecordingSearchResult> searchResult)
        {
            var result = await searchResult;
            var schedulerResult = result.ResultType.ToSchedulerResult(result.FoundRecordings.Any());
            if (schedulerResult == SchedulerResult.RecordingsFound)
            {
                var scheduledRecordings = ScheduleRecordings(result);
                if (scheduledRecordings.RecordingClips.Any())
                {
                    // TrimRecordingClips also requires the low-quality and timeline lists to be
                    // non-empty, beyond the check above.
                    var trimmedRecordings = RecordingSplitter.TrimRecordingClips(scheduledRecordings);
                    var schedule = this.scheduledRecordingsProvider.Invoke(trimmedRecordings);

                    UpdateSchedule(schedule, schedulerResult);
                    return;
                }

                // We did not find a schedule even though we found recordings
                schedulerResult = SchedulerResult.NoRecordingsFound;
            }

            Log.Debug("No recordings scheduled for camera: {0}", result.CameraId);
            OnSearchStatusUpdated(
                new SearchStatusEventArgs(result.CameraId, SearchStatus.Completed,
                    result.SearchInterval, schedulerResult));
        }

        private ScheduledRecordingClips ScheduleRecordings(RecordingSearchResult result)
        {
            Log.Debug("Start scheduling for camera: {0}", result.CameraId);
            OnSearchStatusUpdated(
                new SearchStatusEventArgs(result.CameraId, SearchStatus.Scheduling, result.SearchInterval,
                    SchedulerResult.None));

            return this.recordingScheduler.ScheduleRecordings(result.CameraId,result.FoundRecordings,
                result.SearchInterval);
        }

        private void UpdateSchedule(ISchedule schedule, SchedulerResult schedulerResult)
        {
            Log.Debug("Scheduling complete for camera: {0}", schedule.CameraId);
            lock (syncRoot)
            {
                // Replaces any schedule already stored for the camera.
                cameraSchedules[schedule.CameraId] = schedule;
            }

            OnSearchStatusUpdated(
                new SearchStatusEventArgs(schedule.CameraId, SearchStatus.Completed, schedule.SearchInterval,
                    schedulerResult));
        }
    }
}
