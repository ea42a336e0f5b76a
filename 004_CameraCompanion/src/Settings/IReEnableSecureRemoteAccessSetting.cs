using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.ReEnableSecureRemoteAccessSetting</c>.
    /// </summary>
    internal interface IReEnableSecureRemoteAccessSetting : IReadSetting<bool>
    {
    }
}
