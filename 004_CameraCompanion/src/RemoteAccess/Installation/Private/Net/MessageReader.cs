using System.IO;
using CameraCompanion.RemoteAccess.Private;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    /// <summary>
    /// Reads a reply: the two-byte response code, the two-byte length, then that many bytes, all
    /// big-endian. A stream that ends early is a setup error.
    /// </summary>
    internal class MessageReader : IMessageReader
    {
        public async Task<SetupResponse> ReadAsync(IStreamWrapper stream, CancellationToken ct)
        {
            var header = await ReadExactlyAsync(stream, 4, ct);
            var body = await ReadExactlyAsync(stream, (header[2] << 8) | header[3], ct);
            return new SetupResponse((ResponseCode)((header[0] << 8) | header[1]), body);
        }

        private static async Task<byte[]> ReadExactlyAsync(IStreamWrapper stream, int length, CancellationToken ct)
        {
            var buffer = new byte[length];
            for (var read = 0; read < length;)
            {
                var count = await stream.ReadAsync(buffer, read, length - read, ct);
                if (count == 0)
                {
                    throw new RemoteAccessSetupException("The device closed the setup connection.", new EndOfStreamException());
                }

                read += count;
            }

            return buffer;
        }
    }
}
