/*
 * Holds four fixed motion sensitivity presets, each built from three numbers and a
 * MotionDetectionSensitivity level, and lists them from Low to VeryHigh.
 */
using System.Collections.Generic;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
	internal class PredefinedVideoMotionSensitivities : IPredefinedVideoMotionSensitivities
	{
		public PredefinedVideoMotionSensitivities()
		{
			// Property initializers run before this body, so the list holds the same instances the
			// properties return, in ascending order.
			SensitivityLevels = new[] {Low, Medium, High, VeryHigh};
		}

		public VideoMotionSensitivity Low { get; } = new VideoMotionSensitivity(25, 60, 90, MotionDetectionSensitivity.Low);

		public VideoMotionSensitivity Medium { get; } = new VideoMotionSensitivity(19, 70, 90, MotionDetectionSensitivity.Medium);

		public VideoMotionSensitivity High { get; } = new VideoMotionSensitivity(12, 80, 90, MotionDetectionSensitivity.High);

		public VideoMotionSensitivity VeryHigh { get; } = new VideoMotionSensitivity(7, 90, 90, MotionDetectionSensitivity.VeryHigh);

		public IEnumerable<VideoMotionSensitivity> SensitivityLevels { get; }
	}
}
