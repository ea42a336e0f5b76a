/*
 * Performs one DNS exchange over UDP. It sends the request as a single datagram to port 53 of the
 * given IP address and returns the first datagram received in reply. Each call creates and
 * disposes its own UdpClient. Cancellation works only by closing that client, which fails the
 * pending send or receive. The public method turns those failures into OperationCanceledException
 * and socket errors into DataStreamingException.
 */
#region

using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;


#endregion


namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class UdpTaskClient : IUdpTaskClient
    {
        private const int DefaultDnsPort = 53;

        public async Task<System.Collections.Generic.IEnumerable<byte>> WriteAndReadAsync(string dnsAddress, System.Collections.Generic.IEnumerable<byte> data, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(dnsAddress);
            Parameter.RequiresNotNull(data);

            var dataArray = data.ToArray();
            // IPAddress.Parse accepts only a literal IP address, not a host name. It runs before
            // the try block, so a malformed address throws FormatException unconverted.
            var ipEndpoint = new IPEndPoint(IPAddress.Parse(dnsAddress), DefaultDnsPort);

            try
            {
                return await WriteAndReadDataAsync(dataArray, ipEndpoint, ct);
            }
            catch (NullReferenceException ex)
            {
                Log.Debug("Encountered null reference: {0}", ex);
                throw new OperationCanceledException();
            }
            catch (ObjectDisposedException)
            {
                Log.Info("Socket closed.");
                throw new OperationCanceledException();
            }
            catch (InvalidOperationException)
            {
                Log.Info("Socket closed.");
                throw new OperationCanceledException();
            }
            catch (SocketException ex)
            {
                throw new DataStreamingException("Socket exception", ex);
            }
        }

        private static async Task<System.Collections.Generic.IEnumerable<byte>> WriteAndReadDataAsync(byte[] dataArray, IPEndPoint ipEndPoint, CancellationToken ct)
        {
            using (var udpClient = new UdpClient())
            {
                // No timeout is applied here. Without cancellation, the receive waits until some
                // datagram arrives.
                using (ct.Register(udpClient.Close))
                {
                    Log.Debug("Writing SRV request to {0} using UDP.", ipEndPoint.Address);
                    await SendDataAsync(udpClient, dataArray, ipEndPoint);

                    Log.Debug("Reading SRV UDP response.");
                    // Whatever datagram arrives first is returned; its sender is not compared with
                    // the endpoint the request went to.
                    var readRaw = await ReadDataAsync(udpClient);
                    var read = readRaw.AsEnumerable();
                    return read;
                }
            }
        }

        private static async Task<byte[]> ReadDataAsync(UdpClient udpClient)
        {
            return await Task<byte[]>.Factory.FromAsync(
                udpClient.BeginReceive,
                result =>
                    {
                        // EndReceive needs a ref endpoint. The Any/0 starting value is overwritten
                        // with the sender's address, which is then discarded.
                        var ep = new IPEndPoint(IPAddress.Any, 0);
                        return udpClient.EndReceive(result, ref ep);
                    },
                null,
                TaskCreationOptions.None);
        }

        private static async Task SendDataAsync(UdpClient udpClient, byte[] data, IPEndPoint endPoint)
        {
            // EndSend returns the number of bytes sent, which is awaited but not used.
            await Task<int>.Factory.FromAsync(
                udpClient.BeginSend,
                udpClient.EndSend,
                data,
                data.Length,
                endPoint,
                null);
        }
    }
}
