/*
 * Converts NVR configuration and capability data into the display strings used on the
 * configuration sheet. Each static method stands alone. Missing, null or unknown inputs mostly
 * become an empty string so the cell stays blank, and yes, no and status texts come from the
 * localized resources.
 */
using System;
using System.Linq;
using ByteSizeLib;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.NetworkSettings.NetworkAddress;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Properties;
using System.Globalization;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet
{
    internal static class NvrConfigurationSheetBuilderHelper
    {
        internal static string GetModelFullName(NvrConfigurationData configurationData)
        {
            // A null or whitespace-only model name falls back to the generic recorder resource
            // text.
            return string.IsNullOrWhiteSpace(configurationData.ModelFullName) ? Resources.Storage_ObbeVia_Recorder : configurationData.ModelFullName;
        }

        internal static string GetAddress(NvrConfigurationData configurationData, DeviceConnectionInfo connectionInfo)
        {
            // The configured address wins. If it is null or empty, the connection address is used,
            // and the result is empty when connection info is also null.
            return string.IsNullOrEmpty(configurationData.Address)
                ? connectionInfo == null ? string.Empty : connectionInfo.Address
                : configurationData.Address;
        }

        internal static string GetIsIPv6EnabledText(Ipv6Status status)
        {
            switch (status)
            {
                // Unknown and any unlisted status both yield an empty string.
                case Ipv6Status.Unknown: return string.Empty;
                case Ipv6Status.SupportedAndDisabled: return Resources.ConfigSheet_No;
                case Ipv6Status.SupportedAndEnabled: return Resources.ConfigSheet_Yes;
                case Ipv6Status.NotSupported: return Resources.ConfigSheet_NotSupported;

                default: return string.Empty;
            }
        }

        internal static string GetDhcpEnabledText(Ipv4Info ipv4Configuration)
        {
            // A null IPv4 configuration gives an empty string rather than No.
            return ipv4Configuration == null
                ? string.Empty
                : ipv4Configuration.DhcpEnabled
                    ? Resources.ConfigSheet_Yes
                    : Resources.ConfigSheet_No;
        }

        internal static string GetStorageCapacityText(NvrCapabilitiesInfo capabilities)
        {
            if (capabilities == null)
            {
                return string.Empty;
            }

            // Megabytes are converted to terabytes by ByteSizeLib and passed into the resource
            // format string.
            var terabytes = ByteSize.FromMegaBytes(capabilities.StorageCapacityInMB).TeraBytes;
            return Resources.StorageDialog_StorageSizeTB.FormatUI(terabytes);
        }

        internal static string GetNumberOfDevicesText(int numberOfDevices, NvrCapabilitiesInfo capabilities)
        {
            // A count of -1 means unknown. For example, 12 devices with a maximum of 16 gives "12
            // / 16", while -1 or null capabilities give an empty string.
            var numberOfSupportedDevices = numberOfDevices == -1 ? string.Empty : numberOfDevices.ToString(CultureInfo.InvariantCulture);
            var maxAllowedDevices = capabilities?.MaxDevices.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
            return maxAllowedDevices.IsEmpty() || numberOfSupportedDevices.IsEmpty()
                ? string.Empty
                : $"{numberOfSupportedDevices} / {maxAllowedDevices}";
        }

        internal static string GetDateAndTimeText(DateTime? dateTime)
        {
            // DateTime.MinValue is treated as unset like null, and other values use the current
            // culture's format.
            return dateTime == null || dateTime == DateTime.MinValue
                ? string.Empty
                : dateTime.Value.ToString(CultureInfo.CurrentCulture);
        }

        internal static string GetInstalledApplicationsText(NvrConfigurationData nvrConfigurationData)
        {
            // Writes one "name version" line per installed application, and an empty collection
            // gives an empty string.
            return string.Join(Environment.NewLine, nvrConfigurationData.InstalledApplications
                .Select(installedApplication => FormattableString.Invariant($"{installedApplication.NiceName} {installedApplication.Version}")));
        }

        internal static string GetFirmwareVersionText(NvrConfigurationData configurationData)
        {
            // A null firmware version gives an empty string.
            return configurationData.FirmwareVersion?.ToString() ?? string.Empty;
        }

        internal static string GetDiskHealthStatusText(NvrConfigurationData nvrConfigurationData)
        {
            DiskHealthStatus diskHealth = nvrConfigurationData.DiskHealthStatus;
            
            if (diskHealth == null)
            {
                return string.Empty;
            }

            // The flag picks OK or disk error text, which is formatted with the temperature into
            // the status resource using invariant culture.
            var status = diskHealth.DiskStatus
                       ? Resources.ConfigSheet_OK
                       : Resources.ConfigSheet_DiskError;

            return string.Format(CultureInfo.InvariantCulture, Resources.ConfigSheet_DiskStatus, status, diskHealth.Temperature);
        }
    }
}
