/*
 * Two settable flags: whether multistreaming is enabled, and whether the selected resolution is
 * high enough for it.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal interface IMultistreamingControlViewModel : IViewModelBase
    {
        bool IsMultistreamingEnabled { get; set; }
        
        bool IsSelectedResolutionHighEnoughForMultistream { get; set; }
    }
}
