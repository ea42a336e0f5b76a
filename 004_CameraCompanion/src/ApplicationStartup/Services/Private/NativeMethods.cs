/*
 * Declares the user32 SystemParametersInfo import and the action code ComputerStateMonitor passes
 * for its screen saver query.
 */
using System.Runtime.InteropServices;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
  internal static class NativeMethods
  {
    internal static readonly int SPI_GETSCREENSAVERRUNNING = 114;


    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    internal static extern int SystemParametersInfo(int uAction, int uParam, ref int lpvParam, int fuWinIni);
  }
}
