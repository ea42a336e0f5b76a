/*
 * Main playback view model that adds dewarp data, a high quality toggle with its label text, and a
 * snapshot availability check.
 */
using Telvonex.Dewarp;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Private
{
    internal interface IMainPlaybackControlViewModel : IPlaybackControlViewModel, IViewModelBase
    {
        DewarpData DewarpData { get; }
        bool IsHighQualitySelected { get; set; }

        string QualityToggleText { get; }

        bool CanTakeSnapshot();
    }
}
