using System;
using System.Windows;

namespace CameraCompanion.Common.UI.ConsistentDialogs
{
    /// <summary>
    /// Converts a window state to the text saved in settings and back; unknown text gives Normal.
    /// </summary>
    public static class WindowStateConverter
    {
        public static string ToStringFromWindowState(WindowState state)
        {
            return state.ToString();
        }

        public static WindowState ToWindowState(string state)
        {
            return Enum.TryParse(state, out WindowState result) ? result : WindowState.Normal;
        }
    }
}
