using CameraCompanion.Sites.Access.Password;
using Common.Settings;

namespace CameraCompanion
{
    /// <summary>
    /// Setting kept by <c>Settings.SitePassword</c>.
    /// </summary>
    internal interface IPasswordSetting : IReadWriteSetting<PasswordSerializable>
    {
    }
}
