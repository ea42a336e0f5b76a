using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    /// <summary>
    /// Theme-aware image for NoContact.png, resolved from ObbeVia; needs ServiceResolver's
    /// container set before XAML uses it.
    /// </summary>
    internal class NoContactExtension : Axis.Themes.ThemeImage.ThemeImageExtension
    {
        public static readonly string ImageFileName = "NoContact.png";

        public NoContactExtension()
            : base (
                ServiceResolver.Resolve<Axis.Themes.IThemeService>(), 
                ServiceResolver.Resolve<Axis.Themes.ThemeImage.IThemeImageCache>(), 
                ImageFileName, 
                "ObbeVia")
        {

        }
    }
}
