/*
 * Exception whose message and inner exception are both optional and default to null.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    [Serializable]
    internal class RemoteAccessUpgradeException : Exception
    {
        public RemoteAccessUpgradeException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Paired with [Serializable], this lets the exception be rebuilt from SerializationInfo.
        /// </summary>
        protected RemoteAccessUpgradeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
