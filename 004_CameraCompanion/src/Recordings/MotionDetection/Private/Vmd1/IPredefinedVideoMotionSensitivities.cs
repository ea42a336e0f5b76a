/*
 * Four named sensitivity presets, Low to VeryHigh, plus an enumerable of sensitivity levels.
 */
using System.Collections.Generic;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal interface IPredefinedVideoMotionSensitivities
    {
        VideoMotionSensitivity Low { get; }

        VideoMotionSensitivity Medium { get; }

        VideoMotionSensitivity High { get; }

        VideoMotionSensitivity VeryHigh { get; }

        IEnumerable<VideoMotionSensitivity> SensitivityLevels { get; }
    }
}
