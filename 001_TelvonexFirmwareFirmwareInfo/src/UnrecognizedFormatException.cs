using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using Axis.Core.Contracts;
using System;
using System.Runtime.Serialization;

namespace Telvonex.Firmware.FirmwareInfo
{
    /// <summary>
    /// Represents an exception that occurs when a given file's format
    /// cannot be recognized by APIs contained in the <see cref="Telvonex.Firmware.FirmwareInfo"/> namespace
    /// </summary>
    [Serializable]
    public class UnrecognizedFormatException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnrecognizedFormatException"/> class
        /// </summary>
        public UnrecognizedFormatException() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="UnrecognizedFormatException"/> class
        /// with the error-message specified
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public UnrecognizedFormatException(string message) : base(message) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="UnrecognizedFormatException"/> class
        /// with the error-message and inner-exception specified
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.
        /// If the innerException parameter is not a null reference, the current exception is raised in a catch block
        /// that handles the inner exception.</param>
        public UnrecognizedFormatException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized
        /// object data.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains the source or
        /// destination of the serialized stream associated with the new System.Exception
        /// instance.</param>
        protected UnrecognizedFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The base constructor runs before this body, so this check happens only after
            // base(info, context) has already read from info.
            Parameter.RequiresNotNull(info);
        }

        /// <summary>
        /// Sets the System.Runtime.Serialization.SerializationInfo with information about
        /// the exception.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized
        /// object data.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains the source or
        /// destination of the serialized stream associated with the exception.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Checked before base.GetObjectData so that the base call never receives a null info.
            Parameter.RequiresNotNull(info);
            // Exception.GetObjectData writes the base state, such as the message and inner
            // exception. This class adds no fields of its own, so nothing more is written. Any
            // field added later must be stored here and read back in the deserialization
            // constructor, or it will be lost when the exception crosses an application-domain
            // boundary.
            base.GetObjectData(info, context);
        }
    }
}
