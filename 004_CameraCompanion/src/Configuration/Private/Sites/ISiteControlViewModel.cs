/*
 * A site configuration item that exposes the view model used to configure the site's access
 * control.
 */
using CameraCompanion.Sites.Access.Workspace;

namespace CameraCompanion.Configuration.Private.Sites
{
    internal interface ISiteControlViewModel : IConfigurationItem
    {
        IConfigurationAccessControlViewModel ConfigurationAccessControlViewModel { get; }
    }
}
