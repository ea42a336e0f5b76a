/*
 * Gives the StatusStopped.png theme image by handing ThemeImageExtension resolved services, the
 * file name and 'ObbeVia'.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class StatusStoppedExtension : ThemeImageExtension
    {
        /// <summary>
        /// Kept equal to the literal passed to the base.
        /// </summary>
        public static readonly string ImageFileName = "StatusStopped.png";

        public StatusStoppedExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "StatusStopped.png",
                "ObbeVia")
        {
        }
    }
}
