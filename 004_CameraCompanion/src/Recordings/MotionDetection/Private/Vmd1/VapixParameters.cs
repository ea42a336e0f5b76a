/*
 * Fixed parameter group, prefix and field names used to address motion detection windows, plus the
 * two values a window type can take.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal static class VapixParameters
    {
        internal const string MotionDetectionGroup = "Motion";
        internal const string MotionDetectionTemplate = "motion";
        /// <summary>
        /// Differs from MotionDetectionIdPrefix only by the trailing dot, so keep the two separate
        /// when composing parameter names.
        /// </summary>
        internal const string MotionDetectionAddTemplate = "Motion.M.";
        internal const string MotionDetectionIdPrefix = "Motion.M";
        internal const string MotionDetectionNameParameter = "Name";
        internal const string MotionDetectionImageSourceParameter = "ImageSource";
        internal const string MotionDetectionLeftParameter = "Left";
        internal const string MotionDetectionRightParameter = "Right";
        internal const string MotionDetectionTopParameter = "Top";
        internal const string MotionDetectionBottomParameter = "Bottom";
        internal const string MotionDetectionWindowTypeParameter = "WindowType";
        internal const string MotionDetectionSensitivityParameter = "Sensitivity";
        internal const string MotionDetectionHistoryParameter = "History";
        internal const string MotionDetectionObjectSizeParameter = "ObjectSize";
        /// <summary>
        /// The two values available for the WindowType parameter above.
        /// </summary>
        internal const string MotionDetectionWindowTypeIncludeValue = "include";
        internal const string MotionDetectionWindowTypeExcludeValue = "exclude";
    }
}
