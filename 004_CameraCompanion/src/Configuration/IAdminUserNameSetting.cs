using Common.Settings;

namespace CameraCompanion.Configuration
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraAdminUserName</c>.
    /// </summary>
    internal interface IAdminUserNameSetting : IReadSetting<string>
    {
    }
}
