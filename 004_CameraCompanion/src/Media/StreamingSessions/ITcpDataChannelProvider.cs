/*
 * Declares how a TCP socket is turned into an extended data channel.
 */
using System.Net.Sockets;
using Axis.MediaStreaming.DataStreaming;

namespace CameraCompanion.Media.StreamingSessions
{
    public interface ITcpDataChannelProvider
    {
        IExtendedDataChannel GetTcpDataChannel(Socket socket);
    }
}
