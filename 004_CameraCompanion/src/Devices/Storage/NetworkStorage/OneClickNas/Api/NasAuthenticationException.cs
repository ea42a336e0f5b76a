using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api
{
    /// <summary>
    /// A NAS rejected the credentials.
    /// </summary>
    [Serializable]
    internal class NasAuthenticationException : NasException
    {
        public NasAuthenticationException() { }

        public NasAuthenticationException(string message)
            : base(message)
        {
        }

        public NasAuthenticationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
