using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions
{
    /// <summary>
    /// Base type for recorder failures; EnableEventsAsync turns it into a false result.
    /// </summary>
    [Serializable]
    public class NvrException : Exception
    {
        // - Ensures that the parameter null condition check isn't flagged as redundant by Resharper
        // ReSharper disable RedundantArgumentDefaultValue
        public NvrException(string message = null, Exception innerException = null) : base(message, innerException) { }
        /// <summary>
        /// Copies the inner message so the wrapper reads like its cause. The exception must not be
        /// null, since its Message is read.
        /// </summary>
        public NvrException(Exception exception) : base(exception.Message, exception) { }
        // ReSharper restore RedundantArgumentDefaultValue
    }
}
