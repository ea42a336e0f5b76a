using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    /// <summary>
    /// Theme-aware image for AppleLogo.png, resolved from ObbeVia; needs ServiceResolver's
    /// container set before XAML uses it.
    /// </summary>
    internal class AppleLogoExtension : Axis.Themes.ThemeImage.ThemeImageExtension
    {
        public static readonly string ImageFileName = "AppleLogo.png";

        public AppleLogoExtension()
            : base (
                ServiceResolver.Resolve<Axis.Themes.IThemeService>(), 
                ServiceResolver.Resolve<Axis.Themes.ThemeImage.IThemeImageCache>(), 
                ImageFileName, 
                "ObbeVia")
        {

        }
    }
}
