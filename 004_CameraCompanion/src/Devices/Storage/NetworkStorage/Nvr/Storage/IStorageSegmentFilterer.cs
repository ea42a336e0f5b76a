/*
 * Filters recorder storage into existing and new segments under a quota given in megabytes, once
 * for network shares and once for storage volumes. The volume filters also take StorageLimit
 * entries. Each method returns a sequence of the same element type it was given.
 */
using System.Collections.Generic;
using Axis.Vapix.Recordings.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    public interface IStorageSegmentFilterer
    {
        IEnumerable<NvrListedNetworkShareInfo> GetExistingNetworkShares(IEnumerable<NvrListedNetworkShareInfo> networkShares, int quotaInMB);

        IEnumerable<NvrListedNetworkShareInfo> GetNewNetworkShares(IEnumerable<NvrListedNetworkShareInfo> networkShares, int quotaInMB);

        IEnumerable<NvrStorageVolumeInfo> GetExistingStorageVolumes(IEnumerable<NvrStorageVolumeInfo> storageVolumes, IEnumerable<StorageLimit> storageLimits, int quotaInMB);

        IEnumerable<NvrStorageVolumeInfo> GetNewStorageVolumes(IEnumerable<NvrStorageVolumeInfo> storageVolumes, IEnumerable<StorageLimit> storageLimits, int quotaInMB);

    }
}
