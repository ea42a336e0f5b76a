/*
 * Declares file handling for firmware kept per model name. It covers building a path from firmware
 * info, checking, creating, opening and renaming files at a path, and asynchronously removing one
 * version or pruning old files.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
    using System.IO;
    using System.Threading.Tasks;

    using Axis.Web.FirmwareLegacy;

    internal interface IFirmwareFileOperations
    {
        Task RemoveInvalidAndOldFilesAsync(string modelName, FirmwareVersion latestVersion);

        Task RemoveFileAsync(string modelName, FirmwareVersion version);

        string GetFirmwarePath(FirmwareInfo firmwareInfo, string modelName);

        Stream CreateFirmwareFile(string firmwarePath);

        Stream OpenFirmwareFile(string firmwarePath);

        bool FirmwareExists(string firmwarePath);

        Task<bool> RenameFirmwareFileAsync(string firmwarePath, string newName);
    }
}
