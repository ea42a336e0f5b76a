/*
 * A boolean application site setting whose default value is false.
 */
using CameraCompanion.Sites.Access.Workspace;

namespace CameraCompanion.Settings
{
    internal class ConfigurationAccess : ApplicationSiteSetting<bool>, IConfigurationAccess
    {
        public ConfigurationAccess() : base(false)
        {
        }
    }
}
