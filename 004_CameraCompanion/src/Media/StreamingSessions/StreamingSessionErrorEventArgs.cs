using System;

namespace CameraCompanion.Media.StreamingSessions
{
    public class StreamingSessionErrorEventArgs : EventArgs
    {
        public StreamingSessionErrorEventArgs(ConnectionPoint connectionPoint, StreamingSessionError error)
        {
            ConnectionPoint = connectionPoint;
            Error = error;
        }

        public ConnectionPoint ConnectionPoint { get; }

        public StreamingSessionError Error { get; }
    }
}
