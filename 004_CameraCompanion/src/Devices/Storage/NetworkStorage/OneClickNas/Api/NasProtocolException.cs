using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api
{
    /// <summary>
    /// A NAS answered in a way that could not be understood, or refused an operation.
    /// </summary>
    [Serializable]
    internal class NasProtocolException : NasException
    {
        public NasProtocolException() { }

        public NasProtocolException(string message)
            : base(message)
        {
        }

        public NasProtocolException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
