using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    /// <summary>
    /// Listens on the loopback address at a port the system picks and hands every accepted socket
    /// to the callback; only clients on this machine can connect.
    /// </summary>
    internal class ServerSocket : IServerSocket, IDisposable
    {
        public ServerSocket(Action<Socket> connectionReceived)
        {
            Parameter.RequiresNotNull(connectionReceived);

            this.connectionReceived = connectionReceived;
            listener = new TcpListener(IPAddress.Loopback, 0);
        }

        public IPEndPoint GetLocalEndPoint() => (IPEndPoint)listener.LocalEndpoint;

        public void Start()
        {
            listener.Start();
            Task.Run(AcceptLoopAsync);
        }

        public void Dispose()
        {
            isDisposed = true;
            listener.Stop();
        }

        private async Task AcceptLoopAsync()
        {
            while (!isDisposed)
            {
                Socket socket;
                try
                {
                    socket = await listener.AcceptSocketAsync().ConfigureAwait(false);
                }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException || e is InvalidOperationException)
                {
                    if (!isDisposed)
                    {
                        Log.Warn("Stopped accepting streaming clients: {0}", e.Message);
                    }

                    return;
                }

                connectionReceived(socket);
            }
        }

        private readonly Action<Socket> connectionReceived;
        private readonly TcpListener listener;
        private volatile bool isDisposed;
    }
}
