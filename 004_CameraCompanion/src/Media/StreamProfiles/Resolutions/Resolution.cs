/*
 * Holds a video resolution's width and height, derives its aspect ratio at construction, and
 * classifies it as low, high or multistream-capable by fixed thresholds. Equality and hash code
 * use only width and height, which is what lets Distinct and Contains in the filters collapse
 * duplicates. Text output is "WxH", optionally followed by an aspect ratio suffix for display.
 */
namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    using System;
    using System.Globalization;

    public class Resolution : IEquatable<Resolution>
    {
        private const int LowResolutionLimit = 640;
        private const int MultistreamPixelCountThreshold = 921600; // 1280x720

        private const string ResolutionFormat = "{0}x{1}";
        private const string ResolutionAspectRatioFormat = "{0} ({1})";

        private const string SixteenByNineSuffix = "16:9";
        private const string SixteenByTenSuffix = "16:10";
        private const string FourByThreeSuffix = "4:3";
        private const string FiveByFourSuffix = "5:4";
        private const string EightByThreeSuffix = "8:3";
        private const string ThreeByFourSuffix = "3:4";
        private const string OneByOneSuffix = "1:1";

        /// <summary>
        /// Stores isNative as given, null by default.
        /// </summary>
        public Resolution(int width, int height, bool? isNative = null)
        {
            Width = width;
            Height = height;
            IsNative = isNative;
            AspectRatio = AspectRatioCalculator.Calculate(width, height);
        }

        /// <summary>
        /// IsNative is true only when the computed ratio is known and equals nativeAspectRatio, so
        /// a 0x0 size is never native.
        /// </summary>
        public Resolution(int width, int height, AspectRatio nativeAspectRatio)
        {
            Width = width;
            Height = height;
            AspectRatio = AspectRatioCalculator.Calculate(width, height);
            IsNative = AspectRatio != AspectRatio.Unknown && AspectRatio == nativeAspectRatio;
        }

        public AspectRatio AspectRatio { get; }

        public int PixelCount => Width * Height;

        public int Height { get; }

        public int Width { get; }

        public bool? IsNative { get; }

        /// <summary>
        /// Example: 1280x720 = 921600 qualifies; 1024x768 = 786432 does not.
        /// </summary>
        public bool IsHighEnoughForMultistream => PixelCount >= MultistreamPixelCountThreshold;

        /// <summary>
        /// Split at width 640: 640x480 is low, any width above 640 is high, and width 0 is neither.
        /// </summary>
        public virtual bool IsHigh => Width > LowResolutionLimit;

        public virtual bool IsLow => Width != 0 && Width <= LowResolutionLimit;

        /// <summary>
        /// Returns a new 0x0 instance on each access; instances still compare equal by size.
        /// </summary>
        public static Resolution UnknownResolution => new Resolution(0, 0);

        public bool Equals(Resolution other)
        {
            // IsNative, aspect ratio and any name are ignored, so NamedResolution "CIF" equals a
            // plain 320x240.
            return other != null
                   && Width == other.Width
                   && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Resolution);
        }

        public override int GetHashCode()
        {
            return (Width * 397) ^ Height;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, ResolutionFormat, Width, Height);
        }

        public string ToDisplayString()
        {
            // Example: 1920x1080 displays as "1920x1080 (16:9)"; an Unknown ratio or a
            // NamedResolution displays just ToString().
            var aspectRatioSuffix = GetAspectRatioSuffix();

            return !string.IsNullOrEmpty(aspectRatioSuffix)
                ? string.Format(CultureInfo.InvariantCulture, ResolutionAspectRatioFormat, this, aspectRatioSuffix)
                : ToString();
        }

        protected virtual string GetAspectRatioSuffix()
        {
            // Covers NamedResolution and its subclasses, whose display is only the name.
            if (this is NamedResolution)
            {
                return string.Empty;
            }

            switch (AspectRatio)
            {
                case AspectRatio.FourByThree:
                    return FourByThreeSuffix;
                case AspectRatio.FiveByFour:
                    return FiveByFourSuffix;
                case AspectRatio.SixteenByNine:
                    return SixteenByNineSuffix;
                case AspectRatio.SixteenByTen:
                    return SixteenByTenSuffix;
                case AspectRatio.EightByThree:
                    return EightByThreeSuffix;
                case AspectRatio.ThreeByFour:
                    return ThreeByFourSuffix;
                case AspectRatio.OneByOne:
                    return OneByOneSuffix;
                default:
                    return string.Empty;
            }
        }
    }
}
