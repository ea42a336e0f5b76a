/*
 * Motion trigger choice for a recording profile. It offers three selectable options (video motion,
 * Pir motion and custom trigger), each with a WPF visibility, plus a command that opens the Vmd
 * dialog and a method that yields the chosen RecordingType.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.ActionRules;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Recordings.Profiles.MotionSelection
{
    public interface IMotionSelectionControlViewModel : IViewModelBase
    {
        ICommand DisplayVmdDialogCommand { get; }
        bool IsVideoMotionSelected { get; set; }
        bool IsPirMotionSelected { get; set; }
        bool IsCustomTriggerSelected { get; set; }
        Visibility VideoMotionSelectionVisibility { get; }
        Visibility PirMotionSelectionVisibility { get; }
        Visibility CustomTriggerSelectionVisibility { get; }
        RecordingType CurrentRecordingType { get; }

        RecordingType GetSelectedRecordingType();
    }
}
