/*
 * Imports user32 GetWindowLong and SetWindowLong, along with a style index and a style bit for
 * them. Only the GetWindowLong import sets SetLastError, so Marshal.GetLastWin32Error reports
 * failures of that call alone.
 */
using System;
using System.Runtime.InteropServices;

namespace CameraCompanion.Common.UI.Progress.Private
{
    internal static class NativeMethods
    {
        internal const int WindowStyles = -16;
        internal const int WindowMenu = 0x80000;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
