// Stand-in for the maker's Axis.MediaStreaming library: byte channels to and from a client.
namespace Axis.MediaStreaming.DataStreaming
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public delegate Task<IEnumerable<byte>> ReadDataAsync(int numberBytes, CancellationToken ct);

    public delegate Task WriteDataAsync(IEnumerable<byte> data, CancellationToken ct);

    public interface IDataChannel
    {
        Task WriteAsync(IEnumerable<byte> data, CancellationToken ct);
    }

    public interface IExtendedDataChannel : IDataChannel, IDisposable
    {
        Task<IEnumerable<byte>> ReadAsync(int numberBytes, CancellationToken ct);

        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken ct = default);

        int Read(byte[] buffer, int offset, int count, CancellationToken ct);

        void Write(byte[] buffer, int offset, int count, CancellationToken ct);
    }

    public class DataStreamingException : Exception
    {
        public DataStreamingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public static class StreamExtensions
    {
        /// <summary>Reads at most the asked number of bytes; an empty result means the stream ended.</summary>
        public static ReadDataAsync ToReadDataAsync(this Stream stream) => async (numberBytes, ct) =>
        {
            var buffer = new byte[numberBytes];
            try
            {
                var read = await stream.ReadAsync(buffer, 0, numberBytes, ct).ConfigureAwait(false);
                return buffer.Take(read).ToArray();
            }
            catch (IOException e)
            {
                throw new DataStreamingException("Could not read from the stream.", e);
            }
        };

        public static WriteDataAsync ToWriteDataAsync(this Stream stream) => async (data, ct) =>
        {
            var bytes = data as byte[] ?? data.ToArray();
            try
            {
                await stream.WriteAsync(bytes, 0, bytes.Length, ct).ConfigureAwait(false);
            }
            catch (IOException e)
            {
                throw new DataStreamingException("Could not write to the stream.", e);
            }
        };
    }
}
