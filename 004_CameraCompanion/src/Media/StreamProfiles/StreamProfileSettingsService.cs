using System;
using System.Collections.Specialized;
using System.Globalization;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Common.Settings;
using Axis.Core.Logging;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Implements the stream profile settings service.
    /// </summary>
    public class StreamProfileSettingsService : IStreamProfileSettingsService
    {
        /// <summary>
        /// Both settings are read again through Value on every use, so a changed setting shows up
        /// in the next name or profile built without recreating this service.
        /// </summary>
        private readonly IDefaultStreamProfileHighQualitySetting defaultHighQualitySetting;
        private readonly IDefaultStreamProfileLowQualitySetting defaultLowQualitySetting;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamProfileSettingsService"/> class.
        /// </summary>
        /// <param name="defaultHighQualitySetting">The default HQ stream profile setting.</param>
        /// <param name="defaultLowQualitySetting">The default LQ stream profile setting.</param>
        public StreamProfileSettingsService(IDefaultStreamProfileHighQualitySetting defaultHighQualitySetting, IDefaultStreamProfileLowQualitySetting defaultLowQualitySetting)
        {
            this.defaultHighQualitySetting = defaultHighQualitySetting;
            this.defaultLowQualitySetting = defaultLowQualitySetting;
        }

        /// <summary>
        /// Gets the default profile name prefix for motion.
        /// </summary>
        /// <value>
        /// The default profile name prefix.
        /// </value>
        public string DefaultMotionProfileNamePrefix
        {
            // The motion prefix is fixed here, not read from settings; GetQualityForProfileName
            // maps any name starting with it to High quality, so renaming it changes how existing
            // profiles on devices are classified.
            get { return "ACC_Motion"; }
        }

        /// <summary>
        /// Gets the default profile name prefix for continuous.
        /// </summary>
        /// <value>
        /// The default profile name prefix.
        /// </value>
        public string DefaultContinuousProfileNamePrefix
        {
            // The continuous prefix is also fixed; names starting with it are classified as Low
            // quality by GetQualityForProfileName.
            get { return "ACC_Continuous"; }
        }

        /// <summary>
        /// Gets the default profile name prefix for HQ.
        /// </summary>
        /// <value>
        /// The default profile name prefix.
        /// </value>
        public string DefaultHighProfileNamePrefix
        {
            // Unlike the motion and continuous prefixes, the HQ and LQ prefixes come from settings
            // and can differ between installations.
            get { return defaultHighQualitySetting.Value.NamePrefix; }
        }

        /// <summary>
        /// Gets the default profile name prefix for LQ.
        /// </summary>
        /// <value>
        /// The default profile name prefix.
        /// </value>
        public string DefaultLowProfileNamePrefix
        {
            get { return defaultLowQualitySetting.Value.NamePrefix; }
        }

        /// <summary>
        /// Gets the default stream profile frame rate for HQ.
        /// </summary>
        public int DefaultHighStreamProfileFrameRate
        {
            get { return defaultHighQualitySetting.Value.FrameRate; }
        }

        /// <summary>
        /// Gets the default stream profile frame rate for LQ.
        /// </summary>
        public int DefaultLowStreamProfileFrameRate
        {
            get { return defaultLowQualitySetting.Value.FrameRate; }
        }

        /// <summary>
        /// Gets a name for the default high profile.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <returns>The name of the stream profile.</returns>
        public string GetDefaultHighProfileName(VapixCamera camera)
        {
            // VideoSourceIndex is cast to uint; a negative value would wrap around to a large
            // number rather than fail, giving a large suffix in the name.
            return GetDefaultHighProfileName(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint)camera.VideoSourceIndex);
        }

        /// <summary>
        /// Gets a name for the default high profile.
        /// </summary>
        /// <param name="isMultiplePortDevice">Flag if this is a stream unit</param>
        /// <param name="isMultipleViewDevice">Flag if this is a view unit</param>
        /// <param name="videoSourceIndex">Video source index</param>
        /// <returns>The name of the stream profile.</returns>
        public string GetDefaultHighProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, uint videoSourceIndex)
        {
            // The name is the prefix plus an optional source number, for example a prefix "P" on a
            // multi-port device with source index 2 gives "P3".
            return DefaultHighProfileNamePrefix + GetProfileNameIndex(isMultiplePortDevice, isMultipleViewDevice, videoSourceIndex);
        }

        /// <summary>
        /// Gets a name for the default low profile.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <returns>The name of the stream profile.</returns>
        public string GetDefaultLowProfileName(VapixCamera camera)
        {
            return GetDefaultLowProfileName(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint)camera.VideoSourceIndex);
        }

        /// <summary>
        /// Gets a name for the default low profile.
        /// </summary>
        /// <param name="isMultiplePortDevice">Flag if this is a stream unit</param>
        /// <param name="isMultipleViewDevice">Flag if this is a view unit</param>
        /// <param name="videoSourceIndex">Video source index</param>
        /// <returns>The name of the stream profile.</returns>
        public string GetDefaultLowProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, uint videoSourceIndex)
        {
            return DefaultLowProfileNamePrefix + GetProfileNameIndex(isMultiplePortDevice, isMultipleViewDevice, videoSourceIndex);
        }

        /// <summary>
        /// Gets a name for the default motion stream profile.
        /// </summary>
        /// <signatures>
        ///   <signature>
        ///     <param name="isMultiplePortDevice">Flag if this is a stream unit</param>.
        ///     <param name="isMultipleViewDevice">Flag if this is a view unit</param>.
        ///     <param name="videoSourceIndex">Video source index</param>.
        ///     <returns>The name of the motion stream profile.</returns>.
        ///   </signature>
        /// </signatures>
        public string GetDefaultMotionProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, uint videoSourceIndex)
        {
            return DefaultMotionProfileNamePrefix + GetProfileNameIndex(isMultiplePortDevice, isMultipleViewDevice, videoSourceIndex);
        }

        /// <summary>
        /// Gets a name for the default continuous stream profile.
        /// </summary>
        /// <signatures>
        ///   <signature>
        ///     <param name="isMultiplePortDevice">Flag if this is a stream unit</param>.
        ///     <param name="isMultipleViewDevice">Flag if this is a view unit</param>.
        ///     <param name="videoSourceIndex">Video source index</param>.
        ///     <returns>The name of the continuous stream profile.</returns>.
        ///   </signature>
        /// </signatures>
        public string GetDefaultContinuousProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, uint videoSourceIndex)
        {
            return DefaultContinuousProfileNamePrefix + GetProfileNameIndex(isMultiplePortDevice, isMultipleViewDevice, videoSourceIndex);
        }

        /// <summary>
        /// Gets the name prefix for the default HQ stream profile.
        /// </summary>
        /// <returns>The name prefix of the stream profile.</returns>
        public string GetDefaultHighProfileNamePrefix()
        {
            return defaultHighQualitySetting.Value.NamePrefix;
        }

        /// <summary>
        /// Gets the name prefix for the default LQ stream profile.
        /// </summary>
        /// <returns>The name prefix of the stream profile.</returns>
        public string GetDefaultLowProfileNamePrefix()
        {
            return defaultLowQualitySetting.Value.NamePrefix;
        }

        /// <summary>
        /// Gets the default HQ stream profile.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <returns>The default stream profile for the given camera.</returns>
        public StreamProfile GetDefaultHighStreamProfile(VapixCamera camera)
        {
            return GetDefaultStreamProfile(defaultHighQualitySetting, GetDefaultHighProfileName(camera));
        }

        /// <summary>
        /// Gets the default LQ stream profile.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <returns>The default stream profile for the given camera.</returns>
        public StreamProfile GetDefaultLowStreamProfile(VapixCamera camera)
        {
            return GetDefaultStreamProfile(defaultLowQualitySetting, GetDefaultLowProfileName(camera));
        }

        /// <summary>
        /// Gets the name of the motion profile.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <returns>The name of the motion profile.</returns>
        public string GetDefaultMotionProfileName(VapixCamera camera)
        {
            return GetDefaultMotionProfileName(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint)camera.VideoSourceIndex);
        }

        /// <summary>
        /// Gets the name of the continuous profile.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <returns>The name of the continuous profile.</returns>
        public string GetDefaultContinuousProfileName(VapixCamera camera)
        {
            return GetDefaultContinuousProfileName(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, (uint)camera.VideoSourceIndex);
        }

        /// <summary>
        /// Gets the quality setting for the 
        /// given stream profile name.
        /// </summary>
        /// <param name="streamProfileName">The stream profile name.</param>
        /// <returns>The quality of the stream profile.</returns>
        public StreamProfileQuality GetQualityForProfileName(string streamProfileName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(streamProfileName, nameof(streamProfileName));

            // High is tested before Low, so a name matching both an HQ or motion prefix and an LQ
            // or continuous prefix (for example when one prefix begins with the other) is reported
            // as High. The match is ordinal, so case must match exactly.
            if (streamProfileName.StartsWith(defaultHighQualitySetting.Value.NamePrefix, StringComparison.Ordinal) || streamProfileName.StartsWith(DefaultMotionProfileNamePrefix, StringComparison.Ordinal))
            {
                return StreamProfileQuality.High;
            }

            if (streamProfileName.StartsWith(defaultLowQualitySetting.Value.NamePrefix, StringComparison.Ordinal) ||
                streamProfileName.StartsWith(DefaultContinuousProfileNamePrefix, StringComparison.Ordinal))
            {
                return StreamProfileQuality.Low;
            }

            // Names not made from any known prefix, such as profiles created on the device by
            // other means, end here and are only logged, not rejected.
            Log.Warn($"Unable to find quality for stream profile name {streamProfileName}.");

            return StreamProfileQuality.Unknown;
        }

        /// <summary>
        /// Single-port devices get no suffix, so their names are just the prefix. On a multi-port
        /// device the suffix is the one-based source number: index 0 gives "1", index 3 gives "4".
        /// The exception is a multi-view device, where source 0 also gets no suffix and the
        /// numbering resumes at "2" for index 1.
        /// </summary>
        private static string GetProfileNameIndex(bool isMultiplePortDevice, bool isMultipleViewDevice, uint videoSourceIndex)
        {
            if (!isMultiplePortDevice || (isMultipleViewDevice && videoSourceIndex == 0))
            {
                return string.Empty;
            }

            // Invariant culture keeps the digits independent of the user's regional settings, so
            // names stay stable across machines.
            return (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds a fresh StreamProfile from the current setting value, copying the zipstream
        /// fields into a new ZipStreamSettings and starting with an empty parameter collection.
        /// </summary>
        private static StreamProfile GetDefaultStreamProfile(IReadSetting<DefaultStreamProfile> defaultStreamProfileSetting, string profileName)
        {
            var defaultStreamProfile = defaultStreamProfileSetting.Value;
            var zipStreamSettings = defaultStreamProfile.ZipStreamSettings;

            return new StreamProfile(
                profileName,
                defaultStreamProfile.Id,
                defaultStreamProfile.Description,
                defaultStreamProfile.FrameRate,
                VideoResolutionConverter.ParseResolution(defaultStreamProfile.VideoResolution, AspectRatio.Unknown),
                defaultStreamProfile.VideoEncoding,
                new ZipStreamSettings(zipStreamSettings.Strength, zipStreamSettings.GopMode, zipStreamSettings.MaxGopLength, zipStreamSettings.FpsMode, zipStreamSettings.FrameSkipMode),
                additionalParameters: new NameValueCollection());
        }
    }
}
