/*
 * Exception type with an optional message and inner exception; the protected constructor lets
 * serialization rebuild an instance from SerializationInfo.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class AcapFileException : Exception
    {
        public AcapFileException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected AcapFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
