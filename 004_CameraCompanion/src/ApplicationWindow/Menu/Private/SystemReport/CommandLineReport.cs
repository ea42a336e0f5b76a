/*
 * Runs a command-line tool on a worker thread and saves its standard output as a text report.
 * CreateReportAsync wraps the work: the private overload deletes any old report, ensures the
 * folder exists, runs the tool and writes the captured text. Security, access, I/O and Win32
 * failures are logged, and their message is written to a sibling .error file instead of
 * propagating. Cancellation is checked only before the tool starts and after it ends.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.FileSystem;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    internal class CommandLineReport : ICommandLineReport
    {
        private readonly IFileSystemOperations fileSystemOperations;
        
        public CommandLineReport(IFileSystemOperations fileSystemOperations)
        {
            this.fileSystemOperations = fileSystemOperations;
        }

        public async Task CreateReportAsync(string reportName, string command, string arguments, string outputFilePath, CancellationToken ct)
        {
            try
            {
                Log.Info("Starting report {0}", reportName);
                // Cancellation and any exception not caught below propagate to the caller; a token
                // already cancelled stops Task.Run before the work starts.
                await Task.Run(() => CreateReport(reportName, command, arguments, outputFilePath, ct), ct);
                Log.Info("Creating report done.");
            }
            catch (SecurityException exception)
            {
                LogAndCreateErrorFile(outputFilePath, reportName, exception.Message);
            }
            catch (UnauthorizedAccessException exception)
            {
                LogAndCreateErrorFile(outputFilePath, reportName, exception.Message);
            }
            catch (IOException exception)
            {
                LogAndCreateErrorFile(outputFilePath, reportName, exception.Message);
            }
            catch (Win32Exception exception)
            {
                LogAndCreateErrorFile(outputFilePath, reportName, exception.Message);
            }
        }

        private void LogAndCreateErrorFile(string outputFilePath, string reportName, string message)
        {
            Log.Error("Creating report {0} failed: {1}", reportName, message);
            // Same path with the extension swapped: "C:\reports\net.txt" becomes
            // "C:\reports\net.error".
            var errorFilePath = Path.ChangeExtension(outputFilePath, ".error");
            fileSystemOperations.CreateTextFile(errorFilePath, message);
        }

        /// <summary>
        /// Starts the tool without a shell or window and blocks, reading all of its standard output
        /// until the stream closes; standard error is not captured.
        /// </summary>
        private static string CreateReport(string command, string arguments)
        {
            var startInfo = new ProcessStartInfo(command, arguments)
                            {
                                UseShellExecute = false,
                                ErrorDialog = false,
                                CreateNoWindow = true,
                                RedirectStandardOutput = true
                            };

            var process = Process.Start(startInfo);
            using (var reader = process.StandardOutput)
            {
                var output = reader.ReadToEnd();
                return output;
            }
        }

        private void CreateReport(string reportName, string command, string arguments, string outputFilePath, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(outputFilePath, nameof(outputFilePath));

            ct.ThrowIfCancellationRequested();

            Log.Info("Creating {0}: {1}", reportName, outputFilePath);

            // Removing the old report first means a failed run leaves no stale output under this
            // name.
            if (File.Exists(outputFilePath))
            {
                File.Delete(outputFilePath);
            }

            var directoryPath = Path.GetDirectoryName(outputFilePath);
            if (!fileSystemOperations.CreateDirectoryIfNotExists(directoryPath))
            {
                Log.Error("Problems creating {0}. Could not create directory {1}.", reportName, directoryPath);
                // This path returns without writing the report or an .error file; only the log
                // records it.
                return;
            }

            var result = CreateReport(command, arguments);

            // Checked again after the tool finishes, so a cancellation during the run discards its
            // output.
            ct.ThrowIfCancellationRequested();

            fileSystemOperations.CreateTextFile(outputFilePath, result);
        }
    }
}
