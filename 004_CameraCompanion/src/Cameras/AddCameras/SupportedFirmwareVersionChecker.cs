using System;
using System.Linq;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Tells whether a device's firmware version is supported, and whether it supports HTTPS.
    /// The minimum versions are not given anywhere in the code; the values below are chosen
    /// (recorders: NVR storage needs 6.56, see the Nvr storage client comments).
    /// </summary>
    public static partial class SupportedFirmwareVersionChecker
    {
        private static readonly Version MinimumVersion = new Version(5, 50);
        private static readonly Version MinimumRecorderVersion = new Version(6, 56);
        private static readonly Version MinimumHttpsVersion = new Version(7, 10);

        public static FirmwareVersionStatus IsSupported(string firmwareVersion, ProductType productType)
        {
            return Check(firmwareVersion, productType == ProductType.PritaRo ? MinimumRecorderVersion : MinimumVersion);
        }

        public static FirmwareVersionStatus IsHttpsSupported(string firmwareVersion, ProductType productType)
        {
            var minimum = productType == ProductType.PritaRo && MinimumRecorderVersion > MinimumHttpsVersion
                ? MinimumRecorderVersion
                : MinimumHttpsVersion;
            return Check(firmwareVersion, minimum);
        }

        private static FirmwareVersionStatus Check(string firmwareVersion, Version minimum)
        {
            if (string.IsNullOrWhiteSpace(firmwareVersion))
            {
                return FirmwareVersionStatus.Unknown;
            }

            // Only the leading numeric part counts ("9.80.3_beta" -> 9.80.3); at most four parts.
            var numeric = new string(firmwareVersion.Trim().TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()).TrimEnd('.');
            var parts = numeric.Split('.');
            if (parts.Length == 1)
            {
                numeric += ".0";
            }
            else if (parts.Length > 4)
            {
                numeric = string.Join(".", parts.Take(4));
            }

            if (!Version.TryParse(numeric, out var version))
            {
                return FirmwareVersionStatus.Unparsable;
            }

            return version >= minimum ? FirmwareVersionStatus.Supported : FirmwareVersionStatus.NotSupported;
        }
    }
}
