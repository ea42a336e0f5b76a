/*
 * Gives the UserOperator.png theme image through ThemeImageExtension, with services resolved by
 * ServiceResolver each time an instance is created.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class UserOperatorExtension : ThemeImageExtension
    {
        /// <summary>
        /// Duplicates the base argument.
        /// </summary>
        public static readonly string ImageFileName = "UserOperator.png";

        public UserOperatorExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "UserOperator.png",
                "ObbeVia")
        {
        }
    }
}
