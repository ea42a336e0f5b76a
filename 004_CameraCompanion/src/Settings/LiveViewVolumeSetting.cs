/*
 * User setting holding the live view audio volume, with a default of 75.
 */
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class LiveViewVolumeSetting : UserSetting<int>, LiveView.Audio.Private.ILiveViewVolumeSetting
    {
        private const int DefaultVolume = 75;

        public LiveViewVolumeSetting()
            : base(DefaultVolume)
        {
        }
    }
}
