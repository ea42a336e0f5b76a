using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions
{
    /// <summary>
    /// Recorder could not be reached; can be caught as NvrException.
    /// </summary>
    [Serializable]
    public class NvrNoContactException : NvrException
    {
        // - Ensures that the parameter null condition check isn't flagged as redundant by Resharper
        // ReSharper disable RedundantArgumentDefaultValue
        public NvrNoContactException(string message = null, Exception innerException = null) : base(message, innerException) { }
        /// <summary>
        /// Message comes from the inner exception through the base constructor, which needs a
        /// non-null exception.
        /// </summary>
        public NvrNoContactException(Exception exception) : base(exception) { }
        // ReSharper restore RedundantArgumentDefaultValue
    }
}
