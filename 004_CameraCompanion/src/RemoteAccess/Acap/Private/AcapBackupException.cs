/*
 * Declares a serializable internal exception that adds nothing beyond Exception's optional message
 * and inner cause.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    [Serializable]
    internal class AcapBackupException : Exception
    {
        /// <summary>
        /// Both parameters default to null, so this one constructor covers the empty, message-only
        /// and message-with-cause forms.
        /// </summary>
        public AcapBackupException(string message = null, Exception innerException = null) : base(message, innerException)
        {
        }

        protected AcapBackupException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
