/*
 * Declares a streaming session service that raises events for connected clients and session
 * errors, exposes a connection endpoint, and registers or unregisters connection points.
 */
using System;
using System.Net;

namespace CameraCompanion.Media.StreamingSessions
{
    public interface IStreamingSessionService
    {
        event EventHandler<StreamingClientConnectedEventArgs> ClientConnected;
        event EventHandler<StreamingSessionErrorEventArgs> SessionErrorOccurred;

        IPEndPoint GetConnectionEndPoint();

        void RegisterConnectionPoint(ConnectionPoint connectionPoint);

        void UnregisterConnectionPoint(ConnectionPoint connectionPoint);
    }
}
