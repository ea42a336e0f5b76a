/*
 * Frame rate choice with a selected value, a max frame rate flag and an enabled state.
 * GetFrameRate is separate from SelectedFrameRate.
 */
using System.ComponentModel;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    internal interface IFrameRateViewModel : IViewModelBase, INotifyPropertyChanged
    {
        int SelectedFrameRate { get; set; }
        bool IsMaxFrameRate { get; set; }
        bool IsFrameRateControlEnabled { get; }
        
        int GetFrameRate();
    }
}
