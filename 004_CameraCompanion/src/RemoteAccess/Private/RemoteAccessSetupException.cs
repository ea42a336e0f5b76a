using System;
using System.Runtime.Serialization;

namespace CameraCompanion.RemoteAccess.Private
{
    /// <summary>
    /// A step of the one-time setup of remote access on a device failed.
    /// </summary>
    [Serializable]
    internal class RemoteAccessSetupException : Exception
    {
        public RemoteAccessSetupException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected RemoteAccessSetupException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
