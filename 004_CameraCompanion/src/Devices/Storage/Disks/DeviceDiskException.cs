using System;

namespace CameraCompanion.Devices.Storage.Disks
{
    /// <summary>
    /// The device answers, but its disks could not be read or changed.
    /// </summary>
    public class DeviceDiskException : Exception
    {
        public DeviceDiskException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
