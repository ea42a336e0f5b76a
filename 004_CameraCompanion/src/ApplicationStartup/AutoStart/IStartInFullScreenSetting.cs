using Common.Settings;

namespace CameraCompanion.ApplicationStartup.AutoStart
{
    /// <summary>
    /// Whether the application starts with Windows, in full screen.
    /// </summary>
    internal interface IStartInFullScreenSetting : IReadWriteSetting<bool>
    {
    }
}
