using Common.Settings;

namespace CameraCompanion.Sites.Access.Workspace
{
    /// <summary>
    /// Setting kept by <c>Settings.ConfigurationAccess</c>.
    /// </summary>
    internal interface IConfigurationAccess : IReadWriteSetting<bool>
    {
    }
}
