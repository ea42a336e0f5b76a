using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    /// <summary>
    /// Writes a request as the backup request is written (BackupService): the two-byte request
    /// type, the two-byte length of the text, then the UTF-8 text, all big-endian.
    /// </summary>
    internal class MessageWriter : IMessageWriter
    {
        public Task WriteAsync(SetupRequest request, IStreamWrapper stream, CancellationToken ct)
        {
            var body = Encoding.UTF8.GetBytes(request.Message);
            var buffer = new byte[body.Length + 4];
            buffer[0] = (byte)((int)request.RequestType >> 8);
            buffer[1] = (byte)request.RequestType;
            buffer[2] = (byte)(body.Length >> 8);
            buffer[3] = (byte)body.Length;
            body.CopyTo(buffer, 4);
            return stream.WriteAsync(buffer, 0, buffer.Length, ct);
        }
    }
}
