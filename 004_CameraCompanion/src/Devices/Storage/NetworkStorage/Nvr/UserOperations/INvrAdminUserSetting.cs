using Common.Settings;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraAdminUserName</c>.
    /// </summary>
    internal interface INvrAdminUserSetting : IReadSetting<string>
    {
    }
}
