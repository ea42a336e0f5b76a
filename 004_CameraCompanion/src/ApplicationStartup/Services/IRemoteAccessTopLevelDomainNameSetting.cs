using Common.Settings;

namespace CameraCompanion.ApplicationStartup.Services
{
    /// <summary>
    /// Setting kept by <c>Settings.RemoteAccessTopLevelDomainNameSetting</c>.
    /// </summary>
    internal interface IRemoteAccessTopLevelDomainNameSetting : IReadSetting<string>
    {
    }
}
