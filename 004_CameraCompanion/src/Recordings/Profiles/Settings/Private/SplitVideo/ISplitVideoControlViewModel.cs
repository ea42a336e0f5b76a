/*
 * Pairs the high and low profile video view models and exposes the VideoId of each through
 * separate methods.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Media.StreamingSessions;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    internal interface ISplitVideoControlViewModel : IViewModelBase
    {
        IProfileVideoControlViewModel HighProfileCameraViewModel { get; }
        IProfileVideoControlViewModel LowProfileCameraViewModel { get; }

        VideoId GetHighVideoId();
        VideoId GetLowVideoId();
    }
}
