namespace CameraCompanion.Recordings.Schedules.Private
{
    using System.Collections.Generic;
    using CameraCompanion.Devices;

    /// <summary>
    /// The add/edit schedule dialog's input: the device, the schedules already listed (their names
    /// must stay unique) and, when editing, the schedule to update (null when adding).
    /// </summary>
    internal class AddEditScheduleDialogParameters
    {
        public AddEditScheduleDialogParameters(Device device, IEnumerable<SelectableScheduleViewModel> schedules, WeeklySchedule scheduleToUpdate = null)
        {
            Device = device;
            Schedules = schedules;
            ScheduleToUpdate = scheduleToUpdate;
        }

        public Device Device { get; }

        public IEnumerable<SelectableScheduleViewModel> Schedules { get; }

        public WeeklySchedule ScheduleToUpdate { get; }
    }
}
