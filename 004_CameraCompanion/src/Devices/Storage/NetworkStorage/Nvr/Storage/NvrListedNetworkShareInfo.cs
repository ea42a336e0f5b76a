/*
 * Holds one network share as listed by a recorder, read-only. Path, MAC address and user name must
 * be non-blank, and the description is unchecked. Quota and used size are unsigned megabyte
 * counts, so they cannot be negative.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    public class NvrListedNetworkShareInfo
    {
        public NvrListedNetworkShareInfo(
            string path,
            string mac,
            string userName,
            string description,
            uint quotaSizeMB,
            uint usedSizeMB)
        {
            Parameter.RequiresNotNullOrWhiteSpace(path);
            Parameter.RequiresNotNullOrWhiteSpace(mac);
            Parameter.RequiresNotNullOrWhiteSpace(userName);

            Path = path;
            MacAddress = mac;
            UserName = userName;
            Description = description;
            QuotaSizeMB = quotaSizeMB;
            UsedSizeMB = usedSizeMB;
        }

        public string Path { get; }

        public string MacAddress { get; }

        public string UserName { get; }

        public string Description { get; }

        /// <summary>
        /// The segment filterer treats a quota of 0 as a share with no quota set.
        /// </summary>
        public uint QuotaSizeMB { get; }

        public uint UsedSizeMB { get; }
    }
}
