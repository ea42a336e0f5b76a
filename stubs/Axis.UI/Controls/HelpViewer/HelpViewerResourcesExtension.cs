// Stand-in for the maker's Axis.UI help viewer: the theme dictionary help windows are styled with.
namespace Axis.UI.Controls.HelpViewer
{
    using System;

    public static class HelpViewerResourcesExtension
    {
        [ThreadStatic]
        private static Uri theme;

        public static Uri Theme => theme;

        /// <summary>
        /// Sets the theme for help windows created afterwards on this thread (each help window has
        /// its own UI thread).
        /// </summary>
        public static void SetTheme(Uri themeDictionary)
        {
            theme = themeDictionary;
        }
    }
}
