/*
 * Orders firmware versions and decides whether an upgrade is available. Compare puts null before
 * any version and puts a version that fails IsValidVersion after any valid one. Otherwise it
 * defers to FirmwareVersion.CompareTo. HasNewerFirmware first turns beta builds into plain
 * versions through RemoveBetaTag, so a beta is compared by its numeric part alone.
 */
namespace CameraCompanion.Devices.Firmware
{
    using System.Collections.Generic;
    using Axis.Web.FirmwareLegacy;

    public class FirmwareComparer : Comparer<FirmwareVersion>
    {
        private const string FirmwareBetaVersionTag = "_beta";
        private const string OldFirmwareBetaVersionTag = "beta";
    
        public static FirmwareComparer Instance { get; } = new FirmwareComparer();

        /// <summary>
        /// True only when the current version sorts strictly below the latest. A null current with
        /// a non-null latest counts as newer, while a null latest never does.
        /// </summary>
        public static bool HasNewerFirmware(FirmwareVersion currentFirmwareVersion, FirmwareVersion latestFirmwareVersion) => Instance.Compare(RemoveBetaTag(currentFirmwareVersion), RemoveBetaTag(latestFirmwareVersion)) < 0;

        public override int Compare(FirmwareVersion x, FirmwareVersion y)
        {
            if (x == null)
            {
                return y == null ? 0 : -1;
            }

            if (y == null)
            {
                return 1;
            }

            if (!x.IsValidVersion)
            {
                // Two invalid versions tie, and an invalid x sorts above a valid y.
                return y.IsValidVersion ? 1 : 0;
            }

            if (!y.IsValidVersion)
            {
                return -1;
            }

            return x.CompareTo(y);
        }

        private static FirmwareVersion RemoveBetaTag(FirmwareVersion firmwareVersion)
        {
            if (firmwareVersion == null)
            {
                return null;
            }

            var fwVersion = firmwareVersion.ToString();

            if (fwVersion == null)
            {
                return null;
            }

            string updatedFirmwareVersion;
            if (fwVersion.Contains(FirmwareBetaVersionTag))
            {
                // 9.50.1_beta
                updatedFirmwareVersion = fwVersion.Split(new[] { FirmwareBetaVersionTag }, System.StringSplitOptions.None)[0] + ".0";
            }
            else if (fwVersion.Contains(OldFirmwareBetaVersionTag))
            {
                // 7.21.1beta
                updatedFirmwareVersion = fwVersion.Split(new[] { OldFirmwareBetaVersionTag }, System.StringSplitOptions.None)[0] + ".0";
            }
            else
            {
                // Versions without a beta tag come back as the same instance, unchanged.
                return firmwareVersion;
            }

            return new FirmwareVersion(updatedFirmwareVersion);
        }
    }
}
