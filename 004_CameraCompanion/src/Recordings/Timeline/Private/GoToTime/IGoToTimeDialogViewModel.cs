/*
 * A dialog view model that adds a single member, its editable time text.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Timeline.Private.GoToTime;

internal interface IGoToTimeDialogViewModel : IExtendedDialogViewModelBase
{
    string TimeText { get; set; }
}
