namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    using Axis.Core.Logging;

    /// <summary>
    /// A class encapsulating methods for exporting the file player.
    /// </summary>
    internal class FilePlayerExporter : IFilePlayerExporter
    {
        #region constans

        /// <summary>
        /// The file name of the Axis File Player.
        /// </summary>
        private const string AxisPlayerFileName = "AxisFilePlayerLight.exe";

        #endregion

        #region private data members

        /// <summary>
        /// A factory delegate returning an <see cref="IFile"/> instance based on a file path.
        /// </summary>
        private readonly Func<string, IFile> fileProvider;
        #endregion

        #region public constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FilePlayerExporter"/> class.
        /// </summary>
        /// <param name="fileProvider">The file provider.</param>
        public FilePlayerExporter(Func<string, IFile> fileProvider)
        {
            this.fileProvider = fileProvider;
        }
        #endregion

        #region IFilePlayerExporter interface methods

        /// <summary>
        /// Copies the Axis File Player from assembly resource to destination path.
        /// </summary>
        /// <param name="destinationFolder">The copy destination folder path.</param>
        /// <returns>Whether the copy was successful or not.</returns>
        public Task<bool> CopyFilePlayerAsync(string destinationFolder)
        {
            var task = new TaskCompletionSource<bool>();

            // The player is taken from the entry assembly's resources, so it must be embedded in
            // the running executable.
            var currentAssembly = Assembly.GetEntryAssembly();
            var assemblyResource =
                currentAssembly.GetManifestResourceNames().First(
                    resource => resource.EndsWith(AxisPlayerFileName, StringComparison.OrdinalIgnoreCase));
            var fullFilePath = Path.Combine(destinationFolder, AxisPlayerFileName);
            var success = false;
            using (var resourceStream = currentAssembly.GetManifestResourceStream(assemblyResource))
            using (var destinationStream = System.IO.File.OpenWrite(fullFilePath))
            {
                if (resourceStream != null)
                {
                    resourceStream.CopyTo(destinationStream);
                    success = true;
                }
            }

            // The copy runs synchronously; the returned task is already complete.
            task.SetResult(success);

            return task.Task;
        }

        /// <summary>
        /// Removes any AXIS File Player file (AxisFilePlayerLight.exe).
        /// </summary>
        /// <param name="destinationFolder">
        /// The folder where to look for the AXIS File Player.
        /// </param>
        public void CleanupDestinationFolder(string destinationFolder)
        {
            string filePath = Path.Combine(destinationFolder, AxisPlayerFileName);
            var axisPlayerFile = this.fileProvider(filePath);
            try
            {
                // Delete failures are logged rather than thrown, so cleanup never stops the
                // caller.
                axisPlayerFile.DeleteIfExisting();
            }
            catch (IOException e)
            {
                Log.Warn("Could not delete file \"{0}\": {1}", filePath, e);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Warn("Could not delete file \"{0}\": {1}", filePath, e);
            }
        }

        #endregion
    }
}
