using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    /// <summary>
    /// Plain stream behind the setup protocol, so the protocol can be run over any stream.
    /// </summary>
    internal class StreamWrapper : IStreamWrapper
    {
        private readonly Stream stream;

        public StreamWrapper(Stream stream)
        {
            this.stream = stream;
        }

        public Task<int> ReadAsync(byte[] buffer, int offset, int length, CancellationToken ct) => stream.ReadAsync(buffer, offset, length, ct);

        public Task WriteAsync(byte[] buffer, int offset, int length, CancellationToken ct) => stream.WriteAsync(buffer, offset, length, ct);

        public Stream GetInnerStream() => stream;

        public void Close() => stream.Close();

        public Task CopyToAsync(IStreamWrapper destination, int bufferSize, CancellationToken ct) => stream.CopyToAsync(destination.GetInnerStream(), bufferSize, ct);

        public void Dispose() => stream.Dispose();
    }
}
