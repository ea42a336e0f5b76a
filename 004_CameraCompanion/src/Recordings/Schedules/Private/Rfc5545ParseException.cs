/*
 * Signals text that cannot be read as an RFC 5545 value, optionally wrapping the underlying error.
 */
using System;

namespace CameraCompanion.Recordings.Schedules.Private
{
    [Serializable]
    internal class Rfc5545ParseException : Exception
    {
        public Rfc5545ParseException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
