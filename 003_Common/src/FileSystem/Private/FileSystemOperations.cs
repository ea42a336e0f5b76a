/*
 * Wraps System.IO file and directory calls so that expected I/O failures are logged and reported
 * as false, an empty sequence or an empty string instead of being thrown. Where Parameter checks
 * appear, they run before any try block, so their exceptions reach the caller. Both OpenFile
 * overloads pass File.Open exceptions straight through, and ReadFileAsync relies on the first one,
 * catching what it throws. GetTimestampedFileName builds names from a sanitized prefix and a
 * culture-based format from GetDateTimeFormat.
 */
namespace Common.FileSystem.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security;
    using System.Text;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    internal class FileSystemOperations : IFileSystemOperations
    {
        /// <summary>
        /// The result is prefix, '_', formatted timestamp, then the extension exactly as given, so
        /// the extension must carry its own dot; a prefix such as "log.a" becomes "log-a".
        /// </summary>
        public string GetTimestampedFileName(string prefix, DateTime timestamp, string extension, string timestampFormat = null, bool includeMilliseconds = false)
        {
            Parameter.RequiresNotNullOrWhiteSpace(prefix, nameof(prefix));
            Parameter.RequiresNotNullOrWhiteSpace(extension, nameof(extension));

            var dateTimeFormat = GetDateTimeFormat(includeMilliseconds);

            // '.' is added so the fractional-second separator from GetDateTimeFormat becomes '-',
            // e.g. ss.fff turns into ss-fff, and the prefix cannot add an extra extension-like
            // dot.
            var invalidFilnameChars = Path.GetInvalidFileNameChars().ToList();
            invalidFilnameChars.Add('.');

            foreach (var invalidChar in invalidFilnameChars)
            {
                prefix = prefix.Replace(invalidChar, '-');
                // With en-US the default pattern M/d/yyyy_h:mm:ss tt becomes M-d-yyyy_h-mm-ss tt
                // on Windows, because '/' and ':' are invalid file name characters there; '-' is a
                // literal in a custom format.
                dateTimeFormat = dateTimeFormat.Replace(invalidChar, '-');
            }

            // These replacements apply only to the derived format; a caller's timestampFormat is
            // used as given. Invariant culture fixes how digits and AM/PM designators are
            // rendered, while the pattern itself still comes from the current culture.
            return string.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}", prefix, timestamp.ToString(timestampFormat ?? dateTimeFormat, CultureInfo.InvariantCulture), extension);
        }

        public bool CreateDirectoryIfNotExists(string directoryPath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(directoryPath, nameof(directoryPath));

            try
            {
                // An existing directory counts as success without any further call.
                if (Directory.Exists(directoryPath))
                {
                    return true;
                }

                if (directoryPath != null)
                {
                    Directory.CreateDirectory(directoryPath);
                    return true;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Warn("Failed to create directory: {0}", ex);
            }
            catch (IOException ex)
            {
                Log.Warn("Failed to create directory: {0}", ex);
            }
            catch (ArgumentException ex)
            {
                Log.Warn("Failed to create directory: {0}", ex);
            }

            return false;
        }

        public bool DirectoryExists(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public IEnumerable<string> EnumerateFiles(string directoryPath, string searchPattern = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(directoryPath, nameof(directoryPath));

            try
            {
                // The try covers only this call; because the sequence is lazy, an exception raised
                // while the caller iterates it is not caught here.
                return Directory.EnumerateFiles(directoryPath, searchPattern ?? "*");
            }
            catch (DirectoryNotFoundException ex)
            {
                Log.Warn("Failed to read files in directory: {0}", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Warn("Failed to read files in directory: {0}", ex);
            }
            catch (ArgumentException ex)
            {
                Log.Warn("Failed to read files in directory: {0}", ex);
            }

            return Enumerable.Empty<string>();
        }

        public bool CreateTextFile(string filePath, string fileContent)
        {
            try
            {
                // Deleting first makes the new file replace any old one; File.CreateText writes
                // UTF-8 text.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                using (var streamWriter = File.CreateText(filePath))
                {
                    streamWriter.Write(fileContent);
                }

                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error("Failed to create file: {0}", ex);
            }
            catch (IOException ex)
            {
                Log.Error("Failed to create file: {0}", ex);
                return false;
            }

            return false;
        }

        public Stream OpenFile(string fileName, FileMode mode)
        {
            Parameter.RequiresNotNullOrWhiteSpace(fileName, nameof(fileName));

            return File.Open(fileName, mode);
        }

        public Stream OpenFile(string fileName, FileMode mode, FileAccess access, FileShare share)
        {
            Parameter.RequiresNotNullOrWhiteSpace(fileName, nameof(fileName));

            return File.Open(fileName, mode, access, share);
        }

        public bool DeleteFile(string fileName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(fileName, nameof(fileName));

            try
            {
                // File.Delete does not throw for a missing file, so this also returns true when
                // nothing was there.
                File.Delete(fileName);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
        
        public bool DeleteDirectory(string directoryPath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(directoryPath, nameof(directoryPath));

            try
            {
                // The delete is non-recursive: a directory that still has entries raises
                // IOException and yields false.
                Directory.Delete(directoryPath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public async Task<bool> RenameFileAsync(string filePath, string newFileName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(filePath, nameof(filePath));
            Parameter.RequiresNotNullOrWhiteSpace(newFileName, nameof(newFileName));
            Log.Info("Renaming file: {0} -> {1}", filePath, newFileName);

            // A missing source file returns false without any warning being logged.
            if (File.Exists(filePath))
            {
                try
                {
                    // The rename is a copy with overwrite followed by a delete, run on the thread
                    // pool, so an existing file named newFileName in the same folder is replaced.
                    // If the delete throws after the copy succeeded, the copy stays and false is
                    // returned.
                    await Task.Run(() =>
                    {
                        File.Copy(filePath, Path.Combine(Path.GetDirectoryName(filePath), newFileName), true);
                        File.Delete(filePath);
                    });

                    return true;
                }
                catch (IOException ex)
                {
                    Log.Warn("Could not rename file. Error: {0}", ex.Message);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.Warn("Could not rename file. Error: {0}", ex.Message);
                }
                catch (NotSupportedException ex)
                {
                    Log.Warn("Could not rename file. Error: {0}", ex.Message);
                }
            }

            return false;
        }

        public async Task<bool> CopyFileAsync(string filePath, string newFilePath, bool overwrite)
        {
            Parameter.RequiresNotNullOrWhiteSpace(filePath, nameof(filePath));
            Parameter.RequiresNotNullOrWhiteSpace(newFilePath, nameof(newFilePath));
            Log.Info("Copying file: {0} -> {1}", filePath, newFilePath);

            if (File.Exists(filePath))
            {
                try
                {
                    await Task.Run(() =>
                    {
                        // overwrite is passed through, so with false an existing target raises
                        // IOException, which is logged and yields false.
                        File.Copy(filePath, newFilePath, overwrite);
                    });

                    return true;
                }
                catch (IOException ex)
                {
                    Log.Warn("Could not copy file. Error: {0}", ex.Message);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.Warn("Could not copy file. Error: {0}", ex.Message);
                }
                catch (NotSupportedException ex)
                {
                    Log.Warn("Could not copy file. Error: {0}", ex.Message);
                }
            }

            return false;
        }

        public async Task<string> ReadFileAsync(string fileName, long maxLength = long.MaxValue)
        {
            Parameter.RequiresNotNullOrWhiteSpace(fileName, nameof(fileName));

            try
            {
                var fileInfo = new FileInfo(fileName);
                // The buffer holds the smaller of the file length and maxLength; a 10-byte file
                // with maxLength 4 gives a 4-byte buffer, so only those bytes are read and
                // decoded.
                var data = fileInfo.Length < maxLength ? new byte[fileInfo.Length] : new byte[maxLength];
                using (Stream fileStream = OpenFile(fileName, FileMode.Open))
                {
                    await ReadAsync(fileStream, data);

                    // The whole buffer is decoded as UTF-8, whatever count ReadAsync reports.
                    return Encoding.UTF8.GetString(data);
                }
            }
            catch (SecurityException ex)
            {
                Log.Warn("Could not read file. Error: {0}", ex.Message);
            }
            catch (ArgumentException ex)
            {
                Log.Warn("Could not read file. Error: {0}", ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Warn("Could not read file. Error: {0}", ex.Message);
            }
            catch (PathTooLongException ex)
            {
                Log.Warn("Could not read file. Error: {0}", ex.Message);
            }
            catch (NotSupportedException ex)
            {
                Log.Warn("Could not read file. Error: {0}", ex.Message);
            }
            catch (IOException ex)
            {
                Log.Warn("Could not read file. Error: {0}", ex.Message);
            }

            // An empty string is returned for every caught failure, so callers cannot tell it
            // apart from an empty file.
            return string.Empty;
        }

        public string RemoveInvalidCharacters(string fileName)
        {
            // Unlike GetTimestampedFileName, characters are removed rather than replaced, and
            // invalid path characters are included; on Windows "a:b?.txt" becomes "ab.txt".
            var invalidCharacters = new List<char>(Path.GetInvalidFileNameChars());
            invalidCharacters.AddRange(Path.GetInvalidPathChars());

            foreach (var invalidChar in invalidCharacters)
            {
                fileName = fileName.Replace(invalidChar.ToString(), string.Empty);
            }

            return fileName;
        }

        private static Task<int> ReadAsync(Stream fileStream, byte[] data)
        {
            // Adapts the stream's BeginRead/EndRead pair into a Task whose result is the number of
            // bytes read, requesting the whole buffer from offset 0.
            return Task<int>.Factory.FromAsync(fileStream.BeginRead, fileStream.EndRead, data, 0, data.Length, null);
        }

        private static string GetDateTimeFormat(bool includeMilliseconds)
        {
            // The pattern is the current culture's short date pattern and long time pattern joined
            // by '_', so its contents vary with the culture.
            var format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + "_" + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            if (includeMilliseconds)
            {
                // This inserts .fff after the seconds specifier: h:mm:ss tt splits into "h:mm:"
                // and " tt", which rejoin as h:mm:ss.fff tt.
                var split = format.Split(new[] { "ss" }, StringSplitOptions.None);
                format = split[0] + "ss.fff" + split[1];
            }

            return format;
        }
    }
}
