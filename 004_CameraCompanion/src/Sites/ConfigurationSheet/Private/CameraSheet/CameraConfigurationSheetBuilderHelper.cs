/*
 * Turns one camera's configuration data into the short display strings of its row on the
 * configuration sheet. Every method is a stateless static converter: it reads one part of
 * CameraConfigurationData or a status value and returns localized resource text, a formatted
 * number, or an empty string when there is nothing to show. GetStorageText uses the private
 * helpers to name the slot on devices with several SD card slots. Missing storage gives empty or
 * "no storage" text rather than an error, while GetDetector throws for recording types it does not
 * map.
 */
using System;
using System.Linq;
using System.Text;
using ByteSizeLib;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Https;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Private.Configuration;
using CameraCompanion.Media.Audio.Configuration;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.CameraSheet
{
    internal static class CameraConfigurationSheetBuilderHelper
    {
        private const string Separator = ", ";
        /// <summary>
        /// Shown in place of a GUID host label by GetAddress.
        /// </summary>
        private const string AxisCamGuidAbbreviation = "..";
        /// <summary>
        /// Slot count at which local storage is labeled simply as the SD card, with no slot number.
        /// </summary>
        private const int OneSDCard = 1;
        /// <summary>
        /// Slot index shown when a disk id contains no digit.
        /// </summary>
        private const string DefaultSdCardIndex = "1";

        /// <summary>
        /// cameraAddress must not be null. Only a first dot-separated label that parses as a GUID
        /// is shortened, e.g. "&lt;guid&gt;.host" on port 8080 becomes "...host:8080". Replace
        /// swaps every occurrence of that label's text, not just the first.
        /// </summary>
        internal static string GetAddress(string cameraAddress, int port)
        {
            var address = cameraAddress;
            var parts = address.Split('.');
            if (Guid.TryParse(parts[0], out _))
            {
                address = address.Replace(parts[0], AxisCamGuidAbbreviation);
            }

            // Port 80 is omitted; any other port is appended after a colon.
            return port != 80 ? "{0}:{1}".FormatUI(address, port) : address;
        }

        /// <summary>
        /// Returns empty when no storage is known. A CleanupMaxAge of 7000 or more shows the
        /// max-days text; below that the count goes into the days text, e.g. 30 shows 30 days.
        /// </summary>
        internal static string GetKeepForText(CameraConfigurationData configurationData)
        {
            var keepForText = string.Empty;
            if (configurationData.CameraStorageData?.Storage != null)
            {
                var days = configurationData.CameraStorageData.Storage.CleanupMaxAge;
                keepForText = days >= 7000
                    ? Properties.Resources.ConfigSheet_MaxDays
                    : string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        Properties.Resources.OldestRecordingHelper_Days, days);
            }

            return keepForText;
        }

        /// <summary>
        /// Order matters: a status other than Ok gives empty text before storage is looked at.
        /// Switch cases match top down, so the single-slot local case must stay above the general
        /// local case.
        /// </summary>
        internal static string GetStorageText(CameraConfigurationData configurationData)
        {
            if (configurationData.Status != ConfigurationStatus.Ok)
            {
                return string.Empty;
            }

            if (configurationData.CameraStorageData?.Storage == null)
            {
                return Properties.Resources.ConfigSheet_NoStorage;
            }

            switch (configurationData.CameraStorageData.Storage)
            {
                case LocalDeviceStorage _ when configurationData.NumberOfSdCardSlotsOnDevice == OneSDCard:
                    return Properties.Resources.ConfigSheet_OneSDCard;
                case LocalDeviceStorage _:
                    return GetMultipleSDCardDeviceDisplayName(configurationData);
                // Only a network share that is not the companion recorder gets the share label;
                // recorder-backed network storage and stream storage both fall through to the
                // recorder label.
                case NetworkDeviceStorage storage when !storage.IsCompanionRecorder:
                    return Properties.Resources.CameraConfiguration_StorageNetworkShare;
                case NetworkDeviceStorage _:
                case StreamStorage _:
                    return Properties.Resources.Storage_ObbeVia_Recorder;
                default:
                    return Properties.Resources.ConfigSheet_NoStorage;
            }
        }

        /// <summary>
        /// Empty when no storage is known; otherwise the text comes from
        /// StorageStatusTextConverter.
        /// </summary>
        internal static string GetStorageStatusText(CameraConfigurationData configurationData)
        {
            if (configurationData.CameraStorageData?.Storage == null)
            {
                return string.Empty;
            }

            return StorageStatusTextConverter.GetStatusText(configurationData.CameraStorageData.Storage);
        }

        /// <summary>
        /// Network storage with no recorder address shows its own share address. Otherwise network
        /// and stream storage show the recorder address, and a null address becomes empty.
        /// </summary>
        internal static string GetStorageAddressText(CameraConfigurationData configurationData)
        {
            if (configurationData.CameraStorageData?.Storage == null)
            {
                return string.Empty;
            }

            switch (configurationData.CameraStorageData.Storage)
            {
                case NetworkDeviceStorage _ when string.IsNullOrWhiteSpace(configurationData.NvrAddress):
                    return ((NetworkDeviceStorage) configurationData.CameraStorageData.Storage).Address ?? string.Empty;
                case NetworkDeviceStorage _:
                case StreamStorage _:
                    return configurationData.NvrAddress ?? string.Empty;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Used space is total minus free, converted to gigabytes and rounded up, while total is
        /// rounded down; e.g. 7.2 GB used of 31.9 GB reads "8 of 31 GB".
        /// </summary>
        internal static string GetUsedStorageText(CameraStorageData cameraStorageData)
        {
            if (cameraStorageData?.Storage == null)
            {
                return string.Empty;
            }

            var usedStorage = (long) Math.Ceiling(ByteSize.FromKiloBytes(cameraStorageData.Storage.TotalSizeInKB - cameraStorageData.Storage.FreeSizeInKB).GigaBytes);

            // When the recorder supports the disk CGI, only the used amount is shown, with no
            // total; both forms are formatted with the invariant culture.
            if (cameraStorageData.NvrSupportsDiskCgi)
            {
                return FormattableString.Invariant($"{usedStorage} GB");
            }

            var totalStorage = (long) Math.Floor(ByteSize.FromKiloBytes(
                cameraStorageData.Storage.TotalSizeInKB).GigaBytes);

            return FormattableString.Invariant($"{usedStorage} of {totalStorage} GB");
        }

        /// <summary>
        /// Unknown and any value not listed produce empty text.
        /// </summary>
        internal static string GetIsIPv6EnabledText(Ipv6Status status)
        {
            switch (status)
            {
                case Ipv6Status.SupportedAndDisabled:
                    return Properties.Resources.ConfigSheet_No;
                case Ipv6Status.SupportedAndEnabled:
                    return Properties.Resources.ConfigSheet_Yes;
                case Ipv6Status.NotSupported:
                    return Properties.Resources.ConfigSheet_NotSupported;
                case Ipv6Status.Unknown:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unknown and any value not listed produce empty text, as for IPv6.
        /// </summary>
        internal static string GetIsHttpsEnabledText(HttpsStatus status)
        {
            switch (status)
            {
                case HttpsStatus.Disabled:
                    return Properties.Resources.ConfigSheet_No;
                case HttpsStatus.Enabled:
                    return Properties.Resources.ConfigSheet_Yes;
                case HttpsStatus.NotSupported:
                    return Properties.Resources.ConfigSheet_NotSupported;
                case HttpsStatus.Unknown:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// An empty sequence returns the always-on text. Otherwise names are joined with the
        /// separator, and the prefix is empty only before the first name, e.g. "Day" and "Night"
        /// give "Day, Night".
        /// </summary>
        internal static string GetActiveSchedules(System.Collections.Generic.IEnumerable<WeeklySchedule> schedules)
        {
            if (!schedules.Any())
            {
                return Properties.Resources.RecordingSettingsSchedules_AlwaysOn;
            }

            var scheduleNames = new StringBuilder();
            var prefix = string.Empty;
            foreach (var schedule in schedules)
            {
                scheduleNames.Append(prefix);
                scheduleNames.Append(schedule.Name);
                prefix = Separator;
            }

            return scheduleNames.ToString();
        }

        /// <summary>
        /// All video motion variants share one detector label; PIR and custom trigger each get
        /// their own. Any other recording type throws ArgumentException, so callers must pass only
        /// motion-type configurations.
        /// </summary>
        internal static string GetDetector(CameraRecordConfiguration cameraRecordConfiguration)
        {
            switch (cameraRecordConfiguration.RecordingType)
            {
                case RecordingType.PirMotion:
                    return Properties.Resources.ConfigSheet_Pir;
                case RecordingType.CustomTrigger:
                    return Properties.Resources.MotionSensitivity_Custom;
                case RecordingType.VideoMotion:
                case RecordingType.Vmd2:
                case RecordingType.Vmd3:
                case RecordingType.Vmd4:
                case RecordingType.VmdUniversal:
                    return Properties.Resources.ConfigSheet_Vmd;
                default:
                    throw new ArgumentException("The specified record configuration doesn't contain a valid motion recording type");
            }
        }

        /// <summary>
        /// Only Enabled produces text; every other status is left blank rather than shown as "No".
        /// </summary>
        internal static string GetAudioStatus(CameraAudioStatus audioStatus)
        {
            return audioStatus == CameraAudioStatus.Enabled ? Properties.Resources.ConfigSheet_Yes : string.Empty;
        }

        /// <summary>
        /// Puts the slot number taken from the disk id into the disk name resource text.
        /// </summary>
        private static string GetMultipleSDCardDeviceDisplayName(CameraConfigurationData configurationData)
        {
            var slotIndex = GetIndexFomVapixDiskId(configurationData.CameraStorageData.Storage.VapixDiskId);
            return Properties.Resources.StorageDialogViewModel_DiskName.FormatUI(slotIndex);
        }

        /// <summary>
        /// Keeps everything from the first ASCII digit to the end, e.g. "disk2" gives "2" and "a1b"
        /// gives "1b"; an id with no digit falls back to "1".
        /// </summary>
        private static string GetIndexFomVapixDiskId(string vapixDiskId)
        {
            var chars = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            var idx = vapixDiskId.IndexOfAny(chars);
            return idx >= 0 ? vapixDiskId.Substring(idx) : DefaultSdCardIndex;
        }
    }
}
