/*
 * Pairs a device with its schedule information so a receiver knows which device the schedules
 * belong to. Both values are stored as given, without null checks.
 */
using CameraCompanion.Devices;

namespace CameraCompanion.Recordings.Schedules.Cache
{
    public class ScheduleInfoChangedNotification
    {
        internal ScheduleInfoChangedNotification(
            Device device,
            ScheduleInfo scheduleInfo)
        {
            this.Device = device;
            this.ScheduleInfo = scheduleInfo;
        }

        public Device Device { get; }
        public ScheduleInfo ScheduleInfo { get; }
    }
}
