using System;
using System.Windows;

namespace CameraCompanion.Common.UI.ConsistentDialogs
{
    /// <summary>
    /// Turns a window state into the text kept in the settings file and back; unknown or missing
    /// text reads as <see cref="WindowState.Normal"/>.
    /// </summary>
    public static class WindowStateConverter
    {
        public static string ToStringFromWindowState(WindowState state) => state.ToString();

        public static WindowState ToWindowState(string state) =>
            Enum.TryParse(state, out WindowState result) ? result : WindowState.Normal;
    }
}
