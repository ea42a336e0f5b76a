using System;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// Reading or changing a camera's storage configuration failed on the device (disk error or a
    /// share that could not be prepared); the cause is the inner exception.
    /// </summary>
    [Serializable]
    public class StorageConfigurationException : Exception
    {
        public StorageConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
