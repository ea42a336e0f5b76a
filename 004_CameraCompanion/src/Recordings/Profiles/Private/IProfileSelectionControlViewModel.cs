/*
 * Shows the selected stream profile with its resolution and frame rate text and holds the high and
 * low profiles. It offers an async command that opens the video quality settings dialog.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.Profiles.Settings;

namespace CameraCompanion.Recordings.Profiles.Private
{
    internal interface IProfileSelectionControlViewModel : IViewModelBase
    {
        RelayCommandAsync OpenVideoQualitySettingsDialogCommand { get; }
        StreamProfileInfo SelectedStreamProfile { get; }
        string Resolution { get; }
        string FrameRate { get; }
        StreamProfileInfo HighStreamProfile { get; }
        StreamProfileInfo LowStreamProfile { get; }
        IVideoSettingsDialogViewModel VideoSettingsDialogViewModel { get; }
    }
}
