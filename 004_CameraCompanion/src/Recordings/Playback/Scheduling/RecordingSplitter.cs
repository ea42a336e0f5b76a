/*
 * Helpers that shape one camera's recordings into playable clips and timeline spans. A recording
 * is clamped to the search interval and cut at supplied times into consecutive clips. Recordings
 * that overlap with the same quality and category are trimmed so a later one takes over. Short
 * non-continuous clips are dropped from all three clip lists together when their low-quality
 * counterpart is from the same recording. Adjacent clips of one recording are merged for the
 * timeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Recordings.Timeline;
using Common.SystemServices;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    internal static class RecordingSplitter
    {
        /// <summary>
        /// A clip strictly shorter than this is short and one strictly longer is long, so a clip of
        /// exactly 10 seconds is neither.
        /// </summary>
        private static readonly TimeSpan ShortClipLengthLimit = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Largest start and stop offset, exclusive, at which two recordings of the same category
        /// and quality count as one.
        /// </summary>
        private static readonly TimeSpan RecordingEqualityThreshold = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// Clamps the recording to the interval and cuts it at every time strictly inside the
        /// clamped span, in enumeration order. For recording 10:00–10:30, interval 10:05–11:00 and
        /// times 10:00, 10:10, 10:20, 10:40, the result is 10:05–10:10, 10:10–10:20 and
        /// 10:20–10:30. A recording outside the interval gives an empty list.
        /// </summary>
        public static IEnumerable<RecordingClip> GetClipsFromRecording(Recording recording,
            IEnumerable<DateTime> startStopTimes,
            DateTimeInterval searchInterval)
        {
            Parameter.RequiresNotNull(recording);
            Parameter.RequiresNotNull(startStopTimes);
            Parameter.Requires(startStopTimes.Any());
            Parameter.RequiresNotNull(searchInterval);

            var result = new List<RecordingClip>();

            var recordingStartTime = Compare.Max(recording.StartTime, searchInterval.Start);
            var recordingEndTime = Compare.Min(recording.StopTime, searchInterval.End);

            if (recordingStartTime < recordingEndTime)
            {
                var splitTimes = startStopTimes.Where(
                    startStopTime => startStopTime > recordingStartTime && startStopTime < recordingEndTime);

                var clipStartTime = recordingStartTime;
                foreach (var splitTime in splitTimes)
                {
                    result.Add(new RecordingClip(recording, clipStartTime, splitTime));
                    clipStartTime = splitTime;
                }

                result.Add(new RecordingClip(recording, clipStartTime, recordingEndTime));
            }

            return result;
        }

        /// <summary>
        /// Near-duplicates go first, then each recording's stop moves back to the start of the
        /// earliest-starting recording that begins strictly inside it, ends after it and matches
        /// quality and category. For A 10:00–10:20 and B 10:15–10:30, A becomes 10:00–10:15 and B
        /// stays. A recording that fully contains another is not cut.
        /// </summary>
        public static IEnumerable<Recording> TrimOverlappingRecordings(this IEnumerable<Recording> recordings)
        {
            Parameter.RequiresNotNull(recordings);

            var sortedRecordings = TrimAlmostPerfectlyOverlappingRecordings(recordings)
                .OrderBy(recording => recording.StartTime);

            var result = new List<Recording>();

            foreach (var recording in sortedRecordings)
            {
                var earliestOverlappingRecording = GetEarliestOverlappingRecording(sortedRecordings, recording);
                result.Add(earliestOverlappingRecording == null
                    ? recording
                    : recording.WithStopTime(earliestOverlappingRecording.StartTime));
            }

            return result;
        }

        /// <summary>
        /// Works on copies, so the input lists stay unchanged. A short clip is removed only when
        /// the low-quality clip with the same start has the same recording id, and the timeline
        /// clip with that start goes too, keeping the three lists aligned.
        /// </summary>
        public static ScheduledRecordingClips TrimRecordingClips(ScheduledRecordingClips scheduledRecordingClips)
        {
            Parameter.RequiresNotNull(scheduledRecordingClips);
            Parameter.Requires(scheduledRecordingClips.RecordingClips.Any());
            Parameter.Requires(scheduledRecordingClips.LowQualityClips.Any());
            Parameter.Requires(scheduledRecordingClips.TimelineClips.Any());

            var recordingClips = new List<RecordingClip>(scheduledRecordingClips.RecordingClips);
            var lowQualityClips = new List<RecordingClip>(scheduledRecordingClips.LowQualityClips);
            var timelineClips = new List<RecordingClip>(scheduledRecordingClips.TimelineClips);

            // FindShortClips returns a materialised list, so removing from recordingClips inside
            // this loop does not disturb the enumeration.
            foreach (var shortClip in FindShortClips(recordingClips))
            {
                // First throws InvalidOperationException when no low-quality or timeline clip
                // shares the short clip's start.
                var lowQualityClip =
                    lowQualityClips.First(lowClip => (lowClip.ClipStartTime == shortClip.ClipStartTime));

                if (lowQualityClip.RecordingId == shortClip.RecordingId)
                {
                    var matchingTimelineClip = timelineClips.First(
                        timelineClip => timelineClip.ClipStartTime == shortClip.ClipStartTime);

                    recordingClips.Remove(shortClip);
                    lowQualityClips.Remove(lowQualityClip);
                    timelineClips.Remove(matchingTimelineClip);
                }
            }

            return new ScheduledRecordingClips(scheduledRecordingClips.CameraId, scheduledRecordingClips.SearchInterval,
                recordingClips, lowQualityClips, timelineClips);
        }

        /// <summary>
        /// Merges clips in the given order when one starts exactly at the previous stop and has an
        /// equal recording. The merged clip is written back into slot i so the next step sees the
        /// extended span. For A 10:00–10:05, A 10:05–10:10, B 10:10–10:20, this gives A 10:00–10:10
        /// and B.
        /// </summary>
        public static IEnumerable<RecordingClip> JoinRecordingClipsForTimeline(IEnumerable<RecordingClip> recordingClips)
        {
            Parameter.RequiresNotNull(recordingClips);

            var sortedClips = recordingClips.ToList();
            IList<RecordingClip> joinedClips = new List<RecordingClip>();

            if (!recordingClips.Any())
            {
                Log.Info("No recording clips to join.");
                return joinedClips;
            }


            for (var i = 1; i < sortedClips.Count; i++)
            {
                var previousClip = sortedClips[i - 1];
                var currentClip = sortedClips[i];
                if (currentClip.ClipStartTime.Equals(previousClip.ClipStopTime) &&
                    currentClip.Recording.Equals(previousClip.Recording))
                {
                    // Combine by extending the end time of previous clip
                    sortedClips[i] = new RecordingClip(previousClip.Recording, previousClip.ClipStartTime,
                        currentClip.ClipStopTime);
                }
                else
                {
                    joinedClips.Add(previousClip);
                }
            }

            // The loop adds a clip only when a run ends, so the last run is added here.
            joinedClips.Add(sortedClips[sortedClips.Count - 1]);
            return joinedClips;
        }

        /// <summary>
        /// Keeps the first of each near-duplicate group in input order, comparing only against
        /// recordings already kept.
        /// </summary>
        private static IEnumerable<Recording> TrimAlmostPerfectlyOverlappingRecordings(
            IEnumerable<Recording> recordings)
        {
            var trimmedRecordings = new List<Recording>();

            foreach (var recording in recordings)
            {
                if (!trimmedRecordings.Any(
                    r => r.IsAlmostPerfectlyOverlappingWith(recording)))
                {
                    trimmedRecordings.Add(recording);
                }
            }

            return trimmedRecordings;
        }

        private static Recording GetEarliestOverlappingRecording(IEnumerable<Recording> sortedRecordings,
            Recording recording)
        {
            return sortedRecordings.FirstOrDefault(otherRecording =>
                otherRecording.StartTime > recording.StartTime &&
                otherRecording.StartTime < recording.StopTime &&
                otherRecording.StopTime > recording.StopTime &&
                RecordingComparer.AreRecordingsOfEqualQuality(recording, otherRecording) &&
                otherRecording.RecordingCategory == recording.RecordingCategory);
        }

        /// <summary>
        /// A non-continuous clip shorter than the limit qualifies when exactly one predicate holds:
        /// a long clip starts at its stop, or a long clip ends at its start. A 4-second clip
        /// between a 30-second and a 2-second clip qualifies; between two 30-second clips it does
        /// not.
        /// </summary>
        private static IEnumerable<RecordingClip> FindShortClips(IList<RecordingClip> clips)
        {
            return clips
                .Where(clip => clip.RecordingCategory != RecordingCategory.Continuous)
                .Where(clip => clip.ClipLength < ShortClipLengthLimit &&
                               clips.Contains(nextClip =>
                                   nextClip.ClipStartTime == clip.ClipStopTime &&
                                   nextClip.ClipLength > ShortClipLengthLimit) ^
                               clips.Contains(previousClip =>
                                   previousClip.ClipStopTime == clip.ClipStartTime &&
                                   previousClip.ClipLength > ShortClipLengthLimit))
                .ToList();
        }

        /// <summary>
        /// Duration gives the absolute difference, so argument order does not matter; offsets of
        /// 200 ms match, 300 ms do not.
        /// </summary>
        private static bool IsAlmostPerfectlyOverlappingWith(this Recording source, Recording other)
        {
            var startTimeDifference = source.StartTime - other.StartTime;
            var stopTimeDifference = source.StopTime - other.StopTime;

            return startTimeDifference.Duration() < RecordingEqualityThreshold &&
                   stopTimeDifference.Duration() < RecordingEqualityThreshold &&
                   source.RecordingCategory == other.RecordingCategory &&
                   RecordingComparer.AreRecordingsOfEqualQuality(source, other);
        }
    }
}
