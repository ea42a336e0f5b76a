/*
 * Provides Warning.png through ThemeImageExtension with services resolved by ServiceResolver.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class WarningExtension : ThemeImageExtension
    {
        /// <summary>
        /// The constructor passes this same text as a literal, so edit both together.
        /// </summary>
        public static readonly string ImageFileName = "Warning.png";

        public WarningExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "Warning.png",
                "ObbeVia")
        {
        }
    }
}
