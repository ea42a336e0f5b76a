using System;
using System.Runtime.InteropServices;

namespace Compatibility.System.ServiceProcess
{
    /// <summary>
    /// advapi32 event log calls used to back up the Windows event logs into the system report.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr OpenEventLog(string uncServerName, string sourceName);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool BackupEventLog(IntPtr eventLog, string backupFileName);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CloseEventLog(IntPtr eventLog);
    }
}
