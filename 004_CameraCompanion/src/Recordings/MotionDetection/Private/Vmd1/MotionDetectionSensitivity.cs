/*
 * Sensitivity levels, Low to VeryHigh, plus Custom.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal enum MotionDetectionSensitivity
    {
        Low,
        Medium,
        High,
        VeryHigh,
        Custom,
    }
}
