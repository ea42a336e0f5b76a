namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    using Axis.Core.Contracts;

    using Devices.TiltOrientations;

    /// <summary>
    /// Converter from <see cref="TiltOrientation"/> to Video Management Export Filter
    /// <see cref="AmcTiltOrientation"/>.
    /// </summary>
    internal class AmcTiltOrientationConverter
    {
        #region public methods

        /// <summary>
        /// Converts the specified tilt orientation.
        /// </summary>
        /// <param name="tiltOrientation">The <see cref="TiltOrientation"/> to convert.</param>
        /// <returns>Converted <see cref="AmcTiltOrientation"/>.</returns>
        public static AmcTiltOrientation Convert(TiltOrientation tiltOrientation)
        {
            // Maps each orientation to the numbers used by the export filter; any value not listed
            // here throws.
            switch (tiltOrientation)
            {
                case TiltOrientation.NotApplicable:
                    return AmcTiltOrientation.AmcTiltOrientationUndef;
                case TiltOrientation.Ceiling:
                    return AmcTiltOrientation.AmcTiltOrientationCeiling;
                case TiltOrientation.Desk:
                    return AmcTiltOrientation.AmcTiltOrientationDesk;
                case TiltOrientation.Wall:
                    return AmcTiltOrientation.AmcTiltOrientationWall;
                default:
                    throw Asserter.FailException("Unknown tilt orientation value: {0}", tiltOrientation);
            }
        }

        #endregion

        /// <summary>
        /// The orientation of a device when recording a media stream.
        /// </summary>
        /// <remarks>
        /// Based on Video Management Export Filter ORIENTATION_VALUES.
        /// </remarks>
        public enum AmcTiltOrientation
        {
            /// <summary>
            /// The undefined tilt orientation.
            /// </summary>
            AmcTiltOrientationUndef = 0,

            /// <summary>
            /// Device was attached to the wall when recording media.
            /// </summary>
            AmcTiltOrientationWall = 1,

            /// <summary>
            /// Device was attached to the ceiling when recording media.
            /// </summary>
            AmcTiltOrientationCeiling = 2,

            /// <summary>
            /// Device was attached to a desk when recording media.
            /// </summary>
            AmcTiltOrientationDesk = 3
        }
    }
}
