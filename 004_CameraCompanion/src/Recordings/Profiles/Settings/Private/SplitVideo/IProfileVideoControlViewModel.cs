/*
 * Video control view model for one profile, identified by VideoId, that can switch asynchronously
 * to a new resolution and frame rate.
 */
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Media.Video;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    internal interface IProfileVideoControlViewModel : IVideoControlViewModel
    {
        VideoId VideoId { get; }
        Task ChangeProfileAsync(Resolution newResolution, int newFrameRate);
    }
}
