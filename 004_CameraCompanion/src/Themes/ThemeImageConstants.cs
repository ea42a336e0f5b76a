/*
 * Exposes theme images as static ImageSource properties, each getter calling
 * ThemeImageCache.GetImage with a fixed PNG file name on every read; no ImageSource is held here.
 * Several names match the ImageFileName fields of the Extension classes, so a rename must be made
 * in both places.
 */
using Axis.Themes.ThemeImage;

using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

namespace CameraCompanion.Themes
{
    [ExcludeFromCodeCoverage]
    public static class ThemeImageConstants
    {
        public static ImageSource AndroidLogo => ThemeImageCache.GetImage("AndroidLogo.png");

        public static ImageSource AppleLogo => ThemeImageCache.GetImage("AppleLogo.png");

        /// <summary>
        /// A left and right pair with separate files.
        /// </summary>
        public static ImageSource ArrowLeft => ThemeImageCache.GetImage("ArrowLeft.png");

        public static ImageSource ArrowRight => ThemeImageCache.GetImage("ArrowRight.png");

        public static ImageSource Camera => ThemeImageCache.GetImage("Camera.png");

        public static ImageSource Checkmark => ThemeImageCache.GetImage("Checkmark.png");

        public static ImageSource Error => ThemeImageCache.GetImage("Error.png");

        public static ImageSource Information => ThemeImageCache.GetImage("Information.png");

        public static ImageSource InvalidCredentials => ThemeImageCache.GetImage("InvalidCredentials.png");

        public static ImageSource LogoReversed => ThemeImageCache.GetImage("LogoReversed.png");

        public static ImageSource LogoTransparent => ThemeImageCache.GetImage("LogoTransparent.png");

        public static ImageSource Menu => ThemeImageCache.GetImage("Menu.png");

        public static ImageSource NoContact => ThemeImageCache.GetImage("NoContact.png");

        public static ImageSource NoRecordingAvailable => ThemeImageCache.GetImage("NoRecordingAvailable.png");

        /// <summary>
        /// From here through StatusStopped, and for the User and Warning entries, the file names
        /// equal the literals used by the matching Extension classes.
        /// </summary>
        public static ImageSource RecordingAvailable => ThemeImageCache.GetImage("RecordingAvailable.png");

        public static ImageSource SnapshotLoading => ThemeImageCache.GetImage("SnapshotLoading.png");

        public static ImageSource SplashScreen => ThemeImageCache.GetImage("SplashScreen.png");

        public static ImageSource StatusPaused => ThemeImageCache.GetImage("StatusPaused.png");

        public static ImageSource StatusPlaying => ThemeImageCache.GetImage("StatusPlaying.png");

        public static ImageSource StatusStopped => ThemeImageCache.GetImage("StatusStopped.png");

        /// <summary>
        /// UserAccount plus three role images, Admin, Operator and Viewer, each with its own file.
        /// </summary>
        public static ImageSource UserAccount => ThemeImageCache.GetImage("UserAccount.png");

        public static ImageSource UserAdmin => ThemeImageCache.GetImage("UserAdmin.png");

        public static ImageSource UserOperator => ThemeImageCache.GetImage("UserOperator.png");

        public static ImageSource UserViewer => ThemeImageCache.GetImage("UserViewer.png");

        /// <summary>
        /// Every read repeats the cache lookup, so callers needing one image many times can keep
        /// the returned ImageSource.
        /// </summary>
        public static ImageSource Warning => ThemeImageCache.GetImage("Warning.png");
    }
}
