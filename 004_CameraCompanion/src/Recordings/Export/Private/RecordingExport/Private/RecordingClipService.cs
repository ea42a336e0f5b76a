/*
 * Keeps the schedule of each camera from the latest recording search and answers export queries
 * from them. When a search starts, the map is cleared and seeded with any schedules the aggregator
 * already holds for that interval. Completion updates for the same interval then add further
 * cameras. All reads and writes of the map go through syncRoot.
 */
namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Axis.Core.Contracts;
	using Axis.Core.DependencyInjection;
	using Axis.Core.Logging;
	using Cameras;
	using Playback;
	using Playback.Scheduling;
	using Timeline;

	[SingleInstance]
	internal class RecordingClipService : IRecordingClipService
	{
		private readonly IScheduleAggregator scheduleAggregator;
		private readonly Object syncRoot = new Object();
		/// <summary>
		/// Holds only schedules from the search whose interval is in currentSearchInterval.
		/// </summary>
		private readonly Dictionary<CameraId, ISchedule> schedules;
		/// <summary>
		/// Set when a search starts; status updates for any other interval are dropped.
		/// </summary>
		private DateTimeInterval currentSearchInterval;

		public RecordingClipService(IRecordingSearchService recordingSearchService, IScheduleAggregator scheduleAggregator)
		{
			this.scheduleAggregator = scheduleAggregator;

			this.schedules = new Dictionary<CameraId, ISchedule>();

			recordingSearchService.SearchStarted += this.SearchStarted;
			scheduleAggregator.SearchStatusUpdated += this.HandleSearchStatusUpdated;
		}

		public Boolean CanExport(CameraId cameraId, DateTimeInterval exportInterval)
		{
			Parameter.RequiresNotNull(exportInterval, nameof(exportInterval));

			// True when at least one clip is found for the camera within the interval, so a camera
			// with no stored schedule gives false.
			return this.GetClipsWithinInterval(cameraId, exportInterval).Any();
		}

		public IEnumerable<RecordingClip> GetExportClipsWithinInterval(CameraId cameraId, DateTimeInterval exportInterval)
		{
			Parameter.RequiresNotNull(exportInterval, nameof(exportInterval));

			// Materialised once so that Any and the join work on the same list.
			var recordingClips = this.GetClipsWithinInterval(cameraId, exportInterval).ToList();
			if (recordingClips.Any())
			{
				return RecordingSplitter.JoinRecordingClipsForTimeline(recordingClips.ToList());
			}

			// An empty result skips the join and returns a new empty list.
			return new List<RecordingClip>();
		}

		private IEnumerable<RecordingClip> GetClipsWithinInterval(CameraId cameraId, DateTimeInterval exportInterval)
		{
			lock (this.syncRoot)
			{
				ISchedule schedule;
				if (this.schedules.TryGetValue(cameraId, out schedule))
				{
					return schedule.GetHighRecordingsWithinInterval(exportInterval);
				}
			}

			return new List<RecordingClip>();
		}

		private void SearchStarted(Object sender, SearchStartedEventArgs e)
		{
			Log.Info("Clearing export data for new recording search.");

			lock (this.syncRoot)
			{
				this.currentSearchInterval = e.SearchInterval;
				// Every camera's schedule is dropped, so CanExport returns false for a camera until
				// its part of the new search completes. The aggregator, handed the search by an
				// earlier subscriber, may have completed cameras before this handler ran: theirs are
				// taken from it.
				this.schedules.Clear();
				foreach (var schedule in this.scheduleAggregator.AvailableSchedules.Where(s => s.SearchInterval == e.SearchInterval))
				{
					this.schedules[schedule.CameraId] = schedule;
				}
			}
		}

		private void HandleSearchStatusUpdated(Object sender, SearchStatusEventArgs e)
		{
			// Only completed searches that found recordings for the current interval are stored,
			// so late updates from an earlier search are ignored.
			if (e.SearchStatus != SearchStatus.Completed || 
				e.SchedulerResult != SchedulerResult.RecordingsFound || 
				e.SearchInterval != this.currentSearchInterval)
			{
				return;
			}

			ISchedule schedule = this.scheduleAggregator.TryGetSchedule(e.CameraId);
			// With no schedule from the aggregator, the camera stays absent and cannot export.
			if (schedule == null)
			{
				return;
			}

			Log.Info("Storing export data after recording search for camera {0}", e.CameraId);

			lock (this.syncRoot)
			{
				// The indexer replaces any schedule already stored for the camera.
				this.schedules[e.CameraId] = schedule;
			}
		}
	}
}
