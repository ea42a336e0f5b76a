/*
 * Declares a serializable internal exception that IpAddressRetriever throws when a device address
 * cannot become an IPAddress; it holds only Exception's message and cause.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.RemoteAccess.Acap.Private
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

        /// <summary>
        /// Deserialization constructor, so the [Serializable] type can be rebuilt from
        /// SerializationInfo.
        /// </summary>
        protected IPAddressLookupException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
