/*
 * Provides the UserAdmin.png image via ThemeImageExtension; its services come from ServiceResolver
 * on construction.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class UserAdminExtension : ThemeImageExtension
    {
        /// <summary>
        /// Must stay equal to the constructor's literal.
        /// </summary>
        public static readonly string ImageFileName = "UserAdmin.png";

        public UserAdminExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "UserAdmin.png",
                "ObbeVia")
        {
        }
    }
}
