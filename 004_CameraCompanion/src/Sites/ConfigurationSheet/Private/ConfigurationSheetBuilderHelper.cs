/*
 * Formats camera and NVR configuration data into the short localized strings shown in
 * configuration sheet cells. Each method is a stateless formatter over one piece of data. Most
 * fall back to empty text or an Unknown label when data is missing or its status is not usable.
 * Sizes are converted with fixed binary dividers and formatted with the invariant culture. The
 * constants hold the shared default port, separator, abbreviation and dividers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Axis.Vapix.Disks;
using Axis.Vapix.Nvr.DateAndTime;
using Axis.Vapix.Nvr.Ipv4;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage.Private.Configuration;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Languages.Private;
using CameraCompanion.Media.Audio.Configuration;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Schedules;
using Resources = CameraCompanion.Properties.Resources;
using NvrIpv6Status = Axis.Vapix.Nvr.Ipv6.NvrIpv6Status;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal static class ConfigurationSheetBuilderHelper
    {
        /// <summary>
        /// An address using this port is shown without a port; any other port is appended after a
        /// colon.
        /// </summary>
        private const int DefaultPort = 80;

        private const string Separator = ", ";

        /// <summary>
        /// Text that replaces a leading GUID label so that long generated host names stay short in
        /// the sheet.
        /// </summary>
        private const string AxisCamGuidAbbrevation = "..";

        /// <summary>
        /// A device with exactly this many SD card slots is shown with the single-card label
        /// instead of a numbered disk name.
        /// </summary>
        private const int OneSDCard = 1;

        /// <summary>
        /// 1048576 is 1024 × 1024, so dividing a size in kilobytes by it gives gigabytes.
        /// </summary>
        private const int KbToGbDivider = 1048576;

        /// <summary>
        /// The same 1024 × 1024 factor as a double, so megabytes become fractional terabytes.
        /// </summary>
        private const double MbToTbDivider = 1048576.0;

        /// <summary>
        /// If the first dot-separated label parses as a GUID, it is replaced by two dots, and a
        /// port other than 80 is appended. Example: G.rest with G a GUID and port 8080 becomes
        /// ...rest:8080, with three dots because the original dot is kept.
        /// </summary>
        internal static string GetAddress(string cameraAddress, int port)
        {
            Guid temp;

            var updatedCameraAddress = cameraAddress;
            var splittedAddress = cameraAddress.Split('.');

            if (Guid.TryParse(splittedAddress[0], out temp))
            {
                // Replace swaps every occurrence of the GUID text in the address, not only the
                // leading one.
                updatedCameraAddress = updatedCameraAddress.Replace(splittedAddress[0], AxisCamGuidAbbrevation);
            }

            if (port != DefaultPort)
            {
                return "{0}:{1}".FormatUI(updatedCameraAddress, port);
            }

            return updatedCameraAddress;
        }

        /// <summary>
        /// Returns the disk cleanup max age as a number of days, or the max-days label when it is
        /// 7000 or more. Example: 30 fills the days resource with 30, and 7000 yields the max-days
        /// text. Returns empty text when the camera has no storage or no max age is set.
        /// </summary>
        internal static string GetKeepForText(CameraConfigurationData configurationData)
        {
            var keepFor = string.Empty;

            var hasStorage = configurationData.StorageStatus != StorageStatus.NoStorage;

            if (hasStorage && configurationData.StorageConfiguration.CleanUpMaxAgeForDisk.HasValue)
            {
                keepFor = configurationData.StorageConfiguration.CleanUpMaxAgeForDisk.Value >= 7000
                    ? Resources.ConfigSheet_MaxDays
                    : string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.OldestRecordingHelper_Days,
                        configurationData.StorageConfiguration.CleanUpMaxAgeForDisk);
            }

            return keepFor;
        }

        /// <summary>
        /// Gives text only for configurations whose status is Ok. An SD card device with a slot
        /// count other than one gets a numbered disk name. A network share is labelled as reached
        /// through a recorder when NVR info is present. Any unlisted storage status maps to the
        /// error label.
        /// </summary>
        internal static string GetStorageText(CameraConfigurationData configurationData)
        {
            if (configurationData.Status != ConfigurationStatus.Ok)
            {
                return string.Empty;
            }

            switch (configurationData.StorageStatus)
            {
                case StorageStatus.SDCard:
                    return configurationData.NumberOfSdCardSlotsOnDevice != OneSDCard
                        ? GetMultipleSDCardDeviceDisplayName(configurationData)
                        : Resources.ConfigSheet_OneSDCard;
                case StorageStatus.NetworkShare:
                    return configurationData.NvrInfo == null
                        ? Resources.CameraConfiguration_StorageNetworkShare
                        : Resources.Storage_ObbeVia_Recorder;
                case StorageStatus.NoStorage:
                    return Resources.ConfigSheet_NoStorage;
                default:
                    return Resources.ConfigSheet_StorageError;
            }
        }

        /// <summary>
        /// Empty text when no storage configuration was read; otherwise the shared status converter
        /// decides the text.
        /// </summary>
        internal static string GetStorageStatusText(CameraConfigurationData configurationData)
        {
            if (configurationData.StorageConfiguration == null)
            {
                return string.Empty;
            }

            return StorageStatusTextConverter.GetStatusText(configurationData.StorageConfiguration);
        }

        /// <summary>
        /// Only network share storage has an address. Without NVR info, the share address comes
        /// from the storage configuration. An inaccessible NVR supplies its stored address and an
        /// accessible one its network share address. NVR info of any other type, and every missing
        /// value, gives empty text.
        /// </summary>
        internal static string GetStorageAddressText(CameraConfigurationData configurationData)
        {
            if (configurationData.StorageStatus != StorageStatus.NetworkShare)
            {
                return string.Empty;
            }

            if (configurationData.NvrInfo == null)
            {
                return configurationData.StorageConfiguration?.NetworkShare?.Address ?? string.Empty;
            }

            var info = configurationData.NvrInfo as InaccessibleNvrInfo;

            if (info != null)
            {
                return info.Address ?? string.Empty;
            }

            var accessibleInfo = configurationData.NvrInfo as AccessibleDeviceNvrInfo;

            return accessibleInfo?.NetworkShare?.Address ?? string.Empty;
        }

        /// <summary>
        /// Shows used and total size as 'used / total GB', with used computed as total minus free.
        /// Example: total 2097152 and free 1048576 give '1 / 2 GB'. A null disk gives empty text.
        /// </summary>
        internal static string GetStorageQuotaText(Disk disk)
        {
            if (disk == null)
            {
                return string.Empty;
            }

            var totalSizeMB = disk.TotalSize / KbToGbDivider;
            var usedSizeMB = (disk.TotalSize - disk.FreeSize) / KbToGbDivider;

            return FormattableString.Invariant($"{usedSizeMB} / {totalSizeMB} GB");
        }

        /// <summary>
        /// Maps the camera IPv6 status to Unknown, No, Yes or Not supported; a value outside these
        /// members gives empty text.
        /// </summary>
        internal static string GetIsIPv6EnabledText(Ipv6Status status)
        {
            switch (status)
            {
                case Ipv6Status.Unknown:
                    return Resources.ConfigSheet_Unknown;
                case Ipv6Status.SupportedAndDisabled:
                    return Resources.ConfigSheet_No;
                case Ipv6Status.SupportedAndEnabled:
                    return Resources.ConfigSheet_Yes;
                case Ipv6Status.NotSupported:
                    return Resources.ConfigSheet_NotSupported;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The same mapping for the NVR's own IPv6 enum, whose members are named Disabled and
        /// Enabled.
        /// </summary>
        internal static string GetIsIPv6EnabledText(NvrIpv6Status status)
        {
            switch (status)
            {
                case NvrIpv6Status.Unknown:
                    return Resources.ConfigSheet_Unknown;
                case NvrIpv6Status.Disabled:
                    return Resources.ConfigSheet_No;
                case NvrIpv6Status.Enabled:
                    return Resources.ConfigSheet_Yes;
                case NvrIpv6Status.NotSupported:
                    return Resources.ConfigSheet_NotSupported;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unknown when no IPv4 configuration was read; otherwise Yes or No from its DHCP flag.
        /// </summary>
        internal static string GetDhcpEnabledText(Ipv4Configuration ipv4Configuration)
        {
            return
                ipv4Configuration != null
                    ? ipv4Configuration.DhcpEnabled
                          ? Resources.ConfigSheet_Yes
                          : Resources.ConfigSheet_No
                    : Resources.ConfigSheet_Unknown;
        }

        /// <summary>
        /// Divides the capacity in megabytes as a double, so 2097152 MB becomes 2 TB, and fills the
        /// size resource with it. Returns Unknown without capabilities.
        /// </summary>
        internal static string GetStorageCapacityText(NvrCapabilitiesInfo capabilities)
        {
            if (capabilities == null)
            {
                return Resources.ConfigSheet_Unknown;
            }

            double capacityInTB = capabilities.StorageCapacityInMB / MbToTbDivider;

            return Resources.StorageDialog_StorageSizeTB.FormatUI(capacityInTB);
        }

        /// <summary>
        /// Builds 'current / max' text. A current count of -1 means unknown, and missing
        /// capabilities make the maximum unknown. Example: 3 shares with MaxDevices 8 give '3 / 8'.
        /// </summary>
        internal static string GetNumberOfSharesText(int numberOfShares, NvrCapabilitiesInfo capabilities)
        {
            var currentNumberOfShares = numberOfShares == -1
                ? Resources.ConfigSheet_Unknown
                : numberOfShares.ToString(CultureInfo.InvariantCulture);

            var maxNumberOfShares = capabilities != null
                ? capabilities.MaxDevices.ToString(CultureInfo.InvariantCulture)
                : null;

            maxNumberOfShares = maxNumberOfShares ?? Resources.ConfigSheet_Unknown;

            return FormattableString.Invariant($"{currentNumberOfShares} / {maxNumberOfShares}");
        }

        /// <summary>
        /// Lists the serial numbers of directly connected devices, one per line. It expects
        /// accessible NVR info to be present, since that object is read without a null check.
        /// </summary>
        internal static string GetConnectedCamerasText(NvrConfigurationData configurationData)
        {
            return string.Join(Environment.NewLine, configurationData.AccessibleDeviceNvrInfo.DirectlyConnectedDevices.Select(device => device.SerialNumber));
        }

        /// <summary>
        /// Formats the NVR clock with the current culture, or returns Unknown when no date and time
        /// info was read.
        /// </summary>
        internal static string GetDateAndTimeText(Axis.Vapix.Nvr.DateAndTime.NvrDateAndTime dateAndTimeInfo)
        {
            return
                dateAndTimeInfo?.DateTime.ToString(CultureInfo.CurrentCulture)
                ?? Resources.ConfigSheet_Unknown;
        }

        /// <summary>
        /// No schedules means recording is always on. Otherwise the names are joined, with the
        /// separator written before every name except the first: schedules A and B give 'A, B'.
        /// </summary>
        internal static string GetActiveSchedules(IEnumerable<WeeklySchedule> schedules)
        {
            if (!schedules.Any())
            {
                return Resources.RecordingSettingsSchedules_AlwaysOn;
            }

            var stringBuilder = new StringBuilder();
            const string SchedulInitialList = "";
            var lineEnding = SchedulInitialList;

            foreach (var schedule in schedules)
            {
                stringBuilder.Append(lineEnding);
                stringBuilder.Append(schedule.Name);
                lineEnding = Separator;
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Names the motion detector for a recording type; the three video motion types share one
        /// label. Any other type throws ArgumentException, so call this only with a
        /// motion-triggered configuration.
        /// </summary>
        internal static string GetDetector(CameraRecordConfiguration cameraRecordConfiguration)
        {
            switch (cameraRecordConfiguration.RecordingType)
            {
                case RecordingType.PirMotion:
                    return Resources.ConfigSheet_Pir;
                case RecordingType.CustomTrigger:
                    return Resources.MotionSensitivity_Custom;
                case RecordingType.VideoMotion:
                case RecordingType.Vmd2:
                case RecordingType.Vmd3:
                    return Resources.ConfigSheet_Vmd;
                default:
                    throw new ArgumentException("The specified record configuration doesn't contain a valid motion recording type");
            }
        }

        /// <summary>
        /// Yes only when audio is enabled; every other status leaves the cell empty rather than
        /// showing No.
        /// </summary>
        internal static string GetAudioStatus(CameraAudioStatus audioStatus)
        {
            if (audioStatus != CameraAudioStatus.Enabled)
            {
                return string.Empty;
            }

            return Resources.ConfigSheet_Yes;
        }

        /// <summary>
        /// Fills the disk name resource with the card's id suffix, using 1 when the suffix is null
        /// or empty.
        /// </summary>
        private static string GetMultipleSDCardDeviceDisplayName(CameraConfigurationData configurationData)
        {
            var sdCardIdSuffix = configurationData.StorageConfiguration.Disk.SDCardIdSuffix;
            sdCardIdSuffix = string.IsNullOrEmpty(sdCardIdSuffix) ? "1" : sdCardIdSuffix;

            return Resources.StorageDialogViewModel_DiskName.FormatUI(sdCardIdSuffix);
        }
    }
}
