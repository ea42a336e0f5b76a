using System;

namespace CameraCompanion.Media.StreamingSessions
{
    public class StreamingClientConnectedEventArgs : EventArgs
    {
        public StreamingClientConnectedEventArgs(ConnectionPoint connectionPoint)
        {
            ConnectionPoint = connectionPoint;
        }

        public ConnectionPoint ConnectionPoint { get; }
    }
}
