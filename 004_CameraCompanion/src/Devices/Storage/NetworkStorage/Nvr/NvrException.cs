/*
 * Base exception for NVR operations; both the message and the inner exception are optional.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using System;

    [Serializable]
    public class NvrException : Exception
    {
        public NvrException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
