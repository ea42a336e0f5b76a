/*
 * Builds the names and contents of a camera's default stream profiles from injected settings. High
 * and low prefixes, frame rates and profile contents come from two quality settings, while the
 * motion and continuous prefixes are fixed strings. Every default name is a prefix, then a channel
 * index from GetProfileNameIndex, then a serial suffix from GetProfileNameSuffixAsync, which looks
 * up the device connection info cache. GetDefaultStreamProfile turns a setting into a
 * StreamProfile, parsing its resolution through VideoResolutionConverter and adding a key frame
 * interval only when the tunnel service reports tunneling. Name matching and quality lookup reuse
 * these same names and prefixes.
 */
namespace CameraCompanion.Media.StreamProfiles
{
    using System;
    using System.Globalization;
    using System.Threading.Tasks;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using global::Common.Extensions;
    using global::Common.Settings;

    public class DefaultStreamProfileService : IDefaultStreamProfileService
    {
        /// <summary>
        /// Source of the high quality prefix, frame rate and full default profile; its Value is
        /// read again on every property access rather than held here.
        /// </summary>
        private readonly IDefaultStreamProfileHighQualitySetting defaultHighQualitySetting;
        private readonly IDefaultStreamProfileLowQualitySetting defaultLowQualitySetting;
        /// <summary>
        /// Consulted on every async name build to decide whether the serial suffix is added.
        /// </summary>
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        /// <summary>
        /// Only consulted when building full StreamProfile objects, never for names.
        /// </summary>
        private readonly ITunnelService tunnelService;

        public DefaultStreamProfileService(
            IDefaultStreamProfileHighQualitySetting defaultHighQualitySetting,
            IDefaultStreamProfileLowQualitySetting defaultLowQualitySetting,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            ITunnelService tunnelService)
        {
            this.defaultHighQualitySetting = defaultHighQualitySetting;
            this.defaultLowQualitySetting = defaultLowQualitySetting;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.tunnelService = tunnelService;
        }

        public string DefaultMotionProfileNamePrefix => "ACC_Motion";

        public string DefaultContinuousProfileNamePrefix => "ACC_Continuous";

        public string DefaultHighProfileNamePrefix => defaultHighQualitySetting.Value.NamePrefix;

        public string DefaultLowProfileNamePrefix => defaultLowQualitySetting.Value.NamePrefix;

        public int DefaultHighStreamProfileFrameRate => defaultHighQualitySetting.Value.FrameRate;

        public int DefaultLowStreamProfileFrameRate => defaultLowQualitySetting.Value.FrameRate;

        /// <summary>
        /// This function is only used when filtering Stream Profiles by quality in GetStreamProfileResolutionsBy() and will filter out
        /// resolutions depending on which quality they are intended for.
        /// Please notice that this should currently not be used for anything else.
        /// </summary>
        /// <param name="streamProfileName"></param>
        /// <returns></returns>
        public StreamProfileQuality GetStreamProfileQuality(string streamProfileName)
        {
            // Null, empty or whitespace-only names give Unknown without reading the settings.
            if (string.IsNullOrWhiteSpace(streamProfileName))
            {
                return StreamProfileQuality.Unknown;
            }

            // The high prefix is tested before the low one, so a name starting with both is
            // reported as High; matching is ordinal and case-sensitive, so a name whose prefix
            // differs only in case gives Unknown.
            if (streamProfileName.StartsWith(DefaultHighProfileNamePrefix, StringComparison.Ordinal))
            {
                return StreamProfileQuality.High;
            }

            if (streamProfileName.StartsWith(DefaultLowProfileNamePrefix, StringComparison.Ordinal))
            {
                return StreamProfileQuality.Low;
            }

            return StreamProfileQuality.Unknown;
        }

        /// <summary>
        /// Example: a multi-port, single-view device at video source 1, whose cached connection
        /// info has external device info, gets the high prefix + "2" + "_" + serial number.
        /// </summary>
        public async Task<string> GetDefaultHighProfileNameAsync(VapixCamera camera)
        {
            var prefix = DefaultHighProfileNamePrefix;
            var index = GetProfileNameIndex(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint)camera.VideoSourceIndex);
            var serialSuffix = await GetProfileNameSuffixAsync(camera.Device.SerialNumber);

