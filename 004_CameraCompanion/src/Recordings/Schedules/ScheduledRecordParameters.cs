namespace CameraCompanion.Recordings.Schedules
{
    using CameraCompanion.Cameras;
    using CameraCompanion.Recordings.MotionDetection.Vmd1;

    /// <summary>
    /// What SetScheduledRecordConfigurationAsync writes: the configuration for one camera and
    /// whether the storage and the low-quality switch changed with it.
    /// </summary>
    public class ScheduledRecordParameters
    {
        public VapixCamera VapixDevice { get; set; }

        public ScheduledRecordConfiguration ScheduledRecordConfiguration { get; set; }

        public MotionDetectionWindow MotionDetectionWindow { get; set; }

        public bool IsStorageUpdated { get; set; }

        public bool HasLowSwitchChanged { get; set; }

        public bool IsMultistreamingEnabled { get; set; }
    }
}
