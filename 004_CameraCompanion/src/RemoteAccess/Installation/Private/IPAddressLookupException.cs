/*
 * Exception raised when a device's stored address cannot be turned into an IP address; it has the
 * standard message, inner-exception and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.RemoteAccess.Installation.Private
{
    [Serializable]
    internal class IPAddressLookupException : Exception
    {
        public IPAddressLookupException()
        {
        }

        public IPAddressLookupException(string message) : base(message)
        {
        }

        public IPAddressLookupException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected IPAddressLookupException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
