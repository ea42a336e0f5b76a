using Common.Settings;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraViewerUserName</c>.
    /// </summary>
    internal interface IViewerUserNameSetting : IReadSetting<string>
    {
    }
}
