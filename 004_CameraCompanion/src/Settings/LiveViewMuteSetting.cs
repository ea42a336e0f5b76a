/*
 * User setting storing whether live view audio is muted; unmuted by default.
 */
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class LiveViewMuteSetting : UserSetting<bool>, LiveView.Audio.Private.ILiveViewMuteSetting
    {
        public LiveViewMuteSetting()
            : base(false)
        {
        }
    }
}
