using System;
using System.Linq;
using Axis.Vapix.Shares;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    /// <summary>
    /// The companion recorder makes one share per camera, named after the camera's serial number
    /// (\\recorder\SERIAL); a share path is the recorder's when its last part is that serial.
    /// </summary>
    internal class NvrIdentifier : INvrIdentifier
    {
        private const int SerialNumberLength = 12;

        public bool IsCompanionRecorderPath(NetworkShare networkShare, string serialNumber)
        {
            return networkShare != null && IsCompanionRecorderSharePath(networkShare.ShareName, serialNumber);
        }

        public bool IsCompanionRecorderSharePath(string sharePath, string serialNumber)
        {
            return !string.IsNullOrWhiteSpace(serialNumber)
                   && string.Equals(LastPart(sharePath), serialNumber, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Without a camera to compare with, a share counts as the recorder's when its last part
        /// has the form of a serial number (twelve hexadecimal digits).
        /// </summary>
        public bool IsCompanionRecorderShare(NetworkShareInfo networkShareInfo)
        {
            string lastPart = LastPart(networkShareInfo?.Path);
            return lastPart.Length == SerialNumberLength && lastPart.All(Uri.IsHexDigit);
        }

        private static string LastPart(string sharePath)
        {
            return (sharePath ?? string.Empty).Trim().TrimEnd('/', '\\').Split('/', '\\').Last();
        }
    }
}
