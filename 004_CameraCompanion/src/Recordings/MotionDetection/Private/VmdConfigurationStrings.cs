/*
 * Key names used in motion detection configuration data. The Lite variant has its own boxed
 * include and exclude area keys, and three further keys name other settings; a changed string no
 * longer matches its key.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal static class VmdConfigurationStrings
    {
        public const string IncludeArea = "includeArea";
        public const string ExcludeArea = "excludeArea";
        public const string VmdLiteIncludeArea = "boxedIncludeArea";
        public const string VmdLiteExcludeArea = "boxedExcludeArea";
        public const string TimeShortLivedLimit = "timeShortLivedLimit";
        public const string SizePercentage = "sizePercentage";
        public const string DistanceSwayingObject = "distanceSwayingObject";
    }
}
