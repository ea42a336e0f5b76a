/*
 * Produces a DirectX diagnostics text report by running the dxdiag tool and waiting for its output
 * file. CreateReportAsync moves the work onto the thread pool and turns the expected failures into
 * a sibling ".error" file holding the message, so the caller sees no exception for them. The
 * worker clears any old report and makes sure the parent directory exists. It then waits up to
 * five minutes for dxdiag to exit and polls about a minute more for the file to appear.
 * Cancellation is not among the filtered exceptions, so it reaches the caller.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.FileSystem;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    internal class DxDiagReport : IDxDiagReport
    {
        /// <summary>
        /// Number of one-second polls made after dxdiag exits, giving a grace period of about 60
        /// seconds for the report file.
        /// </summary>
        private const int NumberOfSecondsToTryIfFileExists = 60;
        /// <summary>
        /// Upper bound on dxdiag's run time; converted to 300000 milliseconds for WaitForExit.
        /// </summary>
        private static readonly TimeSpan WaitForProcessTime = TimeSpan.FromMinutes(5);
        private readonly IFileSystemOperations fileSystemOperations;

        public DxDiagReport(IFileSystemOperations fileSystemOperations)
        {
            this.fileSystemOperations = fileSystemOperations;
        }

        public async Task CreateReportAsync(string outputFilePath, CancellationToken ct)
        {
            try
            {
                Log.Info("Starting DxDiag report.");
                // Runs the blocking process wait on a thread-pool thread so the caller's thread is
                // not held for up to several minutes.
                await Task.Run(async () => 
                    await CreateDxDiagReportAsync(outputFilePath, ct), ct);
                Log.Info("Creating DxDiag report done.");
            }
            catch (Exception e) when (e is DxDiagReportException || e is IOException || 
                                      e is UnauthorizedAccessException)
            {
                var errorMessage = e.Message;
                Log.Error("Creating DxDiag report failed: {0}", errorMessage);
                // The error file sits next to the intended report with its extension swapped, e.g.
                // "DxDiag\dxDiag.txt" becomes "DxDiag\dxDiag.error".
                var outputFileFailedPath = Path.ChangeExtension(outputFilePath, ".error");
                fileSystemOperations.CreateTextFile(outputFileFailedPath, errorMessage);
            }
        }

        private async Task CreateDxDiagReportAsync(string outputFilePath, CancellationToken ct)
        {
            Parameter.RequiresNotNull(outputFilePath, nameof(outputFilePath));

            ct.ThrowIfCancellationRequested();

            Log.Info("Creating DxDiag report: {0}", outputFilePath);
            // A stale report must go first, because the polling loop below treats the file's mere
            // existence as success.
            if (File.Exists(outputFilePath))
            {
                File.Delete(outputFilePath);
            }

            var parentDirectory = Path.GetDirectoryName(outputFilePath);
            if (!fileSystemOperations.CreateDirectoryIfNotExists(parentDirectory))
            {
                Log.Error("Problems creating DxDiag report.Could not create directory {0}", parentDirectory);
                throw new DxDiagReportException("Could not create directory " + parentDirectory);
            }

            // The output path is wrapped in double quotes so a path containing spaces reaches
            // dxdiag as one argument after /t.
            using (var process = Process.Start(
                "dxdiag", "/whql:off /t " +
                          string.Format(CultureInfo.InvariantCulture,
                          "\"{0}\"", outputFilePath)))
            {
                // Process.Start can return null when no new process was started.
                if (null == process)
                {
                    Log.Error("Problems creating DxDiag report. Could not start DxDiag process.");
                    throw new DxDiagReportException("Could not start DxDiag process.");
                }

                if (!process.WaitForExit(
                        (int)WaitForProcessTime.TotalMilliseconds))
                {
                    Log.Error("Problems creating DxDiag report. Gave up after {0}.",
                              WaitForProcessTime);
                    throw new DxDiagReportException("DxDiag report timed out.");
                }
                process.Close();
            }

            // The dxdiag process completed but the report is not always ready yet
            // Wait a bit more and try checking a couple times
            for (var i = 0; i < NumberOfSecondsToTryIfFileExists; i++)
            {
                // Task.Delay throws on cancellation, which ends the wait early and propagates past
                // the catch filter in CreateReportAsync.
                await Task.Delay(1000, ct);
                if (File.Exists(outputFilePath))
                {
                    return;
                }
            }

            Log.Error("Problems creating DxDiag report. No output found.");
            throw new DxDiagReportException("Problems creating DxDiag report. No output found.");
        }
    }

    /// <summary>
    /// Marks failures specific to this report; the catch filter in CreateReportAsync converts it,
    /// like IO and access errors, into an ".error" file.
    /// </summary>
    [Serializable]
    internal class DxDiagReportException : Exception
    {
        public DxDiagReportException(string errorMessage) : base(errorMessage)
        {
        }
    }
}
