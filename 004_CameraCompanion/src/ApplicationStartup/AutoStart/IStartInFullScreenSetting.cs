using Common.Settings;

namespace CameraCompanion.ApplicationStartup.AutoStart
{
    /// <summary>
    /// Setting kept by <c>Settings.StartInFullScreenSetting</c>.
    /// </summary>
    internal interface IStartInFullScreenSetting : IReadWriteSetting<bool>
    {
    }
}
