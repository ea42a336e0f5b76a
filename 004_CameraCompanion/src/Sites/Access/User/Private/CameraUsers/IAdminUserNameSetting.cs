using Common.Settings;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraAdminUserName</c>.
    /// </summary>
    internal interface IAdminUserNameSetting : IReadSetting<string>
    {
    }
}
