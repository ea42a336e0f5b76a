/*
 * Maps a model and firmware version to a file in a fixed folder under the system temp path, and
 * performs the file work on it through IFileSystemOperations. A file is named model-version.bin,
 * with characters that are invalid in file names in the model, and the dots in the version,
 * replaced by underscores. Downloads write a .part file until it is renamed. Cleanup runs on the
 * thread pool: it deletes partial files and model files whose parsed version is lower than the
 * latest, and logs instead of throwing when parsing or deletion fails.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Web.FirmwareLegacy;
using Common.FileSystem;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal class FirmwareFileOperations : IFirmwareFileOperations
    {
        /// <summary>
        /// Public so the download manager can build the temporary name from the final path.
        /// </summary>
        public const string PartSuffix = ".part";
        private const string FirmwareTempSubDir = "ACC Firmware files";
        private const string FirmwareExtension = ".bin";
        private const string Dash = "-";
        private const char Separator = '_';
        private const char Dot = '.';

        private readonly IFileSystemOperations fileSystemOperations;

        public FirmwareFileOperations(IFileSystemOperations fileSystemOperations)
        {
            this.fileSystemOperations = fileSystemOperations;
        }

        /// <summary>
        /// The work runs through Task.Run, so the caller's thread never does the directory scan or
        /// deletions.
        /// </summary>
        public Task RemoveInvalidAndOldFilesAsync(string modelName,
                                                  FirmwareVersion latestVersion)
        {
            Parameter.RequiresNotNullOrWhiteSpace(modelName);
            Parameter.RequiresNotNull(latestVersion);

            return Task.Run(() => RemoveFiles(modelName, latestVersion));
        }

        public Task RemoveFileAsync(string modelName, FirmwareVersion version)
        {
            Parameter.RequiresNotNullOrWhiteSpace(modelName);
            Parameter.RequiresNotNull(version);

            return Task.Run(() => RemoveFile(modelName, version));
        }

        public string GetFirmwarePath(FirmwareInfo firmwareInfo, string modelName)
        {
            Parameter.RequiresNotNull(firmwareInfo);
            Parameter.RequiresNotNullOrWhiteSpace(modelName);
            // With model P3245-LV and version text 10.12.1 this gives P3245-LV-10_12_1.bin inside
            // the ACC Firmware files folder of the temp path.
            var firmwarePath = Path.Combine(GetFirmwareTempDir(), GetFileName(modelName, firmwareInfo.Version));
            // The folder is created as a side effect, so later creates and renames on the returned
            // path find it.
            CreateTempDirectory();
            return firmwarePath;
        }

        public Stream CreateFirmwareFile(string firmwarePath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(firmwarePath);
            CreateTempDirectory();
            // FileMode.Create truncates an existing file, so a part file left over from an earlier
            // attempt is overwritten.
            return fileSystemOperations.OpenFile(firmwarePath, FileMode.Create);
        }

        public Stream OpenFirmwareFile(string firmwarePath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(firmwarePath);
            return fileSystemOperations.OpenFile(firmwarePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public bool FirmwareExists(string firmwarePath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(firmwarePath);
            return fileSystemOperations.FileExists(firmwarePath);
        }

        public Task<bool> RenameFirmwareFileAsync(string firmwarePath, string newName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(firmwarePath);
            Parameter.RequiresNotNullOrWhiteSpace(newName);
            return fileSystemOperations.RenameFileAsync(firmwarePath, newName);
        }

        private void RemoveFiles(string modelName,
                                 FirmwareVersion latestVersion)
        {
            var firmwareTempDir = GetFirmwareTempDir();
            if (fileSystemOperations.DirectoryExists(firmwareTempDir))
            {
                // The pattern *.bin* matches both finished .bin files and .bin.part leftovers.
                var files = fileSystemOperations.EnumerateFiles(firmwareTempDir, $"*{FirmwareExtension}*");
                // The match is a substring test on the full path, so a model name that is
                // contained in another model's name also selects that model's files.
                foreach (var file in files.Where(f => f.Contains(modelName)))
                {
                    // Part files are deleted whatever version they hold.
                    if (file.Contains(PartSuffix))
                    {
                        RemovePartlyDownloadedFile(file);
                    }
                    else
                    {
                        RemoveOldFirmwareFiles(modelName, latestVersion, file);
                    }
                }
            }
        }

        private void RemoveFile(string modelName, FirmwareVersion version)
        {
            var filePath = Path.Combine(GetFirmwareTempDir(), GetFileName(modelName, version));
            if (!fileSystemOperations.DeleteFile(filePath))
            {
                Log.Warn("Failed to remove firmware file: {0}", filePath);
            }
        }

        private void RemoveOldFirmwareFiles(string modelName,
                                            FirmwareVersion latestVersion,
                                            string fileName)
        {
            // If parsing throws ArgumentOutOfRangeException or FormatException, the file is kept
            // and only a warning is logged.
            try
            {
                // Reverses GetFileName: P3245-LV-10_12_1.bin becomes P3245-LV-10_12_1, then
                // 10_12_1 once the model prefix is removed, then 10.12.1.
                var pureFileVersion = Path.GetFileNameWithoutExtension(fileName)
                                          ?.Replace($"{modelName}{Dash}", string.Empty)
                                          .Replace(Separator, Dot);
                var currentVersion = new FirmwareVersion(pureFileVersion);
                // Only strictly older versions are deleted, so the file for latestVersion itself
                // stays.
                if (currentVersion < latestVersion)
                {
                    if (!fileSystemOperations.DeleteFile(fileName))
                    {
                        Log.Warn("Failed to remove firmware file: {0}", fileName);
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                Log.Warn("Firmware file name is not valid: {0}", fileName);
            }
            catch (FormatException)
            {
                Log.Warn("Firmware file name is not valid: {0}", fileName);
            }
        }

        private void RemovePartlyDownloadedFile(string fileName)
        {
            if (!fileSystemOperations.DeleteFile(fileName))
            {
                Log.Warn("Failed to remove firmware file: {0}", fileName);
            }
        }

        private static string GetFirmwareTempDir()
        {
            return Path.Combine(Path.GetTempPath(), FirmwareTempSubDir);
        }

        private static string GetFileName(string modelName, FirmwareVersion version)
        {
            var fileNameBuilder = new StringBuilder();
            fileNameBuilder.Append(GetValidFileNameString(modelName));
            fileNameBuilder.Append(Dash);
            fileNameBuilder.Append(version.ToString().Replace(Dot, Separator));
            fileNameBuilder.Append(FirmwareExtension);
            return fileNameBuilder.ToString();
        }

        private static string GetValidFileNameString(string fileName)
        {
            // Splits on every invalid file-name character and rejoins with underscores, so A/B
            // becomes A_B; the characters themselves are dropped.
            return string.Join(Separator.ToString(), fileName.Split(Path.GetInvalidFileNameChars()));
        }

        private void CreateTempDirectory()
        {
            fileSystemOperations.CreateDirectoryIfNotExists(GetFirmwareTempDir());
        }
    }
}
