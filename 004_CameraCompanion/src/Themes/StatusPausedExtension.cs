/*
 * Supplies the StatusPaused.png image via ThemeImageExtension, with both services resolved from
 * ServiceResolver at construction and the same 'ObbeVia' argument as its siblings.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class StatusPausedExtension : ThemeImageExtension
    {
        /// <summary>
        /// Equal to the constructor's literal.
        /// </summary>
        public static readonly string ImageFileName = "StatusPaused.png";

        public StatusPausedExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "StatusPaused.png",
                "ObbeVia")
        {
        }
    }
}
