using Common.Settings;

namespace CameraCompanion.Devices.TimeSettings
{
    /// <summary>
    /// Setting kept by <c>Settings.NtpServer</c>.
    /// </summary>
    internal interface INtpServerSetting : IReadSetting<string>
    {
    }
}
