using CameraCompanion.RemoteAccess;
using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.RemoteAccessSetting</c>.
    /// </summary>
    internal interface IRemoteAccessSetting : IReadWriteSetting<RemoteAccessSettingsSerializable>
    {
    }
}
