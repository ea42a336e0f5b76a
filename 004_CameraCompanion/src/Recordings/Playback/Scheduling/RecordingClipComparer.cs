/*
 * Orders clips and picks which of a group sharing a start time get scheduled. Compare sorts by
 * clip start time, then by recording id; GetClipsToBeScheduled hands the clips' recordings to
 * RecordingComparer and maps each chosen recording back to the first clip that carries it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
	public class RecordingClipComparer : IRecordingClipComparer, IComparer<RecordingClip>
	{
		public int Compare(RecordingClip x, RecordingClip y)
		{
			RequiresNotNull(x, nameof(x));
			RequiresNotNull(y, nameof(y));

			var clipStartTimeDifference = x.ClipStartTime.CompareTo(y.ClipStartTime);
			if (clipStartTimeDifference != 0)
				return clipStartTimeDifference;
			else
				return string.Compare(x.Recording.RecordingId, y.Recording.RecordingId, StringComparison.Ordinal);
		}

		public static ClipsToBeScheduled GetClipsToBeScheduled(IEnumerable<RecordingClip> clips)
		{
			RequiresNotNull(clips);
			// An empty sequence is refused because RecordingComparer's unseeded Aggregate calls
			// fail on empty input.
			Requires(clips.Any());

			var recordings = clips.Select(clip => clip.Recording).ToList();

			var highestQualityRecording = RecordingComparer.GetHighestQualityRecording(recordings);
			var lowestQualityRecording = RecordingComparer.GetLowestQualityRecording(recordings);
			var highestPriorityRecording = RecordingComparer.GetHighestPriorityRecording(recordings);

			return new ClipsToBeScheduled(
				clips.First(clip => clip.Recording == highestQualityRecording),
				clips.First(clip => clip.Recording == lowestQualityRecording),
				clips.First(clip => clip.Recording == highestPriorityRecording));
		}
	}
}
