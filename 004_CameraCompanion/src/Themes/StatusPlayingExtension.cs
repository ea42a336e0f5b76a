/*
 * Gives the StatusPlaying.png theme image; the parameterless constructor pulls its theme service
 * and image cache from ServiceResolver instead of taking them as arguments.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class StatusPlayingExtension : ThemeImageExtension
    {
        public static readonly string ImageFileName = "StatusPlaying.png";

        public StatusPlayingExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "StatusPlaying.png",
                "ObbeVia")
        {
        }
    }
}
