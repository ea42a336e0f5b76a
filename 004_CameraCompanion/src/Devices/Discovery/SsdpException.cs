/*
 * The exception type for SSDP discovery failures, with the usual set of exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.Devices.Discovery
{
    [Serializable]
    public class SsdpException : Exception
    {
        public SsdpException()
        {
        }

        public SsdpException(string message)
            : base(message)
        {
        }

        public SsdpException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Restores the exception during deserialization, which the Serializable attribute relies
        /// on.
        /// </summary>
        protected SsdpException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
