/*
 * Classifies a width and height into a known AspectRatio by exact cross-multiplication, and parses
 * "W:H" ratio strings or "WxH" resolution strings into the same classification.
 */
namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    using System;

    internal static class AspectRatioCalculator
    {
        public static AspectRatio Calculate(double width, double height)
        {
            // Zero in either dimension gives Unknown before any ratio test.
            if (width.Equals(0) || height.Equals(0))
            {
                return AspectRatio.Unknown;
            }

            // Checks run in order and the first exact match wins, with no tolerance. Example:
            // 1920x1080 gives 1080*16 = 17280 and 1920*9 = 17280, so SixteenByNine. A width:height
            // of exactly 168:95 also maps to SixteenByNine.
            if ((height * 16).Equals(width * 9) || (height * 168).Equals(width* 95))
            {
                return AspectRatio.SixteenByNine;
            }

            if ((height * 16).Equals(width * 10))
            {
                return AspectRatio.SixteenByTen;
            }

            if ((height * 4).Equals(width * 3))
            {
                return AspectRatio.FourByThree;
            }

            if ((height * 5).Equals(width * 4))
            {
                return AspectRatio.FiveByFour;
            }

            if ((height * 8).Equals(width * 3))
            {
                return AspectRatio.EightByThree;
            }

            // Portrait ratio, e.g. 480x640: 640*3 = 1920 = 480*4.
            if ((height * 3).Equals(width * 4))
            {
                return AspectRatio.ThreeByFour;
            }

            if (height.Equals(width))
            {
                return AspectRatio.OneByOne;
            }

            return AspectRatio.Unknown;
        }

        public static AspectRatio ParseAspectRatio(string aspectRatio)
        {
            if (string.IsNullOrWhiteSpace(aspectRatio))
            {
                return AspectRatio.Unknown;
            }

            // Requires exactly two colon-separated numbers parsed with the current culture; "16:9"
            // gives SixteenByNine, while "16:9:1" gives Unknown.
            var parts = aspectRatio.Split(new[] { ':' });
            if (parts.Length == 2
                && double.TryParse(parts[0], out var width)
                && double.TryParse(parts[1], out var height))
            {
                return Calculate(width, height);
            }

            return AspectRatio.Unknown;
        }

        public static AspectRatio ParseResolutionToAspectRatio(string resolution)
        {
            if (string.IsNullOrWhiteSpace(resolution))
            {
                return AspectRatio.Unknown;
            }

            // Unlike the ratio parser, extra parts are allowed and ignored, so "1920x1080x30"
            // still gives SixteenByNine; only a lowercase x separates.
            var parts = resolution.Split('x');
            if (parts.Length > 1
                && double.TryParse(parts[0], out var width)
                && double.TryParse(parts[1], out var height))
            {
                return Calculate(width, height);
            }

            return AspectRatio.Unknown;
        }
    }
}
