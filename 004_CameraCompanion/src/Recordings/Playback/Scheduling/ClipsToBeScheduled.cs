/*
 * Bundles the three clips picked for one start time: the one with the best quality, the one with
 * the worst, and the one from the highest-priority recording.
 */
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
	public class ClipsToBeScheduled
	{
		/// <summary>
		/// All three arguments are guarded as non-null, and they may all be the same clip.
		/// </summary>
		public ClipsToBeScheduled(RecordingClip highestQualityClip, RecordingClip lowestQualityClip, RecordingClip highestPriorityClip)
		{
			RequiresNotNull(highestQualityClip);
			RequiresNotNull(lowestQualityClip);
			RequiresNotNull(highestPriorityClip);

			HighestQualityClip = highestQualityClip;
			LowestQualityClip = lowestQualityClip;
			HighestPriorityClip = highestPriorityClip;
		}


		public RecordingClip HighestQualityClip { get; private set; }

		public RecordingClip LowestQualityClip { get; private set; }

		public RecordingClip HighestPriorityClip { get; private set; }
	}
}
