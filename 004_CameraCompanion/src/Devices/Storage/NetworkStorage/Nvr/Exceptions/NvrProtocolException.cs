using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions
{
    /// <summary>
    /// Recorder answered in a way that could not be handled; can be caught as NvrException.
    /// </summary>
    public class NvrProtocolException : NvrException
    {
        // - Ensures that the parameter null condition check isn't flagged as redundant by Resharper
        // ReSharper disable RedundantArgumentDefaultValue
        public NvrProtocolException(string message = null, Exception innerException = null) : base(message, innerException) { }
        /// <summary>
        /// Copies the inner message, so the exception must not be null.
        /// </summary>
        public NvrProtocolException(Exception exception) : base(exception.Message, exception) { }
        // ReSharper restore RedundantArgumentDefaultValue
    }
}
