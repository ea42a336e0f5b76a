/*
 * Defines the exception type for export failures, with the usual constructors for a message, an
 * inner exception and serialization.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    [Serializable]
    internal class ExportException : Exception
    {
        #region Constructors

        public ExportException()
        {
        }

        public ExportException(string message)
            : base(message)
        {
        }

        public ExportException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Required by [Serializable]: rebuilds the exception from serialized data during
        /// deserialization.
        /// </summary>
        protected ExportException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
