/*
 * Provides the SnapshotLoading.png image through ThemeImageExtension, resolving the theme service
 * and image cache from ServiceResolver when an instance is created.
 */
using Axis.Themes;
using Axis.Themes.ThemeImage;

using Common.DependencyInjection;

namespace CameraCompanion.Themes
{
    internal class SnapshotLoadingExtension : ThemeImageExtension
    {
        /// <summary>
        /// Same text as the file name passed to the base constructor.
        /// </summary>
        public static readonly string ImageFileName = "SnapshotLoading.png";

        public SnapshotLoadingExtension()
            : base(
                ServiceResolver.Resolve<IThemeService>(),
                ServiceResolver.Resolve<IThemeImageCache>(),
                "SnapshotLoading.png",
                "ObbeVia")
        {
        }
    }
}
