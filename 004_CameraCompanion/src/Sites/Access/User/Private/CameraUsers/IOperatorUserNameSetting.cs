using Common.Settings;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraOperatorUserName</c>.
    /// </summary>
    internal interface IOperatorUserNameSetting : IReadSetting<string>
    {
    }
}
