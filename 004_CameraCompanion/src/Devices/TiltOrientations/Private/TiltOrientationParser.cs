/*
 * Works out a camera's tilt orientation from its parameters. Only video source 0 with a non-blank
 * dewarp parameter is considered. The tilt orientation parameter decides if it is present;
 * otherwise the pan and tilt limits of PTZ limit 5 are matched against three fixed ranges.
 * Anything else gives NotApplicable.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Axis.Vapix.Parameters;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.TiltOrientations;
using Properties = Axis.Vapix.Parameters.Properties;

namespace CameraCompanion.Devices.TiltOrientations.Private
{
    internal class TiltOrientationParser : ICameraParameterParser<TiltOrientation>
    {
        private const string PtzLimits = "PTZ.Limit.L5";
        private const int NinetyDegrees = 90;
        private const int MinusNinetyDegrees = -90;
        private const int ZeroDegrees = 0;
        private const int MinusHudredAndEightyDegrees = -180;
        private const int HudredAndEightyDegrees = 180;

        /// <summary>
        /// The same list is returned for every video source index, including the PTZ limit group
        /// that the limit fallback reads.
        /// </summary>
        private static readonly IReadOnlyList<string> RequestParametersInternal = new List<string>
        {
            ImageSource.I(0).CameraTiltOrientation,
            Axis.Vapix.Parameters.Properties.Image.Dewarp,
            PtzLimits
        };

        public IReadOnlyList<string> GetRequestParameters(uint videoSourceIndex)
        {
            return RequestParametersInternal;
        }

        public TiltOrientation ParseValue(NameValueCollection parameterResponse, uint videoSourceIndex)
        {
            // Cameras without a dewarp value, and every source other than 0, get NotApplicable, so
            // the later lookups always use source 0.
            if (string.IsNullOrWhiteSpace(parameterResponse[Axis.Vapix.Parameters.Properties.Image.Dewarp]) ||
                videoSourceIndex != 0)
            {
                return TiltOrientation.NotApplicable;
            }

            var param = parameterResponse[ImageSource.I((int)videoSourceIndex).CameraTiltOrientation];
            // A present value decides on its own: anything other than -90, 0 or 90 gives
            // NotApplicable, and the limits are not consulted.
            if (!string.IsNullOrWhiteSpace(param))
            {
                return ParseTiltOrientationFromTiltOrientationParameter(param);
            }

            return ParseTiltOrientationFromMinMaxLimit(parameterResponse);
        }

        private static TiltOrientation ParseTiltOrientationFromTiltOrientationParameter(string tiltOrientationParameterValue)
        {
            // Text such as "90.0" fails integer parsing and gives NotApplicable.
            if (int.TryParse(tiltOrientationParameterValue, out var tiltOrientationParameterValueInt))
            {
                switch (tiltOrientationParameterValueInt)
                {
                    case MinusNinetyDegrees:
                        return TiltOrientation.Ceiling;
                    case ZeroDegrees:
                        return TiltOrientation.Wall;
                    case NinetyDegrees:
                        return TiltOrientation.Desk;
                }
            }

            return TiltOrientation.NotApplicable;
        }

        private static TiltOrientation ParseTiltOrientationFromMinMaxLimit(NameValueCollection parameters)
        {
            // All four limits must parse as integers, or the result is NotApplicable. Pan
            // -180..180 with tilt -90..0 gives Ceiling, and the same pan with tilt 0..90 gives
            // Desk. Pan -90..90 with tilt -90..90 gives Wall. Full pan with tilt -90..90 matches
            // nothing and gives NotApplicable.
            if (int.TryParse(parameters[PTZ.Limit.L(5).MaxTilt], out var maxTilt) &&
                int.TryParse(parameters[PTZ.Limit.L(5).MinTilt], out var minTilt) &&
                int.TryParse(parameters[PTZ.Limit.L(5).MaxPan], out var maxPan) &&
                int.TryParse(parameters[PTZ.Limit.L(5).MinPan], out var minPan))
            {
                if (minPan == MinusHudredAndEightyDegrees && maxPan == HudredAndEightyDegrees)
                {
                    if (minTilt == MinusNinetyDegrees && maxTilt == ZeroDegrees)
                    {
                        return TiltOrientation.Ceiling;
                    }

                    if (minTilt == ZeroDegrees && maxTilt == NinetyDegrees)
                    {
                        return TiltOrientation.Desk;
                    }
                }
                else if (minPan == MinusNinetyDegrees && maxPan == NinetyDegrees &&
                         minTilt == MinusNinetyDegrees && maxTilt == NinetyDegrees)
                {
                    return TiltOrientation.Wall;
                }
            }

            return TiltOrientation.NotApplicable;
        }
    }
}
