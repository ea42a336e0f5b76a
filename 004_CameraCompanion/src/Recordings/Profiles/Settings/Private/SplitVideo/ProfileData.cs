using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// A resolution and frame rate picked in the video settings for one stream profile.
    /// </summary>
    internal class ProfileData
    {
        public ProfileData(Resolution resolution, int frameRate)
        {
            Resolution = resolution;
            FrameRate = frameRate;
        }

        public Resolution Resolution { get; }

        public int FrameRate { get; }
    }
}
