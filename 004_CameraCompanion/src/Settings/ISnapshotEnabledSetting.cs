using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.SnapshotEnabledSetting</c>.
    /// </summary>
    internal interface ISnapshotEnabledSetting : IReadWriteSetting<bool>
    {
    }
}
