using System;
using System.Linq;
using Axis.Vapix.Shares;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    /// <summary>
    /// The companion recorder makes one share per camera, named after the camera's serial number
    /// (\\recorder\SERIAL) with a user of the same name; a share path ending in the serial is one of
    /// its shares.
    /// </summary>
    internal class NvrIdentifier : INvrIdentifier
    {
        public bool IsCompanionRecorderPath(NetworkShare networkShare, string serialNumber)
        {
            return networkShare != null && IsCompanionRecorderSharePath(networkShare.ShareName, serialNumber);
        }

        public bool IsCompanionRecorderSharePath(string sharePath, string serialNumber)
        {
            return !string.IsNullOrWhiteSpace(serialNumber)
                   && string.Equals(LastSegment(sharePath), serialNumber, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsCompanionRecorderShare(NetworkShareInfo networkShareInfo)
        {
            return networkShareInfo?.UserName != null
                   && IsCompanionRecorderSharePath(networkShareInfo.Path, networkShareInfo.UserName);
        }

        private static string LastSegment(string sharePath)
        {
            return sharePath?.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
        }
    }
}
