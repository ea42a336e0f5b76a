/*
 * Holds the per-file recording metadata that FileAttributesWriter stores as attributes on an
 * exported file: mount orientation, UTC time span, frame rate, frame size and recording category.
 * The values cannot change after construction.
 */
using System;
using System.Drawing;

using CameraCompanion.Devices.TiltOrientations;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal class AsfFileAttributes
    {
        public AsfFileAttributes(TiltOrientation tiltOrientation, DateTime startTimeUtc, DateTime stopTimeUtc, float frameRate, Size videoSize, RecordingCategory recordingCategory)
        {
            TiltOrientation = tiltOrientation;
            StartTimeUtc = startTimeUtc;
            StopTimeUtc = stopTimeUtc;
            FrameRate = frameRate;
            VideoSize = videoSize;
            RecordingCategory = recordingCategory;
        }

        public TiltOrientation TiltOrientation { get; }

        /// <summary>
        /// The writer stores both times as ISO 8601 text.
        /// </summary>
        public DateTime StartTimeUtc { get; }

        public DateTime StopTimeUtc { get; }

        public float FrameRate { get; }

        public Size VideoSize { get; }

        /// <summary>
        /// Unknown here means no trigger name attribute is written for the file.
        /// </summary>
        public RecordingCategory RecordingCategory { get; }
    }
}
