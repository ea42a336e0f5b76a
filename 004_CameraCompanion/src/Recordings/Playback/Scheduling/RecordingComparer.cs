/*
 * Picks recordings by quality and by category priority. Quality is pixel count, with frame rate
 * breaking ties; the public pickers fold a sequence pairwise, and pairs of equal quality fall back
 * to the priority pick.
 */
using System.Collections.Generic;
using System.Linq;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
	internal static class RecordingComparer
	{
		public static bool AreRecordingsOfEqualQuality(Recording x, Recording y)
		{
			return CompareQuality(x, y) == 0;
		}

		public static Recording GetHighestQualityRecording(IEnumerable<Recording> recordings)
		{
			// Aggregate without a seed needs at least one recording; when quality and priority
			// both tie, the earlier recording survives because each pairwise pick returns x.
			return recordings.Aggregate((x, y) => GetHighestQualityRecording(x, y));
		}

		public static Recording GetLowestQualityRecording(IEnumerable<Recording> recordings)
		{
			return recordings.Aggregate((x, y) => GetLowestQualityRecording(x, y));
		}

		public static Recording GetHighestPriorityRecording(IEnumerable<Recording> recordings)
		{
			return recordings.Aggregate((x, y) => GetHighestPriorityRecording(x, y));
		}

		private static Recording GetHighestQualityRecording(Recording x, Recording y)
		{
			RequiresNotNull(x);
			RequiresNotNull(y);

			var compare = CompareQuality(x, y);
			if (compare == 0)
				return GetHighestPriorityRecording(x, y);
			else if (compare >= 0)
				return x;
			else
				return y;
		}

		private static Recording GetLowestQualityRecording(Recording x, Recording y)
		{
			RequiresNotNull(x);
			RequiresNotNull(y);

			var compare = CompareQuality(x, y);
			// Equal quality resolves to the higher-priority recording here too, so the
			// lowest-quality pick favours priority just as the highest-quality pick does.
			if (compare == 0)
				return GetHighestPriorityRecording(x, y);
			else if (compare <= 0)
				return x;
			else
				return y;
		}

		private static Recording GetHighestPriorityRecording(Recording x, Recording y)
		{
			// The smaller priority number wins, and x wins ties.
			if (ComparePriority(x, y) <= 0)
				return x;
			else
				return y;
		}


		private static int CompareQuality(Recording x, Recording y)
		{
			RequiresNotNull(x);
			RequiresNotNull(y);

			// For example, 1920×1080 = 2073600 pixels beats 1280×720 = 921600 whatever the frame
			// rates; frame rates are compared only when the pixel counts are equal.
			var xPixels = x.Height * x.Width;
			var yPixels = y.Height * y.Width;
			if (xPixels == yPixels)
				return x.FrameRate.CompareTo(y.FrameRate);
			else
				return xPixels.CompareTo(yPixels);
		}

		private static int ComparePriority(Recording x, Recording y)
		{
			RequiresNotNull(x);
			RequiresNotNull(y);

			return GetPriority(x).CompareTo(GetPriority(y));
		}

		private static int GetPriority(Recording recording)
		{
			switch (recording.RecordingCategory)
			{
				case RecordingCategory.Motion:
					return 1;
				case RecordingCategory.Continuous:
					return 2;
				case RecordingCategory.Low:
					return 3;
				default:
					// Categories other than these three map to 0, which ranks above Motion.
					return 0;
			}
		}
	}
}
