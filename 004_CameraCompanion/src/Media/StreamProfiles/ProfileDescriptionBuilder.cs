/*
 * Turns a stream profile into a user-facing description of its resolution and frame rate. It picks
 * the high or low profile wording by whether the profile name contains the default high-profile
 * prefix, which is read once at construction.
 */
using CameraCompanion.Devices;
using CameraCompanion.Properties;
using System;
using System.Globalization;
using System.Reactive.Linq;

namespace CameraCompanion.Media.StreamProfiles
{
    class ProfileDescriptionBuilder : IProfileDescriptionBuilder
    {
        /// <summary>
        /// Copied from the service in the constructor; the builder does not query the service
        /// again.
        /// </summary>
        private readonly string highProfileNamePrefix;
        public ProfileDescriptionBuilder(IDefaultStreamProfileService defaultStreamProfileService)
        {
            highProfileNamePrefix = defaultStreamProfileService.DefaultHighProfileNamePrefix;
        }
        public string GetProfileDescription(StreamProfile streamProfile)
        {
            if (streamProfile == null)
            {
                return string.Empty;
            }


            var resolutionText = streamProfile.VideoResolution.ToString();
            // A frame rate of zero shows the max-frame-rate resource text; any other value, e.g.
            // 30, becomes "30" in invariant culture.
            var frameRateText = streamProfile.FrameRate == 0
                ? Resources.MaxFrameRate
                : streamProfile.FrameRate.ToString(CultureInfo.InvariantCulture);
            // Case-sensitive substring test: any name lacking the prefix anywhere gets the
            // low-profile wording.
            if (!streamProfile.Name.Contains(highProfileNamePrefix))
            {
                return StringFormatExtensions.FormatUI(Resources.RecordingSettingViewModel_LowProfile, resolutionText, frameRateText);
            }

            return StringFormatExtensions.FormatUI(Resources.RecordingSettingViewModel_HighProfile, resolutionText, frameRateText);
        }
    }
}
