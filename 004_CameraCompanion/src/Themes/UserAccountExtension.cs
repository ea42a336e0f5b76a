/*
 * Supplies the UserAccount.png theme image, resolving the theme service and image cache from
 * ServiceResolver and passing them with the name and 'ObbeVia' to the base.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class UserAccountExtension : ThemeImageExtension
    {
        public static readonly string ImageFileName = "UserAccount.png";

        public UserAccountExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "UserAccount.png",
                "ObbeVia")
        {
        }
    }
}
