using System;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    internal class StreamingRequestException : Exception
    {
        public StreamingRequestException(string message)
            : base(message)
        {
        }

        public StreamingRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
