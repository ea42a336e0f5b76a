/*
 * Bundles the inputs the profile settings view model needs: the current low and high stream
 * profiles, the offered resolutions, the video ids for bitrate and storage estimates, and flags
 * for multistreaming and the device type. The constructor rejects null profiles and a null
 * resolution list; the video ids and flags are stored as given.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class ProfileSettingsControlViewModelParameters
    {
        public ProfileSettingsControlViewModelParameters(StreamProfile lowStreamProfile, StreamProfile highStreamProfile, IEnumerable<Resolution> supportedResolutions,
            VideoId highVideoId, VideoId lowVideoId, bool isMultistreamingEnabled, bool isSultanDevice)
        {
            Parameter.RequiresNotNull(lowStreamProfile);
            Parameter.RequiresNotNull(highStreamProfile);
            Parameter.RequiresNotNull(supportedResolutions);

            LowStreamProfile = lowStreamProfile;
            HighStreamProfile = highStreamProfile;
            SupportedResolutions = supportedResolutions;
            HighVideoId = highVideoId;
            LowVideoId = lowVideoId;
            IsMultistreamingEnabled = isMultistreamingEnabled;
            IsSultanDevice = isSultanDevice;
        }

        public StreamProfile LowStreamProfile { get; }

        public StreamProfile HighStreamProfile { get; }

        /// <summary>
        /// Stored as given and enumerated again each time the view model builds or rebuilds a
        /// resolution list.
        /// </summary>
        public IEnumerable<Resolution> SupportedResolutions { get; }

        public VideoId HighVideoId { get; }

        public VideoId LowVideoId { get; }

        public bool IsMultistreamingEnabled { get; }

        public bool IsSultanDevice { get; }
    }
}
