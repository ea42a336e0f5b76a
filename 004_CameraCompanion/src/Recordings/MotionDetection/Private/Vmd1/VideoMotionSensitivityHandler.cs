/*
 * Converts between named sensitivity levels and the raw window values (object size, history,
 * sensitivity) used by first-generation motion detection. Named levels map to the predefined sets.
 * Custom and any unlisted value wrap the window's own numbers. The reverse lookup names a window
 * by the first predefined level equal to its values.
 */
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using System.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal class VideoMotionSensitivityHandler : IVideoMotionSensitivityHandler
    {
        private readonly IPredefinedVideoMotionSensitivities predefinedVideoMotionSensitivities;

        public VideoMotionSensitivityHandler(IPredefinedVideoMotionSensitivities predefinedVideoMotionSensitivities)
        {
            this.predefinedVideoMotionSensitivities = predefinedVideoMotionSensitivities;
        }

        public VideoMotionSensitivity GetVideoMotionSensitivity(MotionDetectionSensitivity sensitivity, MotionDetectionWindow includeWindow)
        {
            switch (sensitivity)
            {
                // Custom and the default case both return the window's own values tagged Custom,
                // so an unrecognised level behaves like Custom.
                case MotionDetectionSensitivity.Custom:
                    return new VideoMotionSensitivity(includeWindow.ObjectSize, includeWindow.History, includeWindow.Sensitivity, MotionDetectionSensitivity.Custom);
                default:
                    return new VideoMotionSensitivity(includeWindow.ObjectSize, includeWindow.History, includeWindow.Sensitivity, MotionDetectionSensitivity.Custom);
                case MotionDetectionSensitivity.Low:
                    return predefinedVideoMotionSensitivities.Low;
                case MotionDetectionSensitivity.Medium:
                    return predefinedVideoMotionSensitivities.Medium;
                case MotionDetectionSensitivity.High:
                    return predefinedVideoMotionSensitivities.High;
                case MotionDetectionSensitivity.VeryHigh:
                    return predefinedVideoMotionSensitivities.VeryHigh;
            }
        }

        public MotionDetectionSensitivity GetMotionDetectionSensitivity(MotionDetectionWindow window)
        {
            // The window's values are wrapped with a Custom tag purely for comparison against the
            // predefined levels using Equals.
            VideoMotionSensitivity sensitivity = new VideoMotionSensitivity(window.ObjectSize, window.History, window.Sensitivity, MotionDetectionSensitivity.Custom);
            var sensitivities = predefinedVideoMotionSensitivities.SensitivityLevels.Where(s => s.Equals(sensitivity));
            // Where is lazy, so Any and First each run the comparison over the levels again. If no
            // level matches, Custom is returned.
            if (sensitivities.Any())
            {
                return sensitivities.First().Name;
            }
            return MotionDetectionSensitivity.Custom;
        }
    }
}
