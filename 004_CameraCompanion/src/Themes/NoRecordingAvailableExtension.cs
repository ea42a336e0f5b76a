using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    /// <summary>
    /// Theme-aware image for NoRecordingAvailable.png, resolved from ObbeVia; needs
    /// ServiceResolver's container set before XAML uses it.
    /// </summary>
    internal class NoRecordingAvailableExtension : Axis.Themes.ThemeImage.ThemeImageExtension
    {
        public static readonly string ImageFileName = "NoRecordingAvailable.png";

        public NoRecordingAvailableExtension()
            : base (
                ServiceResolver.Resolve<Axis.Themes.IThemeService>(), 
                ServiceResolver.Resolve<Axis.Themes.ThemeImage.IThemeImageCache>(), 
                ImageFileName, 
                "ObbeVia")
        {
        }
    }
}
