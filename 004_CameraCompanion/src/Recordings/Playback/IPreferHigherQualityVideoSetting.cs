using Common.Settings;

namespace CameraCompanion.Recordings.Playback
{
    /// <summary>
    /// Setting kept by <c>Settings.PreferHigherQualityVideo</c>.
    /// </summary>
    internal interface IPreferHigherQualityVideoSetting : IReadWriteSetting<bool>
    {
    }
}
