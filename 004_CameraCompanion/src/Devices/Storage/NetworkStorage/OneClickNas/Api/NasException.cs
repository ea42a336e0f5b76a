using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api
{
    /// <summary>
    /// A NAS could not be used.
    /// </summary>
    [Serializable]
    internal class NasException : Exception
    {
        public NasException() { }

        public NasException(string message)
            : base(message)
        {
        }

        public NasException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
