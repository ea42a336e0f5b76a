namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using System;

    /// <summary>
    /// Exception thrown when communication with the NVR failed.
    /// </summary>
    [Serializable]
    public class NvrNoContactException : NvrException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NvrNoContactException"/> class.
        /// </summary>
        /// <param name="message"> The message.</param>
        /// <param name="innerException"> The inner exception.</param>
        public NvrNoContactException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
