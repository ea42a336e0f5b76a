namespace CameraCompanion.Devices.Storage.Disks
{
    /// <summary>
    /// Disk health of a recorder: whether its disk is OK, and the disk's temperature.
    /// </summary>
    public class DiskHealthStatus
    {
        public DiskHealthStatus(bool diskStatus, int temperature)
        {
            DiskStatus = diskStatus;
            Temperature = temperature;
        }

        public bool DiskStatus { get; }

        public int Temperature { get; }
    }
}
