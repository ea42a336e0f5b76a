/*
 * Deletes a file, logging rather than throwing on I/O or access-denied failures.
 */
using System;
using Axis.Core.Logging;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    internal class FileOperations : IFileOperations
    {
        public void RemoveFile(string path)
        {
            try
            {
                // File.Delete does not throw when the file is already absent; a missing directory
                // raises DirectoryNotFoundException, an IOException, which is logged below.
                System.IO.File.Delete(path);
            }
            catch (System.IO.IOException exception)
            {
                Log.Warn("File could not be removed: {0}", exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                Log.Warn("File could not be removed: {0}", exception);
            }
        }
    }
}
