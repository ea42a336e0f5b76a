using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    /// <summary>
    /// Theme-aware image for LogoTransparent.png, resolved from ObbeVia; needs ServiceResolver's
    /// container set before XAML uses it.
    /// </summary>
    internal class LogoTransparentExtension : Axis.Themes.ThemeImage.ThemeImageExtension
    {
        public static readonly string ImageFileName = "LogoTransparent.png";

        public LogoTransparentExtension()
            : base (
                ServiceResolver.Resolve<Axis.Themes.IThemeService>(), 
                ServiceResolver.Resolve<Axis.Themes.ThemeImage.IThemeImageCache>(), 
                ImageFileName, 
                "ObbeVia")
        {
        }
    }
}
