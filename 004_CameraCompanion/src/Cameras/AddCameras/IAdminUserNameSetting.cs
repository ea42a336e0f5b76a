using Common.Settings;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraAdminUserName</c>.
    /// </summary>
    internal interface IAdminUserNameSetting : IReadSetting<string>
    {
    }
}
