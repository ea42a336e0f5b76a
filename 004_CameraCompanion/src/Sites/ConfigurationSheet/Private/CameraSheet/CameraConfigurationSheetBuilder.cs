/*
 * Builds the data for one camera's configuration sheet: an image plus four groups of text cells
 * (camera, storage, motion recording, continuous recording) taken from a CameraConfigurationData.
 * BuildCameraSheetDataAsync picks the image, using the camera snapshot when a stream is present
 * and otherwise a bundled PNG chosen by status. It then calls the four group builders in a fixed
 * order and adds their results. Only the camera group awaits anything: it looks up address and
 * port in the injected connection-info cache by serial number. Absent or disabled recording
 * configurations produce groups of blank cells, so each group keeps the same cell count in every
 * case.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.CameraSheet
{
    internal class CameraConfigurationSheetBuilder : ICameraConfigurationSheetBuilder
    {
        /// <summary>
        /// Resource path pattern into the executing assembly's light-theme resources, where {0} is
        /// the image name without extension. For example, "NoContact" ends in
        /// "/Themes/Light/Resources/NoContact.png".
        /// </summary>
        private static readonly string PngImagePathFormat = "/" + Assembly.GetExecutingAssembly().GetName().Name + ";Component/Themes/Light/Resources/{0}.png";
        private static readonly string ConfigurationSheetNoContactPath = PngImagePathFormat.FormatInvariant("NoContact");
        private static readonly string ConfigurationSheetInvalidCredentialsPath = PngImagePathFormat.FormatInvariant("InvalidCredentials");
        private static readonly string ConfigurationSheetErrorPath = PngImagePathFormat.FormatInvariant("Error");

        /// <summary>
        /// Queried once per sheet, by camera serial number, while the camera group is built.
        /// </summary>
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public CameraConfigurationSheetBuilder(IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public async Task<CameraSheetData> BuildCameraSheetDataAsync(CameraConfigurationData configurationData)
        {
            // The Bitmap is decoded from the camera's snapshot stream. The variable stays null
            // when no stream was supplied, which triggers the fallback image below.
            var cameraSnapShotStream = configurationData.SnapshotStream != null ? new Bitmap(configurationData.SnapshotStream) : null;

            CameraSheetData newCameraSheetData;
            if(cameraSnapShotStream is null)
            {
                // The fallback image follows the status. Any status other than NoContact or
                // InvalidCredentials, Ok included, gets the error image.
                if (configurationData.Status == ConfigurationStatus.NoContact)
                {
                    cameraSnapShotStream = new Bitmap(ImageStreamService.GetImageStream(ConfigurationSheetNoContactPath));
                }
                else if (configurationData.Status == ConfigurationStatus.InvalidCredentials)
                {
                    cameraSnapShotStream = new Bitmap(ImageStreamService.GetImageStream(ConfigurationSheetInvalidCredentialsPath));
                }
                else
                {
                    cameraSnapShotStream = new Bitmap(ImageStreamService.GetImageStream(ConfigurationSheetErrorPath));
                }
            }

            newCameraSheetData = new CameraSheetData(cameraSnapShotStream);

            // The order of these Add calls sets the group order on the sheet. The camera group is
            // awaited first, so the other groups are built only after the cache lookup completes.
            newCameraSheetData.ConfigurationGroups.Add(await BuildCameraGroupDataAsync(configurationData));
            newCameraSheetData.ConfigurationGroups.Add(BuildStorageGroupData(configurationData));
            newCameraSheetData.ConfigurationGroups.Add(BuildMotionConfigurationGroupData(configurationData.MotionConfiguration));
            newCameraSheetData.ConfigurationGroups.Add(BuildContinuousConfigurationGroupData(configurationData.ContinuousConfiguration));

            return newCameraSheetData;
        }

        private async Task<ConfigurationGroupData> BuildCameraGroupDataAsync(CameraConfigurationData configurationData)
        {
            var conigurationGroupData = new ConfigurationGroupData(Resources.ConfigSheet_Camera);
            // The returned Address and Port feed the address cell below.
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(configurationData.Camera.SerialNumber);
            // Cells are positional. In order they are: name, address, IPv6, HTTPS, DHCP, model,
            // serial number, firmware, audio, retrieval time and tunnel, eleven in all.
            conigurationGroupData.CategoryData.Add(configurationData.Camera.Name);
            conigurationGroupData.CategoryData.Add(CameraConfigurationSheetBuilderHelper.GetAddress(deviceConnectionInfo.Address, deviceConnectionInfo.Port));
            conigurationGroupData.CategoryData.Add(CameraConfigurationSheetBuilderHelper.GetIsIPv6EnabledText(configurationData.GeneralData.Ipv6Status));
            conigurationGroupData.CategoryData.Add(CameraConfigurationSheetBuilderHelper.GetIsHttpsEnabledText(configurationData.GeneralData.HttpsStatus));
            // DHCP shows yes or no only when the status is Ok. For any other status the cell is an
            // empty string, but it is still added so later cells keep their positions.
            conigurationGroupData.CategoryData.Add(configurationData.Status == ConfigurationStatus.Ok ?
                configurationData.GeneralData.DhcpEnabled ? Resources.ConfigSheet_Yes : Resources.ConfigSheet_No : string.Empty);
            conigurationGroupData.CategoryData.Add(configurationData.GeneralData.ModelName);
            conigurationGroupData.CategoryData.Add(configurationData.Camera.SerialNumber);
            conigurationGroupData.CategoryData.Add(configurationData.GeneralData.FirmwareVersion);
            conigurationGroupData.CategoryData.Add(CameraConfigurationSheetBuilderHelper.GetAudioStatus(configurationData.GeneralData.AudioStatus));
            // Formatted in the current culture. A missing timestamp yields an empty cell.
            conigurationGroupData.CategoryData.Add(configurationData.GeneralData.DataRetrievalTimestamp?.ToString(CultureInfo.CurrentCulture) ?? string.Empty);
            conigurationGroupData.CategoryData.Add(GetTunnelInfo(configurationData));

            return conigurationGroupData;
        }

        /// <summary>
        /// Returns empty text without tunnel info. Otherwise it joins serial and ports invariantly,
        /// e.g. serial "X1" with ports 80 and 443 gives "X1 : 80/443".
        /// </summary>
        private static string GetTunnelInfo(CameraConfigurationData configurationData)
        {
            if(configurationData.TunnelInfo is null)
            {
                return string.Empty;
            }
            TunnelInfo info = configurationData.TunnelInfo;
            return FormattableString.Invariant($"{info.SerialNumber} : {info.HttpPort}/{info.HttpsPort}");
        }

        /// <summary>
        /// Five cells, each produced by a helper from the whole configuration. The last one
        /// receives only the storage data, through a null-conditional access.
        /// </summary>
        private static ConfigurationGroupData BuildStorageGroupData(CameraConfigurationData configurationData)
        {
            return new ConfigurationGroupData(Resources.ConfigSheet_Storage)
            {
                CategoryData =
                {
                    CameraConfigurationSheetBuilderHelper.GetStorageText(configurationData),
                    CameraConfigurationSheetBuilderHelper.GetStorageStatusText(configurationData),
                    CameraConfigurationSheetBuilderHelper.GetKeepForText(configurationData),
                    CameraConfigurationSheetBuilderHelper.GetStorageAddressText(configurationData),
                    CameraConfigurationSheetBuilderHelper.GetUsedStorageText(configurationData?.CameraStorageData)
                }
            };
        }

        private static ConfigurationGroupData BuildMotionConfigurationGroupData(CameraRecordConfiguration cameraRecordConfiguration)
        {
            var configurationGroup = new ConfigurationGroupData(Resources.ConfigSheet_Motion);

            // The four blanks match the four cells of the enabled case: detector, resolution,
            // frame rate and schedules.
            if (cameraRecordConfiguration is null || cameraRecordConfiguration.IsEnabled == false)
            {
                FillWithEmptyCells(configurationGroup, 4);
                return configurationGroup;
            }

            configurationGroup.CategoryData.Add(CameraConfigurationSheetBuilderHelper.GetDetector(cameraRecordConfiguration));
            configurationGroup.CategoryData.Add(cameraRecordConfiguration.StreamProfile.VideoResolution.ToString());

            // A frame rate of 0 is shown as the maximum-fps text. Any other value is inserted into
            // the fps resource pattern with invariant culture, so 15 always prints as "15".
            if (cameraRecordConfiguration.StreamProfile.FrameRate == 0)
            {
                configurationGroup.CategoryData.Add(Resources.ConfigSheet_FrameRate_MaxFps);
            }
            else
            {
                configurationGroup.CategoryData.Add(
                    string.Format(CultureInfo.InvariantCulture, Resources.ConfigSheet_Fps, cameraRecordConfiguration.StreamProfile.FrameRate));
            }

            // Only schedules whose Id appears in ActiveScheduleIds are passed on. The lookup runs
            // once per schedule, and a schedule whose Id is absent is left out.
            configurationGroup.CategoryData.Add(CameraConfigurationSheetBuilderHelper.GetActiveSchedules(
                cameraRecordConfiguration.Schedules.Where(s => cameraRecordConfiguration.ActiveScheduleIds.Contains(s.Id))));

            return configurationGroup;
        }

        private static ConfigurationGroupData BuildContinuousConfigurationGroupData(CameraRecordConfiguration cameraRecordConfiguration)
        {
            var configurationGroup = new ConfigurationGroupData(Resources.ConfigSheet_Continuous);
            // The three blanks match the three cells of the enabled case: resolution, frame rate
            // and schedules. There is no detector cell here.
            if (cameraRecordConfiguration is null || cameraRecordConfiguration.IsEnabled == false)
            {
                FillWithEmptyCells(configurationGroup, 3);
                return configurationGroup;
            }
            configurationGroup.CategoryData.Add(cameraRecordConfiguration.StreamProfile.VideoResolution.ToString());
            if (cameraRecordConfiguration.StreamProfile.FrameRate == 0)
            {
                configurationGroup.CategoryData.Add(Resources.ConfigSheet_FrameRate_MaxFps);
            }
            else
            {
                // Gives the same text as the motion group. The verbatim interpolation only wraps
                // the already formatted string.
                configurationGroup.CategoryData.Add(
                    $@"{string.Format(CultureInfo.InvariantCulture, Resources.ConfigSheet_Fps, cameraRecordConfiguration.StreamProfile.FrameRate)}");
            }
            configurationGroup.CategoryData.Add(
                CameraConfigurationSheetBuilderHelper.GetActiveSchedules(
                    cameraRecordConfiguration.Schedules.Where(s => cameraRecordConfiguration.ActiveScheduleIds.Contains(s.Id))));

            return configurationGroup;
        }

        /// <summary>
        /// Appends the given number of empty strings. A count of zero or less adds nothing.
        /// </summary>
        private static void FillWithEmptyCells(ConfigurationGroupData data, int emtpyCellCount)
        {
            for (var i = 0; i < emtpyCellCount; i++)
            {
                data.CategoryData.Add(string.Empty);
            }
        }
    }
}
