/*
 * Translates between the application's TiltOrientation and the dewarp library's TiltOrientation in
 * both directions. Ceiling, Desk and Wall map to their counterparts, and every other value maps to
 * the other side's fallback: Unknown one way, NotApplicable the other. So NotApplicable
 * round-trips to NotApplicable.
 */
using DewarpTiltOrientation = Telvonex.Dewarp.TiltOrientation;

namespace CameraCompanion.Devices.TiltOrientations
{
    public static class TiltOrientationConverter
    {
        public static DewarpTiltOrientation Convert(TiltOrientation tiltOrientation)
        {
            switch (tiltOrientation)
            {
                case TiltOrientation.Ceiling:
                    return DewarpTiltOrientation.Ceiling;
                case TiltOrientation.Desk:
                    return DewarpTiltOrientation.Desk;
                case TiltOrientation.Wall:
                    return DewarpTiltOrientation.Wall;
                default:
                    // Covers NotApplicable and any value outside the three named orientations.
                    return DewarpTiltOrientation.Unknown;
            }
        }

        public static TiltOrientation Convert(DewarpTiltOrientation tiltOrientation)
        {
            switch (tiltOrientation)
            {
                case DewarpTiltOrientation.Ceiling:
                    return TiltOrientation.Ceiling;
                case DewarpTiltOrientation.Desk:
                    return TiltOrientation.Desk;
                case DewarpTiltOrientation.Wall:
                    return TiltOrientation.Wall;
                default:
                    return TiltOrientation.NotApplicable;
            }
        }
    }
}
