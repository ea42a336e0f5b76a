using System.Globalization;
using Axis.Core.Contracts;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Recordings.Profiles.Private
{
    /// <summary>
    /// An utility class for StreamProfiles, meant to be used in views.
    /// </summary>
    internal class StreamProfileInfo
    {
        /// <summary>
        /// Creates a new <see cref="StreamProfileInfo"/> instance.
        /// </summary>
        /// <param name="profile">The stream profile to create the info object from.</param>
        public StreamProfileInfo(StreamProfile profile)
        {
            Parameter.RequiresNotNull(profile);
            Profile = profile;
        }

        /// <summary>
        /// Gets the contained profile.
        /// </summary>
        public StreamProfile Profile
        {
            get;
        }

        /// <summary>
        /// Returns the frame rate as a string, or if frame rate has value 0, returns "max".
        /// </summary>
        public string FrameRate => Profile.FrameRate == 0 ? Properties.Resources.MaxFrameRate : Profile.FrameRate.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Returns the resolution in displayable format.
        /// </summary>
        public string Resolution => Profile.VideoResolution.ToDisplayString();
    }
}
