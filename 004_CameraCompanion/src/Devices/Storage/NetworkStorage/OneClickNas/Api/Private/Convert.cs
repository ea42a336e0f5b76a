/*
 * Converts a quota from megabytes to gigabytes, rounding up.
 */
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api.Private
{
    internal class Convert
    {
        public static int MbToGb(int quotaMB)
        {
            // Zero and negative quotas come back unchanged; 1500 becomes 1.46, rounded up to 2.
            if (quotaMB <= 0)
            {
                return quotaMB;
            }
            return (int)Math.Ceiling(quotaMB / 1024.0);
        }
    }
}
