using Common.Settings;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraAdminUserName</c>.
    /// </summary>
    internal interface IAdminUserNameSetting : IReadSetting<string>
    {
    }
}
