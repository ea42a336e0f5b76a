/*
 * Wraps one weekly schedule for a selection list. Id and Name are read straight from the schedule,
 * and the IsActive flag is held through the view-model base's Get and Set.
 */
using Axis.Core.Contracts;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class SelectableScheduleViewModel : ViewModelBase
    {
        public SelectableScheduleViewModel(
            WeeklySchedule schedule)
        {
            // A null schedule is checked here because Id and Name read the schedule on every
            // access.
            schedule
                .RequiresNotNull(nameof(schedule));

            this.Schedule = schedule;
        }

        public string Id => this.Schedule.Id;

        public WeeklySchedule Schedule { get; }

        public bool IsActive
        {
            get => this.Get<bool>();
            set => this.Set(value);
        }

        public string Name => this.Schedule.Name;
    }
}
