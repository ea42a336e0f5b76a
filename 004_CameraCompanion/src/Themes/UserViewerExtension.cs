/*
 * Supplies UserViewer.png through ThemeImageExtension. The theme service and image cache are
 * resolved from ServiceResolver, and 'ObbeVia' is passed unchanged, as in the other image
 * extensions.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class UserViewerExtension : ThemeImageExtension
    {
        public static readonly string ImageFileName = "UserViewer.png";

        public UserViewerExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "UserViewer.png",
                "ObbeVia")
        {
        }
    }
}
