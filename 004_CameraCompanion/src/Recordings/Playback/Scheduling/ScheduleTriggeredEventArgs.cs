using CameraCompanion.Cameras;
using Axis.Core.Contracts;
using System;
using System.Linq;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>Provides additional information about how playback was triggered.</summary>
    public class ScheduleTriggeredEventArgs : EventArgs
    {
        /// <summary>Initializes a new <see cref="ScheduleTriggeredEventArgs"/> with the
        /// specified <paramref name="cameraId"/>, <paramref name="isContinuation"/> state and
        /// <paramref name="scheduleTrigger"/>. This constructor may not be used when the 
        /// <paramref name="scheduleTrigger"/> is <see cref="ScheduleTrigger.StartPlayback"/>, use
        /// the constructor that takes a recording clip and playback start instead.</summary>
        public ScheduleTriggeredEventArgs(CameraId cameraId, bool isContinuation, ScheduleTrigger scheduleTrigger)
        {
            // The default camera id marks an unspecified camera, so it is rejected here as in the
            // other constructor.
            Parameter.Requires(cameraId != default(CameraId), "Must specify camera id.");
            // StartPlayback needs a clip and a start position, which only the other constructor
            // supplies; with this one those properties would stay null and default.
            Parameter.Requires(scheduleTrigger != ScheduleTrigger.StartPlayback, "This constructor may not be used with ScheduleTrigger.StartPlayback.");

            CameraId = cameraId;
            IsContinuation = isContinuation;
            Trigger = scheduleTrigger;
        }

        /// <summary>Initializes a new <see cref="ScheduleTriggeredEventArgs"/> with the
        /// specified <paramref name="cameraId"/>, <paramref name="isContinuation"/> state and
        /// playback clips.</summary>
        public ScheduleTriggeredEventArgs(CameraId cameraId, bool isContinuation, RecordingClip recordingClip, RecordingClip lowQualityClip, DateTime playbackStart)
        {
            Parameter.Requires(cameraId != default(CameraId), "Must specify camera id.");
            // The low quality clip is not checked and may be null; only the main clip is required.
            Parameter.RequiresNotNull(recordingClip, nameof(recordingClip));
            // Both bounds are inclusive, so a start exactly at the clip's start or stop time is
            // accepted. The times are formatted with seven fractional digits so that values
            // differing by ticks still show as different in the message.
            Parameter.Requires(recordingClip.ClipStartTime <= playbackStart && playbackStart <= recordingClip.ClipStopTime,
                "playbackStart must be within interval {0} - {1}. Actual: {2}.",
                recordingClip.ClipStartTime.ToString("yyyy-MM-dd HH:mm:ss.fffffff", System.Globalization.CultureInfo.InvariantCulture),
                recordingClip.ClipStopTime.ToString("yyyy-MM-dd HH:mm:ss.fffffff", System.Globalization.CultureInfo.InvariantCulture),
                playbackStart.ToString("yyyy-MM-dd HH:mm:ss.fffffff", System.Globalization.CultureInfo.InvariantCulture));

            CameraId = cameraId;
            IsContinuation = isContinuation;
            // The trigger is fixed here, so StartPlayback always arrives with a clip and start
            // time that passed the interval check.
            Trigger = ScheduleTrigger.StartPlayback;
            RecordingClip = recordingClip;
            LowQualityClip = lowQualityClip;
            PlaybackStart = playbackStart;
        }


        /// <summary>Gets the id of the camera that started.</summary>
        public CameraId CameraId { get; private set; }

        /// <summary>Gets how playback was triggered.</summary>
        public ScheduleTrigger Trigger { get; private set; }

        /// <summary>Gets the <see cref="RecordingClip"/> used to trigger the playback.</summary>
        public RecordingClip RecordingClip { get; private set; }

        /// <summary>Gets the low quality <see cref="RecordingClip"/> used to trigger the playback.</summary>
        public RecordingClip LowQualityClip { get; private set; }

        /// <summary>Gets the position in the clip to start playback.</summary>
        public DateTime PlaybackStart { get; private set; }

        /// <summary>Gets whether or not playback should continue from a different recording
        /// clip or time span than when the last playback stopped.</summary>
        public bool IsContinuation { get; private set; }
    }
}
