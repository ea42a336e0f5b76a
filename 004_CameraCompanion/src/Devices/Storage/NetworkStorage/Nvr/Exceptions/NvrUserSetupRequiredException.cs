using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions
{
    /// <summary>
    /// Recorder failure that calls for user setup on the recorder; can be caught as NvrException.
    /// </summary>
    [Serializable]
    public class NvrUserSetupRequiredException : NvrException
    {
        // - Ensures that the parameter null condition check isn't flagged as redundant by Resharper
        // ReSharper disable RedundantArgumentDefaultValue
        public NvrUserSetupRequiredException(string message = null, Exception innerException = null) : base(message, innerException) { }
        /// <summary>
        /// Goes through NvrException(Exception), so the message is copied from the inner exception.
        /// </summary>
        public NvrUserSetupRequiredException(Exception exception) : base(exception) { }
        // ReSharper restore RedundantArgumentDefaultValue
    }
}
