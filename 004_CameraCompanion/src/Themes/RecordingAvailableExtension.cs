/*
 * Supplies the RecordingAvailable.png theme image by passing resolved theme and cache services,
 * the file name and 'ObbeVia' to ThemeImageExtension.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class RecordingAvailableExtension : ThemeImageExtension
    {
        /// <summary>
        /// Repeats the constructor's literal; keep both equal.
        /// </summary>
        public static readonly string ImageFileName = "RecordingAvailable.png";

        public RecordingAvailableExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "RecordingAvailable.png",
                "ObbeVia")
        {
        }
    }
}
