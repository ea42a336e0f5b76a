using System;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    /// <summary>
    /// What a local client asks for: the connection point by its identifier and, for playback, the
    /// position to start from.
    /// </summary>
    internal class StreamingRequest
    {
        public StreamingRequest(Guid identifier, TimeSpan? position)
        {
            Identifier = identifier;
            Position = position;
        }

        public Guid Identifier { get; }

        public TimeSpan? Position { get; }
    }
}
