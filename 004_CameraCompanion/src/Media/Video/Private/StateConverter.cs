namespace CameraCompanion.Media.Video.Private
{
	using Axis.Core.Contracts;

	using AxisVideoElementLib;

	/// <summary>
	/// Converts the video player states to actual player states
	/// </summary>
	internal static class StateConverter
	{
		/// <summary>
		/// Convert a video player state to an actual state.
		/// </summary>
		/// <returns>The converted state.</returns>
		public static ActualState ToActualState(VideoPlayerState videoPlayerState)
		{
			// Any new VideoPlayerState member must be mapped here or the default case fails an
			// assertion.
			switch (videoPlayerState)
			{
				case VideoPlayerState.Playing:
					return ActualState.Playing;

				case VideoPlayerState.Paused:
					return ActualState.Paused;

				case VideoPlayerState.Stopped:
					return ActualState.Stopped;

				// Transitional and closed player states all collapse to ActualState.None.
				case VideoPlayerState.Closed:
				case VideoPlayerState.Opening:
				case VideoPlayerState.Uninitialized:
					return ActualState.None;

				default:
					throw Asserter.FailException("Unknown VideoPlayerState: " + videoPlayerState);
			}
		}
	}
}
