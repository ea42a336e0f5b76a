/*
 * Performs one DNS exchange over TCP. It connects to port 53 of the given address, writes a
 * two-byte big-endian length followed by the request, then reads a two-byte length and exactly
 * that many response bytes. Each call opens and disposes its own TcpClient, so no connection state
 * is shared between calls. The public method reduces low-level failures to two outcomes. Closed,
 * disposed or invalid-state sockets, which is how token-driven closes surface, become
 * OperationCanceledException. IO and socket errors become DataStreamingException.
 */
#region

using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;


#endregion


namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class TcpTaskClient : ITcpTaskClient
    {
        /// <summary>
        /// 53 is the standard DNS port.
        /// </summary>
        private const int DefaultDnsPort = 53;

        public async Task<System.Collections.Generic.IEnumerable<byte>> WriteAndReadAsync(string dnsAddress, System.Collections.Generic.IEnumerable<byte> data, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(dnsAddress);
            Parameter.RequiresNotNull(data);
            // The data is materialized once, so the length prefix and the written bytes come from
            // the same snapshot.
            var dataArray = data.ToArray();

            try
            {
                return await WriteAndReadDataAsync(dnsAddress, dataArray, ct);
            }
            catch (NullReferenceException ex)
            {
                Log.Debug("Encountered null reference: {0}", ex);
                // Only the debug log keeps the original exception; the thrown
                // OperationCanceledException carries no inner exception.
                throw new OperationCanceledException();
            }
            catch (ObjectDisposedException)
            {
                Log.Info("Socket closed.");
                throw new OperationCanceledException();
            }
            catch (InvalidOperationException)
            {
                throw new OperationCanceledException();
            }
            catch (IOException ex)
            {
                throw new DataStreamingException("IO exception", ex);
            }
            catch (SocketException ex)
            {
                throw new DataStreamingException("Socket exception", ex);
            }
        }

        private static async Task<System.Collections.Generic.IEnumerable<byte>> WriteAndReadDataAsync(string dnsAddress, byte[] dataArray, CancellationToken ct)
        {
            // Disposing the client ends the connection after the response is read or when any step
            // fails.
            using (var tcpClient = new TcpClient())
            {
                await ConnectAsync(tcpClient, dnsAddress, DefaultDnsPort, ct);

                var stream = tcpClient.GetStream();
                Log.Debug("Writing SRV request to {0} using TCP.", dnsAddress);
                // DNS over TCP frames each message with its length, so the prefix must be written
                // before the request bytes.
                await WriteDataLengthAsync(stream, dataArray.Length, ct);

                await StreamExtensions.WriteAsync(stream, dataArray, 0, dataArray.Length, ct);

                Log.Debug("Reading SRV TCP response.");
                var packetSize = await GetPacketSizeAsync(stream, ct);
                var responseDataBuffer = await stream.ReadDataAsync(packetSize, ct);

                return responseDataBuffer.AsEnumerable();
            }
        }

        private static async Task ConnectAsync(TcpClient tcpClient, string address, int port, CancellationToken ct)
        {
            // Closing the client on cancellation aborts a connect that is still pending.
            using (ct.Register(tcpClient.Close))
            {
                await Task.Factory.FromAsync(tcpClient.BeginConnect, tcpClient.EndConnect, address, port, null);
            }
        }

        private static async Task WriteDataLengthAsync(NetworkStream stream, int dataLength, CancellationToken ct)
        {
            // prepare packet length
            var dataLengthBuffer = new byte[2];
            // Example: a length of 300 (0x012C) is written as 0x01 then 0x2C, high byte first.
            dataLengthBuffer[0] = (byte)((dataLength >> 8) & 0xFF);
            dataLengthBuffer[1] = (byte)(dataLength & 0xFF);

            await StreamExtensions.WriteAsync(stream, dataLengthBuffer, 0, dataLengthBuffer.Length, ct);
        }

        private static async Task<int> GetPacketSizeAsync(NetworkStream stream, CancellationToken ct)
        {
            // read packet length
            var lengthBytesBuffer = (await stream.ReadDataAsync(2, ct)).ToList();
            // Reverses the prefix: bytes 0x01 and 0x2C give (1 << 8) | 44 = 300. The result lies
            // between 0 and 65535, and zero yields an empty response.
            var packetSize = (lengthBytesBuffer[0] << 8) | lengthBytesBuffer[1];
            return packetSize;
        }
    }
}
