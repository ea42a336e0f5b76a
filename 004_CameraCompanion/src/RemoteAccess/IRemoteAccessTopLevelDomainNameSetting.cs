using Common.Settings;

namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// Setting kept by <c>Settings.RemoteAccessTopLevelDomainNameSetting</c>.
    /// </summary>
    internal interface IRemoteAccessTopLevelDomainNameSetting : IReadSetting<string>
    {
    }
}
