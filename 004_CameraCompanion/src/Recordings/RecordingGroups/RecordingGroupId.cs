using System;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Recordings.RecordingGroups
{
    /// <summary>
    /// Represents a fixed camera recording group, with a specific stream profile quality.
    /// This type has been added to help differentiate between group identifiers.
    /// For example, a VarDB or LiveDb may have a recording group named HighSD_C, which is the provided configuration. To better demonstrate what this group is, this type separates the configuration into a predefined format. ID outputs to HighSD_0_C
    /// </summary>
    public struct RecordingGroupId : IEquatable<RecordingGroupId>
    {
        #region Constants

        /// <summary>
        /// The formatted form is Quality_Serial_Index_Mode, for example High_ABC123_0_C; the four
        /// index constants below must match that order in both ToString and TryParse.
        /// </summary>
        private const string PrefixHigh = "High";
        private const string PrefixLow = "Low";
        private const string SuffixContinuous = "C";
        private const string SuffixMotion = "M";
        private const int IndexQuality = 0;
        private const int IndexSerialNumber = 1;
        private const int IndexImageIndex = 2;
        private const int IndexRecordingMode = 3;
        /// <summary>
        /// The serial number must not contain this separator, or TryParse splits it into more than
        /// four parts and fails.
        /// </summary>
        private const char Separator = '_';

        #endregion Constants

        #region Properties

        /// <summary>
        /// The recording mode for this instance.
        /// </summary>
        public RecordingMode RecordingMode { get; }

        /// <summary>
        /// The camera's quality feed we are recording on this instance.
        /// </summary>
        public StreamProfileQuality Quality { get; }

        /// <summary>
        /// The serial number of the camera this instance is recording.
        /// </summary>
        public string SerialNumber { get; }

        /// <summary>
        /// The video source index of the camera this instance is recording.
        /// </summary>
        public uint VideoSourceIndex { get; }

        #endregion Properties

        #region Operators

        /// <summary>
        /// Allows this object to be cast to a string.
        /// </summary>
        /// <param name="recordingGroupId"></param>
        public static implicit operator string(RecordingGroupId recordingGroupId)
        {
            return recordingGroupId.ToString();
        }

        /// <summary>
        /// Allows this nullable object to be cast to a string.
        /// </summary>
        /// <param name="recordingGroupId"></param>
        public static implicit operator string(RecordingGroupId? recordingGroupId)
        {
            // A null nullable becomes a null string instead of throwing.
            return recordingGroupId?.ToString();
        }

        public static bool operator ==(RecordingGroupId left, RecordingGroupId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(RecordingGroupId left, RecordingGroupId right)
        {
            return !left.Equals(right);
        }

        #endregion Operators

        #region Construction

        /// <summary>
        /// Private so that every public path validates its input; only TryParse bypasses the None
        /// checks, and it can only yield High/Low and Continuous/Motion.
        /// </summary>
        private RecordingGroupId(
            string serialNumber,
            uint videoSourceIndex,
            StreamProfileQuality quality,
            RecordingMode recordingMode)
        {
            Quality = quality;
            RecordingMode = recordingMode;
            SerialNumber = serialNumber;
            VideoSourceIndex = videoSourceIndex;
        }

        /// <summary>
        /// Creates a new instance of <see cref="RecordingGroupId"/> using known configuration from <paramref name="camera"/>, <paramref name="quality"/>, and <paramref name="recordingMode"/>.
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="quality"></param>
        /// <param name="recordingMode"></param>
        public static RecordingGroupId Create(Camera camera, StreamProfileQuality quality, RecordingMode recordingMode)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNullOrWhiteSpace(camera.SerialNumber, nameof(camera.SerialNumber));
            // None is rejected because ToString would silently format it as Low, so the value
            // would not survive a round trip.
            Parameter.Requires(quality != StreamProfileQuality.Unknown, nameof(quality));
            // ToString would format None as C, so it is rejected here for the same round-trip
            // reason.
            Parameter.Requires(recordingMode != RecordingMode.Unknown, nameof(recordingMode));

            return new RecordingGroupId(camera.SerialNumber, camera.VideoSourceIndex, quality, recordingMode);
        }

        /// <summary>
        /// Creates a new instance of <see cref="RecordingGroupId"/> using known configuration from <paramref name="serialNumber"/>, <paramref name="videoSourceIndex"/>, <paramref name="quality"/>, and <paramref name="recordingMode"/>.
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="videoSourceIndex"></param>
        /// <param name="quality"></param>
        /// <param name="recordingMode"></param>
        public static RecordingGroupId Create(
            string serialNumber,
            uint videoSourceIndex,
            StreamProfileQuality quality,
            RecordingMode recordingMode)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            Parameter.Requires(quality != StreamProfileQuality.Unknown, nameof(quality));
            Parameter.Requires(recordingMode != RecordingMode.Unknown, nameof(recordingMode));

            return new RecordingGroupId(serialNumber, videoSourceIndex, quality, recordingMode);
        }

        /// <summary>
        /// Attempts to convert a string <paramref name="s"/> into its <see cref="RecordingGroupId"/> value. Returns a value indicating if the conversion was successful.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="result"></param>
        public static bool TryParse(string s, out RecordingGroupId result)
        {
            // Callers get a default value with a null serial on failure; calling ToString on it
            // throws.
            result = default;

            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }

            // RemoveEmptyEntries means doubled or leading separators are tolerated, so
            // "High__ABC_0_C" still parses as four parts.
            var parts = s.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);

            // Malformed string, exit early.
            if (parts.Length != 4)
            {
                return false;
            }

            StreamProfileQuality quality;

            switch (parts[IndexQuality])
            {
                case PrefixHigh:
                    quality = StreamProfileQuality.High;
                    break;
                case PrefixLow:
                    quality = StreamProfileQuality.Low;
                    break;
                default:
                    return false;
            }

            // The video source index must be a non-negative integer; a sign or an overflow beyond
            // uint range fails the parse.
            if (!uint.TryParse(parts[IndexImageIndex], out var videoSourceIndex))
            {
                return false;
            }

            RecordingMode recordingMode;

            switch (parts[IndexRecordingMode])
            {
                case SuffixContinuous:
                    recordingMode = RecordingMode.Continuous;
                    break;
                case SuffixMotion:
                    recordingMode = RecordingMode.Motion;
                    break;
                default:
                    return false;
            }

            // The serial number is taken as is with no whitespace check, unlike in Create.
            result = new RecordingGroupId(parts[IndexSerialNumber], videoSourceIndex, quality, recordingMode);
            return true;
        }

        #endregion Construction

        /// <summary>
        /// Determines whether this instance relates to <paramref name="camera"/>. Both the serial number and video source index are independtly checked down to a single camera level.
        /// </summary>
        /// <param name="camera"></param>
        /// <returns></returns>
        public bool IsIdForCamera(Camera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            // Quality and recording mode are ignored, so one camera matches up to four groups
            // (High/Low by C/M).
            return SerialNumber == camera.SerialNumber && VideoSourceIndex == camera.VideoSourceIndex;
        }

        #region Equality members

        public bool Equals(RecordingGroupId other)
        {
            // Serial comparison is ordinal and case-sensitive.
            return Quality == other.Quality && SerialNumber == other.SerialNumber && VideoSourceIndex == other.VideoSourceIndex && RecordingMode == other.RecordingMode;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is RecordingGroupId))
            {
                return false;
            }

            var other = (RecordingGroupId)obj;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int)Quality;
                hashCode = (hashCode * 397) ^ (int)RecordingMode;
                // On a default instance SerialNumber is null, so hashing throws; only instances
                // built through Create or TryParse are safe as dictionary keys.
                hashCode = (hashCode * 397) ^ SerialNumber.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)VideoSourceIndex;
                return hashCode;
            }
        }

        #endregion Equality members

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (string.IsNullOrWhiteSpace(SerialNumber))
            {
                // Guards against formatting a default(RecordingGroupId), whose serial is null.
                throw new InvalidOperationException("RecordingGroupId has not been assigned.");
            }

            // Any quality other than High, including None on a default value, formats as Low.
            var qualityPrefix = Quality == StreamProfileQuality.High ? PrefixHigh : PrefixLow;
            // Any mode other than Motion formats as C.
            var recordingModeSuffix = RecordingMode == RecordingMode.Motion ? SuffixMotion : SuffixContinuous;

            return $"{qualityPrefix}{Separator}{SerialNumber}{Separator}{VideoSourceIndex}{Separator}{recordingModeSuffix}";
        }
    }
}
