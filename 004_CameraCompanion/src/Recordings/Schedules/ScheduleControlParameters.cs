namespace CameraCompanion.Recordings.Schedules
{
    using System.Collections.Generic;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;

    /// <summary>
    /// What the schedule control shows: the device's schedules, which of them the recording uses,
    /// and the ones other video sources use (kept active, not removable).
    /// </summary>
    public class ScheduleControlParameters
    {
        public ScheduleControlParameters(IEnumerable<WeeklySchedule> schedules, IEnumerable<string> activeScheduleIds, Device onDevice, Camera camera,
            IEnumerable<string> additionalActiveScheduleIds, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            Schedules = schedules;
            ActiveScheduleIds = activeScheduleIds;
            OnDevice = onDevice;
            Camera = camera;
            AdditionalActiveScheduleIds = additionalActiveScheduleIds;
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
        }

        public IEnumerable<WeeklySchedule> Schedules { get; }

        public IEnumerable<string> ActiveScheduleIds { get; }

        public Device OnDevice { get; }

        public Camera Camera { get; }

        public IEnumerable<string> AdditionalActiveScheduleIds { get; }

        public bool IsMultiplePortDevice { get; }

        public bool IsMultipleViewDevice { get; }
    }
}
