/*
 * User setting holding the recording playback volume, defaulting to 75 like live view.
 */
using Common.Settings;

namespace CameraCompanion.Settings
{
	internal class RecordingsVolumeSetting : UserSetting<int>, Recordings.Audio.Private.IRecordingsVolumeSetting
    {
	    private const int DefaultVolume = 75;

		public RecordingsVolumeSetting()
            : base(DefaultVolume)
		{
        }
    }
}
