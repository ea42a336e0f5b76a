/*
 * Exception for backup failures, with an optional message and inner exception. It is serializable
 * and includes the matching deserialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    [Serializable]
    internal class AcapBackupException : Exception
    {
        public AcapBackupException(string message = null, Exception innerException = null) : 
            base(message, innerException)
        {
        }

        /// <summary>
        /// The serialization infrastructure calls this to rebuild the exception from stored data
        /// when it is deserialized.
        /// </summary>
        protected AcapBackupException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
