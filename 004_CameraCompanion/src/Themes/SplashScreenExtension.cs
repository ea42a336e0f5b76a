/*
 * Supplies the SplashScreen.png theme image. Each instance resolves IThemeService and
 * IThemeImageCache through ServiceResolver before the base constructor runs.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class SplashScreenExtension : ThemeImageExtension
    {
        /// <summary>
        /// Mirrors the literal in the constructor call.
        /// </summary>
        public static readonly string ImageFileName = "SplashScreen.png";

        public SplashScreenExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "SplashScreen.png",
                "ObbeVia")
        {
        }
    }
}
