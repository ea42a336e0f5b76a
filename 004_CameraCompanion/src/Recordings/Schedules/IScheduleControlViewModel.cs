/*
 * Describes the view model behind a schedule control. Commands add, edit and delete entries, check
 * flags cover always-on and scheduled modes, and pending ScheduleEdits sit beside the displayed
 * Schedules; IsSchedulesUpdated is read-only.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.Schedules.Private;

namespace CameraCompanion.Recordings.Schedules;

internal interface IScheduleControlViewModel : IViewModelBase
{
    ICommand AddNewScheduleCommand { get; }
    
    ICommand DeleteScheduleCommand { get; }
    
    ICommand EditScheduleCommand { get; }
    
    bool IsAlwaysOnChecked { get; set; }
    
    bool IsSchedulesChecked { get; set; }
    
    bool IsSchedulesUpdated { get; }
    
    ObservableCollection<SelectableScheduleViewModel> Schedules { get; }

    IList<ScheduleEdit> ScheduleEdits { get; }
    
    SelectableScheduleViewModel SelectedSchedule { get; set; }
}
