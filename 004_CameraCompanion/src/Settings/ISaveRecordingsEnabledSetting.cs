using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.SaveRecordingsEnabledSetting</c>.
    /// </summary>
    internal interface ISaveRecordingsEnabledSetting : IReadWriteSetting<bool>
    {
    }
}
