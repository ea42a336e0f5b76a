/*
 * Converts in both directions between a sensitivity level and a concrete video motion sensitivity
 * for a given motion detection window.
 */
using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal interface IVideoMotionSensitivityHandler
    {
        VideoMotionSensitivity GetVideoMotionSensitivity(MotionDetectionSensitivity sensitivity, MotionDetectionWindow window);
        MotionDetectionSensitivity GetMotionDetectionSensitivity(MotionDetectionWindow window);
    }
}
