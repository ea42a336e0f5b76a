/*
 * Mutes live view audio while a door station call is under way and turns it back on afterwards,
 * but only if this class did the muting. The constructor subscribes to the call notifier's
 * first-call and no-more-calls events. A flag records whether audio was disabled because of a
 * call, so audio that was already muted before the call stays muted when calls end.
 */
namespace CameraCompanion.LiveView.Audio
{
    using System;
    using Axis.Core.DependencyInjection;
    using CameraCompanion.LiveView.Audio.Private;
    using CameraCompanion.LiveView.Private;
    using CameraCompanion.Media.Audio.Volume;

    /// <inheritdoc cref="VolumeIndicatorControlViewModel" />
    [SingleInstance]
    internal class LiveViewVolumeIndicatorViewModel : VolumeIndicatorControlViewModel, ILiveViewVolumeIndicatorViewModel
    {
        /// <summary>
        /// Set only when Mute disabled audio itself. Unmute checks it so that audio muted before
        /// the call is not re-enabled.
        /// </summary>
        private bool automaticallyMuted;

        /// <inheritdoc cref="VolumeIndicatorControlViewModel.VolumeIndicatorControlViewModel(Action{int}, IVolumeSetting, IMuteSetting)"/>
        public LiveViewVolumeIndicatorViewModel(
            Action<int> updateVolumeAction,
            ILiveViewVolumeSetting volumeSetting,
            ILiveViewMuteSetting muteSetting,
            CameraCompanion.LiveView.DoorStation.IDoorStationCallNotifier doorStationCallNotifier)
            : base(updateVolumeAction, volumeSetting, muteSetting)
        {
            doorStationCallNotifier.FirstCall += this.Mute;
            doorStationCallNotifier.NoMoreCalls += this.Unmute;
        }

        private void Mute(object sender, EventArgs e)
        {
            // When audio is already muted, nothing happens and the flag stays false, so the later
            // Unmute also does nothing.
            if (!this.IsMuted)
            {
                this.DisableAudio();
                this.automaticallyMuted = true;
            }
        }

        private void Unmute(object sender, EventArgs e)
        {
            if (this.automaticallyMuted)
            {
                this.EnableAudio();
                this.automaticallyMuted = false;
            }
        }
    }
}
