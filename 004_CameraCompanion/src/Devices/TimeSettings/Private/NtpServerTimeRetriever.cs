using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    /// <summary>
    /// A plain SNTP query (RFC 4330): one client request to UDP port 123, the server's transmit
    /// timestamp read from the answer.
    /// </summary>
    internal class NtpServerTimeRetriever : INtpServerTimeRetriever
    {
        private const int NtpPort = 123;
        private const int TransmitTimestampOffset = 40;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(3);
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public async Task<DateTime?> TryGetNtpTimeAsync(string ntpServer, CancellationToken ct = default)
        {
            if (string.IsNullOrWhiteSpace(ntpServer))
            {
                return null;
            }

            var request = new byte[48];
            request[0] = 0x1B; // leap indicator 0, version 3, mode 3 (client)

            try
            {
                using (var udp = new UdpClient())
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct))
                {
                    timeout.CancelAfter(Timeout);
                    using (timeout.Token.Register(() => udp.Close()))
                    {
                        await udp.SendAsync(request, request.Length, ntpServer, NtpPort).ConfigureAwait(false);
                        var answer = await udp.ReceiveAsync().ConfigureAwait(false);
                        return Parse(answer.Buffer);
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                ct.ThrowIfCancellationRequested();
                Log.Info($"No time from NTP server {ntpServer}: {e.Message}");
                return null;
            }
        }

        private static DateTime? Parse(byte[] answer)
        {
            if (answer.Length < TransmitTimestampOffset + 8)
            {
                return null;
            }

            ulong seconds = ReadUInt32(answer, TransmitTimestampOffset);
            ulong fraction = ReadUInt32(answer, TransmitTimestampOffset + 4);
            if (seconds == 0)
            {
                return null;
            }

            double milliseconds = seconds * 1000d + fraction * 1000d / 0x100000000L;
            return NtpEpoch.AddMilliseconds(milliseconds).ToLocalTime();
        }

        private static uint ReadUInt32(byte[] bytes, int offset) =>
            (uint)(bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3]);
    }
}
