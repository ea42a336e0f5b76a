using System;
using System.Linq;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Whether a firmware file may be installed by hand: its callers refuse 12.x files
    /// (FirmwareValidationVersion12NotSupported), so versions from 12 on are not accepted.
    /// </summary>
    public static partial class SupportedFirmwareVersionChecker
    {
        private const int FirstManuallyRefusedMajorVersion = 12;

        public static bool IsManualFirmwareVersionAccepted(string firmwareVersion)
        {
            var major = new string((firmwareVersion ?? string.Empty).Trim().TakeWhile(char.IsDigit).ToArray());
            return int.TryParse(major, out var value) && value < FirstManuallyRefusedMajorVersion;
        }
    }
}
