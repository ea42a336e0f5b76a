/*
 * NVR failure subtype for protocol-level errors; the message and the inner exception are optional.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using System;

    public class NvrProtocolException : NvrException
    {
        public NvrProtocolException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
