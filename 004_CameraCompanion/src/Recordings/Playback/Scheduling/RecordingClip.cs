/*
 * Describes a time slice of a recording: it holds the source recording and the clip's own start
 * and stop times, and passes the recording's id, category and full start and stop times through.
 */
using System;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
	public class RecordingClip
	{
		private readonly Recording recording;


		public RecordingClip(Recording recording, DateTime clipStartTime, DateTime clipStopTime)
		{
			RequiresNotNull(recording, nameof(recording));
			// A zero-length clip, with start equal to stop, passes this check; only a stop before
			// the start is rejected.
			Requires(clipStartTime <= clipStopTime, "clipStopTime < clipStartTime. Start: {0:HH:mm:ss.fffffff}, Stop: {1:HH:mm:ss.fffffff}", clipStartTime, clipStopTime);

			this.recording = recording;
			ClipStartTime = clipStartTime;
			ClipStopTime = clipStopTime;
		}


		public Recording Recording => recording;

		public string RecordingId => recording.RecordingId;

		public RecordingCategory RecordingCategory => recording.RecordingCategory;

		public DateTime RecordingStartTime => recording.StartTime;

		public DateTime RecordingStopTime => recording.StopTime;

		public TimeSpan ClipLength => ClipStopTime - ClipStartTime;

		public DateTime ClipStartTime { get; private set; }

		public DateTime ClipStopTime { get; private set; }
	}
}
