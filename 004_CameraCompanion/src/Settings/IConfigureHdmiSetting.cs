using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.ConfigureHdmiSetting</c>.
    /// </summary>
    internal interface IConfigureHdmiSetting : IReadSetting<bool>
    {
    }
}
