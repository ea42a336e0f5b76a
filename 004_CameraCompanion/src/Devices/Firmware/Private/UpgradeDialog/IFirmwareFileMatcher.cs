using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// Reads a firmware file and lists the site's cameras and recorders it fits; implemented by FirmwareFileMatcher.
    /// </summary>
    internal interface IFirmwareFileMatcher
    {
        Task<DevicesMatchingFirmwareFileInfo> GetMatchingDevicesAsync(string firmwareFilePath);
    }
}
