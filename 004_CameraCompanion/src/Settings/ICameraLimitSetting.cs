using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraLimit</c>.
    /// </summary>
    internal interface ICameraLimitSetting : IReadSetting<int>
    {
    }
}
