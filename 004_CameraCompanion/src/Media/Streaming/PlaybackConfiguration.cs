/*
 * Immutable description of a playback request: which recording, its start time and length, where
 * to begin, and two callbacks that give the current absolute position and speed ratio on demand.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Media.Streaming
{
    public class PlaybackConfiguration
    {
        /// <summary>
        /// The callbacks are stored, not invoked, so their values are read each time a consumer
        /// calls them. The start time, duration and initial position are not range-checked.
        /// </summary>
        public PlaybackConfiguration(string recordingIdentifier, DateTime recordingStartTime, TimeSpan duration, TimeSpan initialPosition, Func<DateTime> absolutePositionProvider, Func<double> currentSpeedRatioProvider)
        {
            Parameter.RequiresNotNull(recordingIdentifier, nameof(recordingIdentifier));
            Parameter.RequiresNotNull(absolutePositionProvider);
            Parameter.RequiresNotNull(currentSpeedRatioProvider);

            this.AbsolutePositionProvider = absolutePositionProvider;
            this.CurrentSpeedRatioProvider = currentSpeedRatioProvider;
            this.RecordingIdentifier = recordingIdentifier;
            this.RecordingStartTime = recordingStartTime;
            this.Duration = duration;
            this.InitialPosition = initialPosition;
        }

        public Func<DateTime> AbsolutePositionProvider { get; }

        public Func<double> CurrentSpeedRatioProvider { get; }

        public string RecordingIdentifier { get; }

        public DateTime RecordingStartTime { get; }

        public TimeSpan Duration { get; }

        public TimeSpan InitialPosition { get; }
    }
}
