/*
 * Builds the full path for a camera's snapshot: a timestamped .jpg file name made from the camera
 * name, placed inside the configured snapshot directory. Reserved characters are stripped from the
 * directory setting, and the directory is created before the path is returned, so the folder
 * exists when a writer later opens the file.
 */
using Axis.Core.Contracts;
using Common.FileSystem;
using Common.Settings;
using CameraCompanion.Cameras;
using System;
using System.Collections.Generic;
using System.IO;

namespace CameraCompanion.Media.Snapshot.Private
{
    class SnapshotFileNamer : ISnapshotFileNamer
    {
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly ITimeSource timeSource;
        private readonly ISnapshotDirectorySetting snapshotDirectorySetting;

        public SnapshotFileNamer(IFileSystemOperations fileSystemOperations, ITimeSource timeSource, ISnapshotDirectorySetting snapshotDirectorySetting)
        {
            this.fileSystemOperations = fileSystemOperations;
            this.timeSource = timeSource;
            this.snapshotDirectorySetting = snapshotDirectorySetting;
        }

        public string CreateSnapshotFilePath(string cameraName, DateTime? snapshotTime = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(cameraName, nameof(cameraName));

            // When no time is passed, the current local time from the time source is used, so a
            // caller can name a file for an earlier capture or for now.
            string fileName = fileSystemOperations.GetTimestampedFileName(cameraName, snapshotTime ?? timeSource.GetLocalTime(), ".jpg", null, true );
            string directoryPath = CleanPathName(snapshotDirectorySetting.Value);

            fileSystemOperations.CreateDirectoryIfNotExists(directoryPath);

            return Path.Combine(directoryPath, fileName);
        }

        /// <summary>
        /// Removes every character in the platform's invalid path list, plus '*' and '?', wherever
        /// they appear; for example "D:\Shots?*" becomes "D:\Shots". Colons and backslashes are not
        /// in the list and are kept.
        /// </summary>
        private static string CleanPathName(string directoryPath)
        {
            List<char> reservedCharacters = new List<char>(Path.GetInvalidPathChars());

            char[] additionalReservedCharacters = { '*', '?' };

            reservedCharacters.AddRange(additionalReservedCharacters);

            foreach (char reservedChar in reservedCharacters)
            {
                directoryPath = directoryPath.Replace(reservedChar.ToString(), string.Empty);
            }

            return directoryPath;
        }
    }
}
