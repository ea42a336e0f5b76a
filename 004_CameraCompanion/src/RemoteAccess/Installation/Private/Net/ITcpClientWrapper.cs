/*
 * Declares a disposable TCP client that connects asynchronously to an IP address and port and
 * exposes its connection as a stream wrapper.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface ITcpClientWrapper : IDisposable
    {
        Task ConnectAsync(IPAddress address, int port, 
            CancellationToken ct);

        IStreamWrapper GetStream();
    }
}
