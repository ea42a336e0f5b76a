namespace Common.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for a service that handles file system operations.
    /// </summary>
    public interface IFileSystemOperations
    {
        /// <summary>
        /// Generates a file name based on the timestamp and extension.
        /// </summary>
        /// <param name="prefix">Prefix of the file that will be generated.</param>
        /// <param name="timestamp">Timestamp used to generate file name.</param>
        /// <param name="extension">Extension of the file that will be generated.</param>
        /// <param name="timestampFormat">Format in which the timestamp will be used.</param>
        /// <param name="includeMilliseconds">Determines if milliseconds should be included or not in the final path.</param>
        /// <returns>Name of the generated file.</returns>
        string GetTimestampedFileName(string prefix, DateTime timestamp, string extension, string timestampFormat = null, bool includeMilliseconds = false);

        /// <summary>
        /// Creates a directory if it doesn't already exists.
        /// </summary>
        /// <param name="directoryPath">Path of directory to check and create.</param>
        /// <returns>True if directory exists when method returns, false otherwise.</returns>
        bool CreateDirectoryIfNotExists(string directoryPath);

        /// <summary>
        /// Creates a text file at the given path, containing the given content. (File will be formatted according to the default text encoding)
        /// </summary>
        /// <param name="filePath">The path to the text file.</param>
        /// <param name="fileContent">The text content of the file.</param>
        /// <returns> True if text file is created, false otherwise.</returns>
        bool CreateTextFile(string filePath, string fileContent);

        /// <summary>
        /// Determines whether the specified directory exists.
        /// </summary>
        /// <param name="directoryPath">Path of directory to check.</param>
        /// <returns>True if directory exists, false otherwise.</returns>
        bool DirectoryExists(string directoryPath);

        /// <summary>
        /// Determines whether the specified folder exists.
        /// </summary>
        /// <param name="filePath">Path of file to check.</param>
        /// <returns>True if file exists, false otherwise.</returns>
        bool FileExists(string filePath);

        /// <summary>
        /// Enumerates the contents of a directory, possibly with a search pattern matching.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <param name="searchPattern">A search pattern that files in the enumeration should match. Null represents no search filtering.</param>
        /// <returns>An enumeration of file paths.</returns>
        IEnumerable<string> EnumerateFiles(string directoryPath, string searchPattern = null);

        /// <summary>
        /// Provides a file stream for the requested file.
        /// </summary>
        /// <param name="fileName">File name and path of the file to open.</param>
        /// <param name="mode">File mode (for example create or open).</param>
        /// <returns>The requested file stream.</returns>
        Stream OpenFile(string fileName, FileMode mode);

        /// <summary>
        /// Provides a file stream for the requested file.
        /// </summary>
        /// <param name="fileName">File name and path of the file to open.</param>
        /// <param name="mode">File mode (for example create or open).</param>
        /// <param name="access">File access (for example read or write).</param>
        /// <param name="share">File share (allowing other to for example read or write while open).</param>
        /// <returns>The requested file stream.</returns>
        Stream OpenFile(string fileName, FileMode mode, FileAccess access, FileShare share);

        /// <summary>
        /// Deletes a file on the file system.
        /// </summary>
        /// <param name="fileName">File name and directory path of the file to delete.</param>
        /// <returns>True if the file is deleted, false otherwise.</returns>
        bool DeleteFile(string fileName);

        /// <summary>
        /// Deletes a directory on the file system, recursively deleting all sub directories and files.
        /// </summary>
        /// <param name="directoryPath">Directory path of the directory to delete.</param>
        /// <returns>True if the directory is deleted, false otherwise.</returns>
        bool DeleteDirectory(string directoryPath);

        /// <summary>
        /// Reads the content of a file into a string.
        /// </summary>
        /// <param name="fileName">File with (and path) of the file to read.</param>
        /// <param name="maxLength">The maximum number of characters to read.</param>
        /// <returns>The string content of the file, if any.</returns>
        Task<string> ReadFileAsync(string fileName, long maxLength = long.MaxValue);

        /// <summary>
        /// Renames a file on the file system.
        /// </summary>
        /// <param name="filePath">File path name and path of the file to rename.</param>
        /// <param name="newFileName">File name of the new file name.</param>
        /// <returns>True if the file is renamed, else otherwise.</returns>
        Task<bool> RenameFileAsync(string filePath, string newFileName);

        /// <summary>
        /// Copies a file on the file system.
        /// </summary>
        /// <param name="filePath">File path name of the source file to copy.</param>
        /// <param name="newFilePath">New path and name of the new file. (This first param is used to get the new file name.)</param>
        /// <param name="overwrite">True to overwrite the file if another already exists at the .</param>
        /// <returns>True if the file is copied, else otherwise.</returns>
        Task<bool> CopyFileAsync(string filePath, string newFilePath, bool overwrite);

        /// <summary>
        /// Removes all parts of a filename that is not allowed as tokes.
        /// </summary>
        /// <param name="fileName">String to be cleaned from invalid characters.</param>
        /// <returns>A string with no invalid chars.</returns>
        string RemoveInvalidCharacters(string fileName);
    }
}
