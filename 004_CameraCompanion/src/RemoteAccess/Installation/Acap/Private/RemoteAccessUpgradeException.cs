/*
 * Signals a failed Remote Access ACAP upgrade step. AcapUpgradeService throws it when the bundled
 * version cannot be read and catches it again, and the class keeps the standard serialization
 * constructor.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class RemoteAccessUpgradeException : Exception
    {
        public RemoteAccessUpgradeException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected RemoteAccessUpgradeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
