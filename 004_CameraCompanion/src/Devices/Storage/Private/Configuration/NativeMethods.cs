using System.Runtime.InteropServices;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// Win32 calls used while dragging cameras between SD cards.
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetCursorPos(ref Win32Point point);
    }
}
