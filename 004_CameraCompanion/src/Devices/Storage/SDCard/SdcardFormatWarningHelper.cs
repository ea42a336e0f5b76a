/*
 * Decides whether the wizard should warn that an SD card will be formatted. EXT4 cards and
 * unmounted cards never warn. In the overload for storage information, a card in NOT_INITIALIZED
 * or ENCRYPTED status warns only when it holds data beyond the threshold.
 */
using Axis.Vapix.Disks;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Storage.SDCard
{
    public static class SdCardFormatWarningHelper
    {
        /// <summary>
        /// A card whose used bytes are at most this value counts as empty.
        /// </summary>
        private const long EmptySDCardThreshold = 65; // about 65bytes are always used for internal books keeping on sd cards

        public static bool ShouldDisplayFormatWarning(IStorageInformation info)
        {
            // Information that is not SdCardStorageInformation yields a null disk and so returns
            // false.
            var storageInfo = info as SdCardStorageInformation;
            var sdDisk = storageInfo?.SdDisk;

            if(sdDisk == null ||
               sdDisk.FileSystem == DiskFileSystem.EXT4 ||
               sdDisk.Status == DiskStatus.UNMOUNTED)
            {
                return false;
            }

            // The && binds before the ||. Example: a NOT_INITIALIZED card with 60 bytes used gives
            // false || false, so no warning. Any other mounted non-EXT4 status warns regardless of
            // usage.
            return (sdDisk.Status != DiskStatus.NOT_INITIALIZED 
                        && sdDisk.Status != DiskStatus.ENCRYPTED
                    || !IsSdCardEmpty(sdDisk));
        }

        public static bool ShouldDisplayFormatWarning(Disk sdDisk)
        {
            // Unlike the other overload, this one does no emptiness or status check beyond
            // unmounted, so every mounted non-EXT4 card warns.
            Requires(sdDisk.IsSDCard);

            if (sdDisk.FileSystem == DiskFileSystem.EXT4 ||
                sdDisk.Status == DiskStatus.UNMOUNTED)
            {
                return false;
            }


            return true;
        }

        private static bool IsSdCardEmpty(Disk sdDisk)
        {
            // Used space is TotalSize minus FreeSize. Example: 1000 total and 940 free leaves 60
            // used, which is at most 65, so the card counts as empty.
            if ((sdDisk.TotalSize - sdDisk.FreeSize) > EmptySDCardThreshold)
            {
                return false; 
            }

            return true;

        }
    }
}
