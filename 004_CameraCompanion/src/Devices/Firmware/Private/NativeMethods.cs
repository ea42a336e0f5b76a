using System.Runtime.InteropServices;
using System.Text;

namespace CameraCompanion.Devices.Firmware.Private
{
    /// <summary>
    /// Win32 calls used by the firmware dialog.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Shortens a path to at most cchMax - 1 characters by replacing middle parts with an ellipsis.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool PathCompactPathEx([Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);
    }
}
