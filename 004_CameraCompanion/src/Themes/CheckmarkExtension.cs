using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    /// <summary>
    /// Theme-aware image for Checkmark.png, resolved from ObbeVia; needs ServiceResolver's
    /// container set before XAML uses it.
    /// </summary>
    internal class CheckmarkExtension : Axis.Themes.ThemeImage.ThemeImageExtension
    {
        public static readonly string ImageFileName = "Checkmark.png";

        public CheckmarkExtension()
            : base (
                ServiceResolver.Resolve<Axis.Themes.IThemeService>(), 
                ServiceResolver.Resolve<Axis.Themes.ThemeImage.IThemeImageCache>(), 
                ImageFileName, 
                "ObbeVia")
        {

        }
    }
}
