/*
 * Describes a network share disk as usable storage. The constructor checks its inputs, keeps the
 * disk's id, and sets the display text to a recorder resource string when the share belongs to a
 * recorder, or to the share path otherwise.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Disks;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage.NetworkStorage
{
    internal class InheritNetworkShareStorageInformation : UsableStorageInformation
    {
        public InheritNetworkShareStorageInformation(string networkSharePath, Disk networkShareDisk, string serialNumber, bool isNvrShare)
        {
            Parameter.RequiresNotNull(networkSharePath);
            Parameter.RequiresNotNull(networkShareDisk);
            Parameter.Requires(networkShareDisk.IsNetworkShare);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            this.DiskId = networkShareDisk.Id;
            // The constructor already requires IsNetworkShare, so only isNvrShare decides which
            // text is shown.
            StoragePresentationText = networkShareDisk.IsNetworkShare & isNvrShare
                ? Resources.Storage_ObbeVia_Recorder
                : networkSharePath;
        }

        public override string DiskId { get; }
        public override string StoragePresentationText { get; }
    }
}
