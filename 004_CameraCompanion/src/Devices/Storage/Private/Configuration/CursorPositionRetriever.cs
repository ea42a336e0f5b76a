/*
 * Reads the mouse cursor position through the native GetCursorPos call and returns it as a WPF
 * Point in screen coordinates.
 */
using System.Windows;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    internal static class CursorPositionRetriever
    {
        public static Point GetCursorPosition()
        {
            NativeMethods.Win32Point w32Mouse;
            w32Mouse = new NativeMethods.Win32Point();
            NativeMethods.GetCursorPos(ref w32Mouse);
            return new Point(w32Mouse.X, w32Mouse.Y);
        }
    }
}
