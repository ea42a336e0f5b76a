/*
 * Picks out recorder network shares and storage volumes whose quota differs from a wanted megabyte
 * value. Existing ones already carry a nonzero quota, and new ones have none. A volume takes its
 * quota from the storage limit whose DiskId equals its StorageId, converted from kilobytes to
 * whole megabytes; shares use their listed quota directly.
 */
using Axis.Vapix.Recordings.Storage;
using ByteSizeLib;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private
{
    internal class StorageSegmentFilterer : IStorageSegmentFilterer
    {
        public IEnumerable<NvrListedNetworkShareInfo> GetExistingNetworkShares(
            IEnumerable<NvrListedNetworkShareInfo> networkShares,
            int quotaInMB)
        {
            return GetExistingNetworkSharesWithWrongQuota(networkShares, quotaInMB);
        }

        public IEnumerable<NvrListedNetworkShareInfo> GetNewNetworkShares(
            IEnumerable<NvrListedNetworkShareInfo> networkShares,
            int quotaInMB)
        {
            return GetNewNetworkSharesWithWrongQuota(networkShares, quotaInMB);
        }

        public IEnumerable<NvrStorageVolumeInfo> GetExistingStorageVolumes(
            IEnumerable<NvrStorageVolumeInfo> storageVolumes,
            IEnumerable<StorageLimit> storageLimits,
            int quotaInMB)
        {
            return GetStorageVolumesThatNeedUpdate(
                storageVolumes,
                storageLimits,
                limit =>
                {
                    var limitInMB = GetLimitInMB(limit);

                    // Example with quotaInMB 1024: a 512 MB limit is returned, a 1024 MB limit is
                    // not, and a 0 MB limit goes to the new set instead.
                    var hasSetLimit = limitInMB > 0;
                    var hasIncorrectLimit = limitInMB != quotaInMB;
                    return hasSetLimit && hasIncorrectLimit;
                });
        }

        public IEnumerable<NvrStorageVolumeInfo> GetNewStorageVolumes(
            IEnumerable<NvrStorageVolumeInfo> storageVolumes,
            IEnumerable<StorageLimit> storageLimits,
            int quotaInMB)
        {
            return GetStorageVolumesThatNeedUpdate(
                storageVolumes,
                storageLimits,
                limit =>
                {
                    long limitInMB = GetLimitInMB(limit);

                    // A zero limit is returned whenever quotaInMB is nonzero; with quotaInMB 0,
                    // nothing counts as new.
                    var hasNoLimit = limitInMB == 0;
                    var hasIncorrectLimit = limitInMB != quotaInMB;
                    return hasNoLimit && hasIncorrectLimit;
                });
        }

        private static IEnumerable<NvrStorageVolumeInfo> GetStorageVolumesThatNeedUpdate(
            IEnumerable<NvrStorageVolumeInfo> storageVolumes,
            IEnumerable<StorageLimit> storageLimits,
            Func<StorageLimit, bool> storageVolumeNeedsUpdateFunc)
        {
            var result = new List<NvrStorageVolumeInfo>();

            foreach (var volume in storageVolumes)
            {
                // SingleOrDefault throws if two limits share the volume's id, and a volume without
                // a matching limit is left out of both sets.
                var limit = storageLimits.SingleOrDefault(l => l.DiskId == volume.StorageId);
                if (limit != null && storageVolumeNeedsUpdateFunc(limit))
                {
                    result.Add(volume);
                }
            }

            return result;
        }

        private static long GetLimitInMB(StorageLimit limit)
        {
            // Rounding up stops a fractional size from matching a smaller quota: 2047.3 MB becomes
            // 2048, which differs from a quota of 2047.
            return (long)Math.Ceiling(ByteSize.FromKiloBytes(limit.Size).MegaBytes);
        }

        private static IEnumerable<NvrListedNetworkShareInfo> GetExistingNetworkSharesWithWrongQuota(
            IEnumerable<NvrListedNetworkShareInfo> networkShares,
            int quotaInMB)
        {
            // The uint quota and the int argument compare as long, so a negative quotaInMB never
            // matches and every nonzero share quota is returned. Where is lazy here, unlike the
            // list built for volumes.
            return networkShares.Where(n => n.QuotaSizeMB != quotaInMB && n.QuotaSizeMB != 0);
        }

        private static IEnumerable<NvrListedNetworkShareInfo> GetNewNetworkSharesWithWrongQuota(
            IEnumerable<NvrListedNetworkShareInfo> networkShares,
            int quotaInMB)
        {
            return networkShares.Where(n => n.QuotaSizeMB != quotaInMB && n.QuotaSizeMB == 0);
        }
    }
}
