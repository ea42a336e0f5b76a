/*
 * Supplies live-view URL parameters that identify the stream by profile name only, plus an
 * optional audio-off flag. Unlike LiveMediaConfigurationBase, it sends the profile name whether or
 * not the device is tunneled, and never adds frame rate, codec or resolution.
 */
using System.Collections.Generic;
using CameraCompanion.Media.StreamProfiles;
namespace CameraCompanion.Media.Streaming
{
    public class LiveViewMediaConfigurationBase : ILiveMediaConfiguration
    {
        private readonly bool audioDisabled;

        protected LiveViewMediaConfigurationBase(StreamProfile streamProfile, bool audioDisabled = false)
        {
            StreamProfile = streamProfile;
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

            // With no profile, the result is empty or holds only the audio flag.
            if (StreamProfile != null)
            {
                urlStreamParameters.Add("streamprofile", StreamProfile.Name);
            }

            return urlStreamParameters;
        }
    }
}
