namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    using System.IO;
    using System.Security;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    /// <summary>
    /// File operations.
    /// </summary>
    internal class File : IFile
    {
        /// <summary>
        /// The path.
        /// </summary>
        private readonly string path;

        /// <summary>
        /// Initializes a new instance of the <see cref="File" /> class.
        /// </summary>
        /// <param name="path">The file path.</param>
        public File(string path)
        {
            Parameter.RequiresNotNull(path, "path");

            this.path = path;
        }

        /// <summary>
        /// Deletes the file if it exists.
        /// </summary>
        /// <returns>True if the file was deleted.</returns>
        /// <exception cref="IOException">
        ///     IO Exception.
        /// </exception>
        /// <exception cref="SecurityException">
        ///     Security exception.
        /// </exception>
        public bool DeleteIfExisting()
        {
            // A missing file is not an error and returns false; delete failures throw to the
            // caller.
            if (System.IO.File.Exists(this.path))
            {
                Log.Info("Deleting file \"{0}\"", this.path);
                System.IO.File.Delete(this.path);
                return true;
            }

            return false;
        }
    }
}
