/*
 * View model for one day in a weekday picker. The day and its display name are fixed after
 * construction, and the selected flag is kept through the view-model base's Get and Set.
 */
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using System;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class WeekdayViewModel : ViewModelBase
    {
        public WeekdayViewModel(
            DayOfWeek day,
            string name,
            bool isSelected)
        {
            // Only null is checked here; an empty name passes.
            name.RequiresNotNull(nameof(name));

            this.Day = day;
            // The initial value goes through the IsSelected setter and so through the base Set.
            this.IsSelected = isSelected;
            this.Name = name;
        }

        public DayOfWeek Day { get; private set; }

        public bool IsSelected
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string Name { get; private set; }
    }
}
