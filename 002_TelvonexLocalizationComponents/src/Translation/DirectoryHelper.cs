using System;
using System.Collections.Generic;
using System.IO;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace Telvonex.Localization.Components.Translation
{
    /// <summary>
    /// Class to abstract directory related operations such as creating a directory or enumerating a directory.
    /// </summary>
    public class DirectoryHelper : IDirectoryHelper
    {
        /// <summary>
        /// Trys to Create a Directory based on the directory name.
        /// </summary>
        /// <param name="destination"> Full directory path. </param>
        /// <returns>True if directory was created, false otherwise.</returns>
        public bool TryCreateDirectory(string destination)
        {
            // A null path throws here instead of being logged as a failure.
            Parameter.RequiresNotNull(destination);
            try
            {
                // Succeeds without error when the folder already exists, so true means "exists
                // now", not "newly created".
                Directory.CreateDirectory(destination);
                return true;
            }
            catch (IOException exception)
            {
                Log.Error("Can't create destination folder: {0}\n{1}", destination, exception);
            }
            catch (ArgumentException exception)
            {
                Log.Error("Can't create destination folder: {0}\n{1}", destination, exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                Log.Error("Can't create destination folder: {0}\n{1}", destination, exception);
            }

            // Reached only after one of the handled failures has been logged.
            return false;
        }

        /// <summary>
        /// Checks if the given file exists.
        /// </summary>
        /// <param name="path">Path of the file to check.</param>
        /// <returns>True if the file exists, false otherwise.</returns>
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Checks if the given directory exists.
        /// </summary>
        /// <param name="path">Path of the directory to check.</param>
        /// <returns>True if the directory exists, false otherwise.</returns>
        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Deletes the given files from the system.
        /// </summary>
        /// <param name="files">Files to delete.</param>
        public void DeleteFiles(IEnumerable<string> files)
        {
            Parameter.RequiresNotNull(files);

            // Missing files are skipped, and a file that cannot be deleted only logs a warning, so
            // one failure never stops the rest.
            foreach (var file in files)
            {
                var fileInfo = new FileInfo(file);
                if (fileInfo.Exists)
                {
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch (UnauthorizedAccessException)
                    {
                        Log.Warn("Couldn't delete file: {0}", fileInfo.Name);
                    }
                    catch (IOException)
                    {
                        Log.Warn("Couldn't delete file: {0}", fileInfo.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates all the subfolders of the given path.
        /// </summary>
        /// <param name="path">Path to enumerate.</param>
        /// <returns>Returns all the folders under the given folder.</returns>
        public IEnumerable<string> EnumerateDirectories(string path)
        {
            // Enumeration is lazy, so the catches only cover errors raised when it starts, such as
            // a missing folder; errors raised while iterating still reach the caller.
            try
            {
                return Directory.EnumerateDirectories(path);
            }
            catch (UnauthorizedAccessException exception)
            {
                Log.Warn("Couldn't enumerate directory: {0}:{1}", path, exception);
            }
            catch (IOException exception)
            {
                Log.Warn("Couldn't enumerate directory: {0}:{1}", path, exception);
            }

            // An empty list on failure, so callers can iterate without a null check.
            return new List<string>();
        }
    }
}
