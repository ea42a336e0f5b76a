/*
 * Add or edit schedule dialog. It holds weekdays, a name, start and end times as both text and
 * slider values, a choice between entire day and specified time, and the resulting NewSchedule.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.Schedules.Private;
using System.Collections.ObjectModel;

namespace CameraCompanion.Recordings.Schedules
{
    internal interface IAddEditScheduleDialogViewModel : IExtendedDialogViewModelBase
    {
        ObservableCollection<WeekdayViewModel> Weekdays { get; }
        string Title { get; }
        string Name { get; set; }
        string StartTimeString { get; set; }
        string EndTimeString { get; set; }
        double StartTimeSliderValue { get; set; }
        double EndTimeSliderValue { get; set; }
        WeeklySchedule NewSchedule { get; }
        bool IsEntireDayChecked { get; set; }
        bool IsSpecifyTimeChecked { get; set; }
    }
}
