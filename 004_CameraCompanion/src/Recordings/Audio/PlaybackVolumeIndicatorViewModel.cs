/*
 * Keeps the playback volume indicator in step with playback speed. The control is enabled only at
 * the normal speed ratio, and audio is muted automatically while playing faster or slower, then
 * restored on return to normal speed. The speed-change subscription lasts from OnLoaded to
 * OnUnloaded.
 */
using System;
using CameraCompanion.Media.Audio.Volume;
using CameraCompanion.Recordings.Audio.Private;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Private;

namespace CameraCompanion.Recordings.Audio
{
	/// <summary>
	///     This VM must be handling automatic mute / unmute since the media player
	///     is controlling the audio playback.
	/// </summary>
	internal class PlaybackVolumeIndicatorViewModel : VolumeIndicatorControlViewModel, IPlaybackVolumeIndicatorViewModel
	{
		private const double NormalSpeedRatio = 1.0;
		private readonly IPlaybackService playbackService;
		/// <summary>
		/// Set only when NotifySpeedRatioUpdated muted the audio itself.
		/// </summary>
		private bool automaticallyMuted;

		public PlaybackVolumeIndicatorViewModel(
			Action<int> updateVolumeAction,
			IPlaybackService playbackService,
			IPlaybackVolumeSetting volumeSetting,
			IPlaybackMuteSetting muteSetting)
			: base(updateVolumeAction, volumeSetting, muteSetting)
		{
			this.playbackService = playbackService;
		}

		public override bool IsEnabled
		{
			get { return IsPlayingAtNormalSpeed; }
		}

		private bool IsPlayingAtNormalSpeed
		{
			// Exact equality, so a ratio of 0.5 or 2.0 disables the control.
			get { return playbackService.SpeedRatio.Equals(NormalSpeedRatio); }
		}

		public override void OnLoaded()
		{
			base.OnLoaded();

			playbackService.SpeedRatioChanged += NotifySpeedRatioUpdated;
		}

		public override void OnUnloaded()
		{
			base.OnUnloaded();

			playbackService.SpeedRatioChanged -= NotifySpeedRatioUpdated;
		}

		private void NotifySpeedRatioUpdated(object sender, EventArgs e)
		{
			// A mute already in place when speed changes is not flagged, so returning to normal
			// speed undoes only a mute this handler applied.
			if (!IsPlayingAtNormalSpeed && !IsMuted)
			{
				DisableAudio();
				automaticallyMuted = true;
			}

			if (IsPlayingAtNormalSpeed && automaticallyMuted)
			{
				EnableAudio();
				automaticallyMuted = false;
			}

			// Refreshes IsEnabled and the mute state in the view after every speed change.
			NotifyAllPropertiesChanged();
		}
	}
}
