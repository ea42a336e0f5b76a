using System.Collections.Generic;

namespace Telvonex.Localization.Components.Translation
{
    /// <summary>
    /// Handles directory and file methods
    /// </summary>
    public interface IDirectoryHelper
    {
        /// <summary>
        /// Tries to create the directory
        /// </summary>
        /// <param name="destination">The destination directory</param>
        /// <returns>A value indicating whether the operation succeeded</returns>
        bool TryCreateDirectory(string destination);

        /// <summary>
        /// Checks if the file exists
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <returns>A value indicating whether the file exists</returns>
        bool FileExists(string path);
        
        /// <summary>
        /// Checks if the directory exists
        /// </summary>
        /// <param name="path">The path to the directory</param>
        /// <returns>A value indicating whether the directory exists</returns>
        bool DirectoryExists(string path);

        /// <summary>
        /// Deletes the given files
        /// </summary>
        /// <param name="files">Files to delete</param>
        void DeleteFiles(IEnumerable<string> files);
        
        /// <summary>
        /// Enumerates the directories within the given directory path
        /// </summary>
        /// <param name="path">Path to the directory</param>
        /// <returns>The paths to the directories (full path)</returns>
        IEnumerable<string> EnumerateDirectories(string path);
    }
}
