/*
 * Splits an NVR's storage capacity, minus a fixed reserve, evenly across its storage segments,
 * capping each segment's share at MaxQuotaSizeMB.
 */
using Axis.Core.Contracts;
using ByteSizeLib;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private
{
    internal static class NvrQuotaCalculator
    {
        public static readonly int MinimumNvrReservedSpaceMB = (int)ByteSize.FromGigaBytes(10).MegaBytes;
        public static readonly int MaxQuotaSizeMB = (int)ByteSize.FromTeraBytes(2).MegaBytes;

        public static int GetQuotaInMB(int storageSegmentCount, int storageCapacityInMB)
        {
            // The capacity must exceed the reserve or the contract check fails, so the subtraction
            // below is always positive.
            Parameter.Requires(storageCapacityInMB > MinimumNvrReservedSpaceMB);

            if (storageSegmentCount == 0)
            {
                return 0;
            }

            // Integer division drops any remainder, and zero segments never reach this line.
            return System.Math.Min((storageCapacityInMB - MinimumNvrReservedSpaceMB) / storageSegmentCount, MaxQuotaSizeMB);
        }
    }
}
