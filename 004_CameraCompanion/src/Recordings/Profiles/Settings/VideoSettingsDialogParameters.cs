namespace CameraCompanion.Recordings.Profiles.Settings
{
    using System.Collections.Generic;
    using CameraCompanion.Cameras;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.StreamProfiles.Resolutions;

    /// <summary>
    /// What the video settings dialog starts from: the camera's high and low recording profiles,
    /// the resolutions it offers and whether dual streaming is supported and enabled.
    /// </summary>
    public class VideoSettingsDialogParameters
    {
        public VideoSettingsDialogParameters(Camera camera, StreamProfile highStreamProfile, StreamProfile lowStreamProfile, IEnumerable<Resolution> supportedResolutions,
            bool isMultistreamingSupported, bool isMultistreamingEnabled, bool isSultanDevice)
        {
            Camera = camera;
            HighStreamProfile = highStreamProfile;
            LowStreamProfile = lowStreamProfile;
            SupportedResolutions = supportedResolutions;
            IsMultistreamingSupported = isMultistreamingSupported;
            IsMultistreamingEnabled = isMultistreamingEnabled;
            IsSultanDevice = isSultanDevice;
        }

        public Camera Camera { get; }

        public StreamProfile HighStreamProfile { get; }

        public StreamProfile LowStreamProfile { get; }

        public IEnumerable<Resolution> SupportedResolutions { get; }

        public bool IsMultistreamingSupported { get; }

        public bool IsMultistreamingEnabled { get; }

        public bool IsSultanDevice { get; }
    }
}
