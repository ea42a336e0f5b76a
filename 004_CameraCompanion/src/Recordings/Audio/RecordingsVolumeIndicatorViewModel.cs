/*
 * Volume indicator for recording playback, reusing the shared indicator logic wired to the
 * playback service and the recordings volume and mute settings.
 */
using CameraCompanion.Media.Audio;
using CameraCompanion.Media.Audio.Volume;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Private;

namespace CameraCompanion.Recordings.Audio
{
    internal class RecordingsVolumeIndicatorViewModel : VolumeIndicatorControlViewModel, IRecordingsVolumeIndicatorViewModel
    {
        public RecordingsVolumeIndicatorViewModel(IPlaybackService playbackService, Private.IRecordingsVolumeSetting volumeSetting, Private.IRecordingsMuteSetting muteSetting)
            : base(playbackService, volumeSetting, muteSetting)
        {
        }
    }
}
