/*
 * A credentials-specific NVR failure. Code that catches NvrException also catches this one.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using System;

    [Serializable]
    public class NvrInvalidCredentialsException : NvrException
    {
        public NvrInvalidCredentialsException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
