/*
 * Edits high and low stream profiles side by side through selectable resolutions, frame rate view
 * models, the current selections and a multistreaming view model. New high and low StreamProfile
 * objects are produced from them.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal interface IProfileSettingsControlViewModel : IViewModelBase
    {
        SelectableCollection<IResolutionViewModel> HighResolutions { get; }
        SelectableCollection<IResolutionViewModel> LowResolutions { get; }
        IFrameRateViewModel HighFrameRateViewModel { get; }
        IFrameRateViewModel LowFrameRateViewModel { get; }
        IResolutionViewModel SelectedHighResolution { get; }
        IResolutionViewModel SelectedLowResolution { get; }
        IMultistreamingControlViewModel MultistreamingControlViewModel { get; }
        
        StreamProfile GetNewHighStreamProfile();
        StreamProfile GetNewLowStreamProfile();
    }
}
