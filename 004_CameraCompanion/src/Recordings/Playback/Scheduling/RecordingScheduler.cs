/*
 * Turns a camera's recordings into three parallel clip timelines for a search interval.
 * GetClipsToSchedule passes every recording, with the sorted start and stop times of all
 * recordings, to RecordingSplitter and gathers the clips in a set sorted by start.
 * ScheduleRecordings then repeatedly takes the group of clips with the earliest start, lets
 * RecordingClipComparer pick the best-quality, worst-quality and highest-priority clip, and
 * removes the group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
	internal class RecordingScheduler : IRecordingScheduler
	{
		private readonly IRecordingClipComparer recordingClipComparer;


		public RecordingScheduler(IRecordingClipComparer recordingClipComparer)
		{
			this.recordingClipComparer = recordingClipComparer;
		}


		public ScheduledRecordingClips ScheduleRecordings(CameraId cameraId, IEnumerable<Recording> recordings, DateTimeInterval searchInterval)
		{
			RequiresNotNull(recordings);
			RequiresNotNull(searchInterval);

			var clipsToSchedule = GetClipsToSchedule(recordings, searchInterval);

			var highestQualityClips = new List<RecordingClip>();
			var lowestQualityClips = new List<RecordingClip>();
			var highestPriorityClips = new List<RecordingClip>();

			while (clipsToSchedule.Any())
			{
				// The group is copied with ToList before any clip is removed, since a SortedSet
				// cannot change while it is being enumerated; the set's first clip has the
				// earliest start, so groups come in ascending start order.
				var clips = clipsToSchedule.Where(clip => clip.ClipStartTime == clipsToSchedule.First().ClipStartTime).ToList();
				var clipsToBeScheduled = RecordingClipComparer.GetClipsToBeScheduled(clips);

				highestQualityClips.Add(clipsToBeScheduled.HighestQualityClip);
				lowestQualityClips.Add(clipsToBeScheduled.LowestQualityClip);
				highestPriorityClips.Add(clipsToBeScheduled.HighestPriorityClip);

				// Each pass removes at least the first clip, so the loop ends, and the three lists
				// grow by one entry for each distinct start time.
				foreach (var clip in clips)
					clipsToSchedule.Remove(clip);
			}

			return new ScheduledRecordingClips(cameraId, searchInterval, highestQualityClips, lowestQualityClips, highestPriorityClips);
		}


		private SortedSet<RecordingClip> GetClipsToSchedule(IEnumerable<Recording> recordings, DateTimeInterval searchInterval)
		{
			// Add ignores any clip that the injected comparer rates equal to one already held.
			var result = new SortedSet<RecordingClip>(recordingClipComparer);

			var timesOfDayWithSurroundingRecordings = recordings.Select(recording => recording.StartTime)
				.Concat(recordings.Select(recording => recording.StopTime))
				.Distinct()
				.OrderBy(dateTime => dateTime.Ticks)
				.ToList();

			Log.Debug("Scheduling recordings in interval {0} - {1}", FormatDateTime(searchInterval.Start), FormatDateTime(searchInterval.End));

			foreach (var recording in recordings)
			{
				var clips = RecordingSplitter.GetClipsFromRecording(recording, timesOfDayWithSurroundingRecordings, searchInterval);
				foreach (var clip in clips)
					result.Add(clip);
			}

			return result;
		}

		private static string FormatDateTime(DateTime dateTime)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} ({1})", dateTime, dateTime.Kind);
		}
	}
}
