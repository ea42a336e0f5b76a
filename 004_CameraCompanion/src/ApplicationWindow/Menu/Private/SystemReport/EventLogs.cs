/*
 * Saves copies of the local Application and System event logs as two files in a given directory,
 * using native event log calls. BackupEventLogsAsync runs the work on the thread pool and logs
 * invalid-operation, access and IO failures instead of throwing. Cancellation is not caught, so it
 * propagates. The two logs are copied in a fixed order, Application first and then System.
 */
using System.IO;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Compatibility.System.ServiceProcess;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    internal class EventLogs : IEventLogs
    {
        private const string AppEventFileName = "AppEvent.Evt";             // Eventlog formatted backup file name
        private const string AppEventKeyName = "Application";
        private const string SysEventFileName = "SysEvent.Evt";             // Eventlog formatted backup file name
        private const string SystemEventKeyName = "System";

        /// <summary>
        /// No error file is written on failure here; the caught exception is only logged.
        /// </summary>
        public async Task BackupEventLogsAsync(string backupPath, CancellationToken ct)
        {
            try
            {
                await Task.Run(() => 
                    BackupEventLogs(backupPath, ct), ct);
                Log.Info("Creating event log done.");
            }
            catch (InvalidOperationException e)
            {
                Log.Error("Backing up event logs failed: {0}", e);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Error("Backing up event logs failed: {0}", e);
            }
            catch (IOException e)
            {
                Log.Error("Backing up event logs failed: {0}", e);
            }
        }

        private static void BackupEventLogs(string backupPath, CancellationToken ct)
        {
            Parameter.RequiresNotNull(backupPath, nameof(backupPath));

            ct.ThrowIfCancellationRequested();

            Log.Info("Backing up event logs: {0}", backupPath);

            // Creates the target directory, including missing parents, before any native backup
            // writes into it.
            if (backupPath != null && !Directory.Exists(backupPath))
            {
                Directory.CreateDirectory(backupPath);
            }

            // If the Application log cannot be opened, the IOException stops the run here and the
            // System log is not attempted.
            BackupEventLog(AppEventKeyName, AppEventFileName, backupPath, ct);
            BackupEventLog(SystemEventKeyName, SysEventFileName, backupPath, ct);
        }

        /// <summary>
        /// Opens the named log, backs it up to backupPath plus outputFileName, then closes the
        /// handle. A zero handle from OpenEventLog counts as failure and raises IOException, which
        /// the outer method logs.
        /// </summary>
        private static void BackupEventLog(string eventLogKeyName, string outputFileName, string backupPath, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            // The first argument is passed as null; no machine name is given.
            var evt = NativeMethods.OpenEventLog(null, eventLogKeyName);

            if (evt != IntPtr.Zero)
            {
                NativeMethods.BackupEventLog(evt, Path.Combine(backupPath, outputFileName));
                NativeMethods.CloseEventLog(evt);
            }
            else
            {
                throw new IOException("Unable to open event Log.");
            }
        }
    }
}
