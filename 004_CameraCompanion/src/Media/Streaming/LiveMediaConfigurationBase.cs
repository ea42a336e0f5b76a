/*
 * Turns a stream profile, plus optional resolution and frame rate overrides, into key/value pairs
 * that callers add to a stream URL query. The constructor resolves each override against the
 * profile once. GetUrlStreamParameters then takes one of two paths: a tunnel device with a profile
 * gets only the profile name, and any other device gets explicit fps, codec, resolution and
 * zipstream settings. The audio-off flag is added on either path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Axis.Core.Contracts;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Media.Streaming
{
    public class LiveMediaConfigurationBase : ILiveMediaConfiguration
    {
        private readonly Resolution videoResolution;
        private readonly int? frameRate;
        private readonly bool audioDisabled;

        /// <summary>
        /// Explicit arguments win over the profile: with frameRate 12 and a profile rate of 30, the
        /// stored rate is 12. With frameRate null it is 30, and with both null it stays null.
        /// </summary>
        protected LiveMediaConfigurationBase(StreamProfile streamProfile, Resolution videoResolution = null, int? frameRate = null, bool audioDisabled = false)
        {
            StreamProfile = streamProfile;
            this.videoResolution = videoResolution ?? streamProfile?.VideoResolution;
            this.frameRate = frameRate ?? streamProfile?.FrameRate;
            this.audioDisabled = audioDisabled;
        }

        public StreamProfile StreamProfile { get; }

        public virtual IDictionary<string, string> GetUrlStreamParameters(bool isTunnelDevice)
        {
            var urlStreamParameters = new Dictionary<string, string>();

            if (audioDisabled)
            {
                urlStreamParameters.Add("audio", "0");
            }

            // A tunnel device with no profile falls through to DeviceUrl, which then sends only
            // the explicit overrides, because every profile lookup there is null-guarded.
            if (isTunnelDevice && StreamProfile != null)
            {
                return TunnelDeviceUrl(urlStreamParameters);
            }
            return DeviceUrl(urlStreamParameters);
        }

        private IDictionary<string, string> TunnelDeviceUrl(Dictionary<string, string> urlStreamParameters)
        {
            urlStreamParameters.Add("streamprofile", StreamProfile.Name);

            return urlStreamParameters;
        }

        private IDictionary<string, string> DeviceUrl(Dictionary<string, string> urlStreamParameters)
        {
            // A zero or negative rate is treated as unset and left out of the URL.
            if (frameRate != null && frameRate > 0)
            {
                urlStreamParameters.Add("fps", frameRate.Value.ToInvariantString());
            }

            if (!string.IsNullOrWhiteSpace(StreamProfile?.VideoEncoding))
            {
                urlStreamParameters.Add("videocodec", StreamProfile.VideoEncoding);
            }

            if (videoResolution != null && videoResolution.PixelCount > 0)
            {
                urlStreamParameters.Add("resolution", videoResolution.ToString());
            }

            if (StreamProfile?.ZipStreamSettings != null)
            {
                urlStreamParameters.Add("videozfpsmode", StreamProfile.ZipStreamSettings.FpsMode);
                urlStreamParameters.Add("videoframeskipmode", StreamProfile.ZipStreamSettings.FrameSkipMode);
                urlStreamParameters.Add("videozgopmode", StreamProfile.ZipStreamSettings.GopMode);
                // Numbers are formatted with the invariant culture, so the query text does not
                // change with the machine's locale.
                urlStreamParameters.Add("videozmaxgoplength", StreamProfile.ZipStreamSettings.MaxGopLength.ToString(CultureInfo.InvariantCulture));
                urlStreamParameters.Add("videozstrength", StreamProfile.ZipStreamSettings.Strength.ToString(CultureInfo.InvariantCulture));
            }

            return urlStreamParameters;
        }
    }
}
