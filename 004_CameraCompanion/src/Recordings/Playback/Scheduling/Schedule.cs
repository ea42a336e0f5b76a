/*
 * Holds one camera's clips and a cursor over them for playback. The high-quality and low-quality
 * lists are read at the same index, so they must match in length and order. Timeline clips are
 * merged by RecordingSplitter at construction. MoveNext, MovePrevious and Reset clear
 * IsPlayingCurrentRecording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    internal class Schedule : ISchedule
    {
        private readonly IList<RecordingClip> recordingClips;
        private readonly IList<RecordingClip> lowQualityClips;
        /// <summary>
        /// Moves are not bounds-checked; the current clip properties throw
        /// ArgumentOutOfRangeException once this leaves the list range.
        /// </summary>
        private int currentRecordingIndex;

        public Schedule(ScheduledRecordingClips scheduledRecordings)
        {
            Parameter.RequiresNotNull(scheduledRecordings);

            CameraId = scheduledRecordings.CameraId;
            SearchInterval = scheduledRecordings.SearchInterval;
            recordingClips = scheduledRecordings.RecordingClips.ToList();
            lowQualityClips = scheduledRecordings.LowQualityClips.ToList();
            TimelineClips = RecordingSplitter
                .JoinRecordingClipsForTimeline(scheduledRecordings.TimelineClips).ToList();
        }

        public CameraId CameraId { get; private set; }

        public DateTimeInterval SearchInterval { get; private set; }

        public IList<RecordingClip> TimelineClips { get; private set; }

        public bool IsAtBeginning => currentRecordingIndex == 0;

        public bool IsAtEnd => currentRecordingIndex + 1 == recordingClips.Count;

        public RecordingClip CurrentRecordingClip => recordingClips[currentRecordingIndex];

        public RecordingClip CurrentLowQualityClip => lowQualityClips[currentRecordingIndex];

        public DateTime CurrentScheduledStartTime => CurrentRecordingClip.ClipStartTime;

        public DateTime CurrentScheduledStopTime => CurrentRecordingClip.ClipStopTime;

        public bool IsPlayingCurrentRecording { get; set; }

        /// <summary>
        /// Resets when the position is before the current clip, then advances while the current
        /// clip ends at or before it, stopping on the last clip. With clips 10:00–10:05,
        /// 10:05–10:10 and 10:20–10:30, position 10:15 lands on the third, so a position in a gap
        /// selects the next clip.
        /// </summary>
        public void MoveToPosition(DateTime position)
        {
            if (position < CurrentRecordingClip.ClipStartTime)
            {
                Reset();
            }

            while ((CurrentRecordingClip.ClipStopTime <= position) && !IsAtEnd)
            {
                MoveNext();
            }
        }

        public void MoveNext()
        {
            IsPlayingCurrentRecording = false;
            currentRecordingIndex++;
        }

        public void MovePrevious()
        {
            IsPlayingCurrentRecording = false;
            currentRecordingIndex--;
        }

        public void Reset()
        {
            IsPlayingCurrentRecording = false;
            currentRecordingIndex = 0;
        }

        public bool IsPositionWithinCurrentRecording(DateTime position)
        {
            return (CurrentRecordingClip.ClipStartTime <= position && position < CurrentRecordingClip.ClipStopTime);
        }

        public bool IsPositionWithinAnyRecording(DateTime position)
        {
            return recordingClips.Any(recording => recording.ClipStartTime <= position &&
                                                   position < recording.ClipStopTime);
        }

        /// <summary>
        /// Returns clips overlapping the half-open interval, with the first cut to start at
        /// interval.Start and the last cut to stop at interval.End. This expects clips in time
        /// order. For 10:02–10:25 over the clips above, it gives 10:02–10:05, 10:05–10:10 and
        /// 10:20–10:25.
        /// </summary>
        public IEnumerable<RecordingClip> GetHighRecordingsWithinInterval(DateTimeInterval interval)
        {
            var tempClips = recordingClips
                            .Where(
                                recording =>
                                recording.ClipStartTime < interval.End && recording.ClipStopTime > interval.Start)
                            .ToList();

            if (tempClips.Any())
            {
                var firstClip = tempClips.First();
                if (firstClip.ClipStartTime < interval.Start)
                {
                    tempClips[0] = new RecordingClip(firstClip.Recording, interval.Start, firstClip.ClipStopTime);
                }

                // Read after the first slot may have been replaced, so a single clip keeps both
                // cuts.
                var lastClip = tempClips.Last();
                if (lastClip.ClipStopTime > interval.End)
                {
                    tempClips[tempClips.Count - 1] =
                        new RecordingClip(lastClip.Recording, lastClip.ClipStartTime, interval.End);
                }
            }

            return tempClips;
        }
    }
}
