/*
 * Creates a TcpDataChannel over an accepted socket, giving the NetworkStream ownership of the
 * socket and a one-minute read timeout (60000 ms).
 */
using System;
using System.Net.Sockets;
using Axis.Core.Contracts;
using Axis.MediaStreaming.DataStreaming;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    internal class TcpDataChannelProvider : ITcpDataChannelProvider
    {
        public IExtendedDataChannel GetTcpDataChannel(Socket socket)
        {
            Parameter.RequiresNotNull(socket);

            NetworkStream networkStream = null;

            try
            {
                networkStream = new NetworkStream(socket, true) { ReadTimeout = (int)Timeout.TotalMilliseconds };

                var tcpDataChannel = new TcpDataChannel(networkStream);

                // Clearing the local hands ownership to the channel, so the finally block disposes
                // the stream only if the channel constructor threw.
                networkStream = null;

                return tcpDataChannel;
            }
            finally
            {
                networkStream?.Dispose();
            }
        }

        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(1);
    }
}
