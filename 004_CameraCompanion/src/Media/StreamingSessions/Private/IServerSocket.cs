/*
 * Declares a server socket that can be started and can report its local endpoint.
 */
using System.Net;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    internal interface IServerSocket
    {
        IPEndPoint GetLocalEndPoint();

        void Start();
    }
}
