/*
 * Wraps a UdpClient whose socket is created, sized and bound to the given local endpoint when a
 * member first reads the Lazy value, not in the constructor. Callers then join or drop multicast
 * groups, set the TTL and receive timeout, send with SendAsync and read datagrams with the
 * blocking Receive. Dispose closes the socket once and marks the wrapper disposed. The multicast
 * and Receive calls check that flag, while the other members reach the socket directly.
 */
namespace Common.Net
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using Axis.Core.Logging;

    public class UdpClientWrapper : IUdpClientWrapper, IDisposable
    {
        private const int ReceiveBufferSize = 500000;

        private readonly Lazy<UdpClient> udpClient;
        private bool isDisposed;

        public UdpClientWrapper(EndPoint localEndPoint)
        {
            // In the default Lazy mode the factory runs once under a lock. A failed bind is
            // cached, so every later read of Value rethrows the same exception.
            this.udpClient = new Lazy<UdpClient>(() =>
            {
                var newLocalUdpClient = (UdpClient)null;
                try
                {
                    newLocalUdpClient = new UdpClient();
                    newLocalUdpClient.Client.ReceiveBufferSize = ReceiveBufferSize;

                    // Enable reuse address before bind
                    newLocalUdpClient.Client.SetSocketOption(
                        SocketOptionLevel.Socket,
                        SocketOptionName.ReuseAddress,
                        true);
                    // ReuseAddress is already set at this point. Set after Bind, it would not let
                    // another socket share this port.
                    newLocalUdpClient.Client.Bind(localEndPoint);

                    var clientToReturn = newLocalUdpClient;
                    // Nulling the local hands ownership to the Lazy, so the finally block closes
                    // the socket only if an earlier step threw. Errors from that close are logged
                    // and swallowed, so the original exception is the one that propagates.
                    newLocalUdpClient = null;
                    return clientToReturn;
                }
                finally
                {
                    if (newLocalUdpClient != null)
                    {
                        try
                        {
                            newLocalUdpClient.Close();
                        }
                        catch (SocketException socketException)
                        {
                            Log.Warn("Socket exception when closing the UDP client: {0}", socketException);
                        }
                        catch (ObjectDisposedException disposedException)
                        {
                            Log.Warn("Socket exception when disposing the UDP client: {0}", disposedException);
                        }
                        catch (NullReferenceException nullException)
                        {
                            Log.Warn("Null reference exception when closing the UDP client: {0}", nullException);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Reading Value here, as in most members, creates and binds the socket if no earlier call
        /// has.
        /// </summary>
        public EndPoint LocalEndPoint => this.udpClient.Value.Client.LocalEndPoint;

        public void Close()
        {
            this.udpClient.Value.Close();
        }

        public void DropMulticastGroup(IPAddress multicastAddress)
        {
            ThrowIfDisposed();
            this.udpClient.Value.DropMulticastGroup(multicastAddress);
        }

        public void JoinMulticastGroup(IPAddress multicastAddress, IPAddress localAddress)
        {
            ThrowIfDisposed();
            this.udpClient.Value.JoinMulticastGroup(multicastAddress, localAddress);
        }

        public void SetIPMulticastTimeToLive(int ipMulticastTimeToLive)
        {
            this.udpClient.Value.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, ipMulticastTimeToLive);
        }

        public void SetReceiveTimeout(int timeout)
        {
            this.udpClient.Value.Client.ReceiveTimeout = timeout;
        }

        /// <summary>
        /// ObjectDisposedException and NullReferenceException from a closed socket are both
        /// rethrown as SocketException with SocketError.Shutdown, so callers handle a single
        /// exception type.
        /// </summary>
        public async Task<int> SendAsync(byte[] data, int numberOfBytes, IPEndPoint endpoint)
        {
            try
            {
                Log.Debug("Sending announcement on interface {0}", udpClient.Value.Client.LocalEndPoint);
                // Only the first numberOfBytes bytes of the array are sent.
                return await Task<int>.Factory.FromAsync(
                        this.udpClient.Value.BeginSend,
                        this.udpClient.Value.EndSend,
                        data,
                        numberOfBytes,
                        endpoint,
                        null);
            }
            catch (ObjectDisposedException)
            {
                throw new SocketException((int)SocketError.Shutdown);
            }
            catch (NullReferenceException)
            {
                throw new SocketException((int)SocketError.Shutdown);
            }
        }

        public UdpResponse Receive()
        {
            this.ThrowIfDisposed();
            // The Any:0 endpoint is only a placeholder that Receive overwrites with the sender's
            // address. The call blocks until a datagram arrives, or until the receive timeout (in
            // milliseconds) expires and a SocketException is thrown.
            var remoteEndpoint = new IPEndPoint(IPAddress.Any, 0);
            return new UdpResponse { Buffer = this.udpClient.Value.Receive(ref remoteEndpoint), Sender = remoteEndpoint };
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// isDisposed makes repeated calls harmless. The socket is closed only on the disposing
        /// path, and Close on its own does not set the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    this.udpClient.Value.Close();
                }

                this.isDisposed = true;
            }
        }

        private void ThrowIfDisposed()
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }
    }
}
