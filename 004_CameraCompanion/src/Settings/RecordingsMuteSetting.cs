/*
 * User setting for muting recording playback audio; off by default.
 */
using Common.Settings;

namespace CameraCompanion.Settings
{
	internal class RecordingsMuteSetting : UserSetting<bool>, Recordings.Audio.Private.IRecordingsMuteSetting
    {
		public RecordingsMuteSetting() : base(false)
		{
		}
    }
}