            return prefix + index + serialSuffix;
        }

        public async Task<string> GetDefaultLowProfileNameAsync(VapixCamera camera)
        {
            var prefix = DefaultLowProfileNamePrefix;
            var index = GetProfileNameIndex(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint)camera.VideoSourceIndex);
            var serialSuffix = await GetProfileNameSuffixAsync(camera.Device.SerialNumber);

            return prefix + index + serialSuffix;
        }

        /// <summary>
        /// Overload for callers without a VapixCamera; given the same serial, index and flags it
        /// builds exactly the same name as the camera overload.
        /// </summary>
        public async Task<string> GetDefaultHighProfileNameAsync(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var prefix = DefaultHighProfileNamePrefix;
            var index = GetProfileNameIndex(isMultiplePortDevice, isMultipleViewDevice, videoSourceIndex);
            var serialSuffix = await GetProfileNameSuffixAsync(serialNumber);

            return prefix + index + serialSuffix;
        }

        public async Task<string> GetDefaultLowProfileNameAsync(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var prefix = DefaultLowProfileNamePrefix;
            var index = GetProfileNameIndex(isMultiplePortDevice, isMultipleViewDevice, videoSourceIndex);
            var serialSuffix = await GetProfileNameSuffixAsync(serialNumber);

            return prefix + index + serialSuffix;
        }

        /// <summary>
        /// The name and the tunneling state are both looked up by the device serial number, one
        /// after the other; the name already carries the serial suffix when it applies.
        /// </summary>
        public async Task<StreamProfile> GetDefaultHighStreamProfileAsync(VapixCamera camera)
        {
            var defaultStreamProfileSetting = defaultHighQualitySetting;
            var name = await GetDefaultHighProfileNameAsync(camera);
            var isTunneling = await tunnelService.IsTunnelingAsync(camera.Device.SerialNumber);

            return GetDefaultStreamProfile(defaultStreamProfileSetting, name, isTunneling);
        }

        public async Task<StreamProfile> GetDefaultLowStreamProfileAsync(VapixCamera camera)
        {
            var defaultStreamProfileSetting = defaultLowQualitySetting;
            var name = await GetDefaultLowProfileNameAsync(camera);
            var isTunneling = await tunnelService.IsTunnelingAsync(camera.Device.SerialNumber);

            return GetDefaultStreamProfile(defaultStreamProfileSetting, name, isTunneling);
        }

        /// <summary>
        /// External devices can be included in the profile names. In those cases, the actual serial number is appended
        /// to the profile name for uniqueness. ACC still does not know about this suffix, so we need to use this to filter
        /// Profiles displayed for the user.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <returns>The default motion Stream profile name without any serial number suffix.</returns>
        public string GetOldDefaultMotionProfileName(VapixCamera camera)
        {
            // Same index rule as the async names, but no cache lookup is made, so it runs
            // synchronously.
            var index = GetProfileNameIndex(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint) camera.VideoSourceIndex);
            return $"{DefaultMotionProfileNamePrefix}{index}";
        }

        /// <summary>
        /// External devices can be included in the profile names. In those cases, the actual serial number is appended
        /// to the profile name for uniqueness. ACC still does not know about this suffix, so we need to use this to filter
        /// Profiles displayed for the user.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <returns>The default continuous stream profile name without any serial number.</returns>
        public string GetOldDefaultContinuousProfileName(VapixCamera camera)
        {
            var index = GetProfileNameIndex(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint)camera.VideoSourceIndex);
            return $"{DefaultContinuousProfileNamePrefix}{index}";
        }

        /// <summary>
        /// Motion and continuous names use the fixed prefixes but the same index and suffix rules
        /// as the high and low names.
        /// </summary>
        public async Task<string> GetDefaultMotionProfileNameAsync(VapixCamera camera)
        {
            var prefix = DefaultMotionProfileNamePrefix;
            var videoSourceIndex = GetProfileNameIndex(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint)camera.VideoSourceIndex);
            var serialSuffix = await GetProfileNameSuffixAsync(camera.Device.SerialNumber);

            return prefix + videoSourceIndex + serialSuffix;
        }

        public async Task<string> GetDefaultContinuousProfileNameAsync(VapixCamera camera)
        {
            var prefix = DefaultContinuousProfileNamePrefix;
            var videoSourceIndex = GetProfileNameIndex(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint)camera.VideoSourceIndex);
            var serialSuffix = await GetProfileNameSuffixAsync(camera.Device.SerialNumber);

            return prefix + videoSourceIndex + serialSuffix;
        }

        /// <summary>
        /// True when the profile name exactly equals the camera's default high or low name; the low
        /// name is only built when the high check fails, and motion or continuous names are never
        /// matched.
        /// </summary>
        public async Task<bool> IsProfileForAsync(StreamProfile streamProfile, VapixCamera camera)
        {
            var result = await IsHighProfileAsync(streamProfile, camera);
            if (!result)
            {
                result = await IsLowProfileAsync(streamProfile, camera);
            }

            return result;
        }

        private async Task<bool> IsHighProfileAsync(StreamProfile streamProfile, VapixCamera camera)
        {
            var expected = await GetDefaultHighProfileNameAsync(camera);
            // Ordinal comparison, so any difference in case or extra characters fails the match;
            // each call rebuilds the expected name, including a cache lookup.
            return streamProfile.Name.Equals(expected, StringComparison.Ordinal);
        }

        private async Task<bool> IsLowProfileAsync(StreamProfile streamProfile, VapixCamera camera)
        {
            var expected = await GetDefaultLowProfileNameAsync(camera);
            return streamProfile.Name.Equals(expected, StringComparison.Ordinal);
        }

        private static string GetProfileNameIndex(bool isMultiplePortDevice, bool isMultipleViewDevice, uint videoSourceIndex)
        {
            // The index is the one-based source number as text, or empty. Examples: a single-port
            // device gives empty; a multi-port, single-view device at source 0 gives "1"; a
            // multi-port, multi-view device gives empty at source 0 and "3" at source 2.
            return isMultiplePortDevice && (!isMultipleViewDevice || videoSourceIndex != 0) ? (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture) : string.Empty;
        }

        private async Task<string> GetProfileNameSuffixAsync(string serialNumber)
        {
            // The suffix is "_" plus the serial number only when the cached connection info has
            // ExternalDeviceInfo set; otherwise the name ends after the index.
            return (await deviceConnectionInfoCache.GetAsync(serialNumber)).ExternalDeviceInfo != null ? $"_{serialNumber}" : string.Empty;
        }

        private static StreamProfile GetDefaultStreamProfile(IReadSetting<DefaultStreamProfile> defaultStreamProfileSetting, string profileName, bool isTunneled)
        {
            // Value is read once and every field below comes from that one object.
            var defaultStreamProfile = defaultStreamProfileSetting.Value;
            var zipStreamSettings = defaultStreamProfile.ZipStreamSettings;
            var name = profileName;
            var id = defaultStreamProfile.Id;
            var description = defaultStreamProfile.Description;
            var frameRate = defaultStreamProfile.FrameRate;
            // Parsed with an Unknown native aspect ratio, so a numeric "WxH" setting yields
            // IsNative false and a named or unparsable one yields IsNative null.
            var resolution = VideoResolutionConverter.ParseResolution(defaultStreamProfile.VideoResolution);
            var videoEncoding = defaultStreamProfile.VideoEncoding;
            // A new ZipStreamSettings is built from the setting's five values instead of passing
            // the setting's own instance along.
            var zipStreamSetting = new ZipStreamSettings(
                zipStreamSettings.Strength,
                zipStreamSettings.GopMode,
                zipStreamSettings.MaxGopLength,
                zipStreamSettings.FpsMode,
                zipStreamSettings.FrameSkipMode);
            // The key frame interval is derived from the setting's frame rate only for tunneled
            // devices; otherwise it stays null.
            var videoKeyFrameInterval = isTunneled ? VideoKeyFrameIntervalCalculator.GetVideoKeyFrameInterval(defaultStreamProfile.FrameRate) : default(int?);
            // Profiles start with an empty parameter collection.
            var parameters = new System.Collections.Specialized.NameValueCollection();

            return new StreamProfile(
                name,
                id,
                description,
                frameRate,
                resolution,
                videoEncoding,
                zipStreamSetting,
                videoKeyFrameInterval,
                parameters);
        }
    }
}
