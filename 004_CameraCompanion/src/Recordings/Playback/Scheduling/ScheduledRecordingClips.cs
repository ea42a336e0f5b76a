/*
 * Carries the outcome of scheduling one camera's search: the camera, the search interval, and clip
 * lists for high-quality playback, low-quality playback and the timeline.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    public class ScheduledRecordingClips
    {
        /// <summary>
        /// The lists are stored as passed, not copied, so later changes by the caller show through.
        /// All arguments except the camera id are checked for null.
        /// </summary>
        public ScheduledRecordingClips(
            CameraId cameraId,
            DateTimeInterval searchInterval,
            IList<RecordingClip> recordingClips,
            IList<RecordingClip> lowQualityClips,
            IList<RecordingClip> timelineClips)
        {
            Parameter.RequiresNotNull(searchInterval);
            Parameter.RequiresNotNull(recordingClips);
            Parameter.RequiresNotNull(lowQualityClips);
            Parameter.RequiresNotNull(timelineClips);

            CameraId = cameraId;
            SearchInterval = searchInterval;
            RecordingClips = recordingClips;
            LowQualityClips = lowQualityClips;
            TimelineClips = timelineClips;
        }

        public CameraId CameraId { get; private set; }

        public DateTimeInterval SearchInterval { get; private set; }

        public IList<RecordingClip> RecordingClips { get; private set; }

        public IList<RecordingClip> LowQualityClips { get; private set; }

        public IList<RecordingClip> TimelineClips { get; private set; }
    }
}
