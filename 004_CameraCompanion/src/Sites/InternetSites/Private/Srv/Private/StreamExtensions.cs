/*
 * Wraps a Stream's Begin/End asynchronous calls in tasks that react to a cancellation token by
 * closing the stream, then turning the resulting disposal or invalid-state errors into
 * TaskCanceledException. WriteAsync writes one buffer this way. ReadDataAsync calls the private
 * ReadAsync repeatedly until a buffer of exactly the requested size is full. If the stream ends
 * first, it throws EndOfStreamException.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Threading;


#endregion


namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal static class StreamExtensions
    {
        internal static async Task WriteAsync(this Stream stream, byte[] buffer, int offset, int count, CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                throw new TaskCanceledException();
            }

            // Closing the stream is the only way a pending BeginWrite is aborted on cancellation.
            // Disposing the registration after the write unregisters the callback, so a later
            // cancellation leaves the stream open.
            using (ct.Register(stream.Close))
            {
                try
                {
                    await Task.Factory.FromAsync(stream.BeginWrite, stream.EndWrite, buffer, offset, count, null);
                }
                catch (IOException)
                {
                    // Socket is closed anyway
                    if (ct.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }

                    // With no cancellation requested, the IOException is a genuine transfer
                    // failure and is rethrown unchanged.
                    throw;
                }
                catch (ObjectDisposedException)
                {
                    // Disposed or invalid-state stream errors are reported as cancellation whether
                    // or not the token was actually set.
                    throw new TaskCanceledException();
                }
                catch (InvalidOperationException)
                {
                    throw new TaskCanceledException();
                }
            }
        }

        internal static async Task<IEnumerable<byte>> ReadDataAsync(this Stream stream, int numberBytes, CancellationToken ct)
        {
            // A request for zero bytes skips the loop and returns an empty sequence without
            // touching the stream.
            var buffer = new byte[numberBytes];
            var offset = 0;

            while (offset < buffer.Length)
            {
                ct.ThrowIfCancellationRequested();
                // A single read may return fewer bytes than asked. For example, asking for 10 and
                // getting 4 leads to a second read of 6 bytes at offset 4.
                var bytesRead = await ReadAsync(stream, buffer, offset, (buffer.Length - offset), ct);

                // A zero-byte read means the peer closed the stream before the requested count
                // arrived.
                if (bytesRead == 0)
                {
                    throw new EndOfStreamException("Unexpected end of stream.");
                }

                offset += bytesRead;
            }

            return buffer.AsEnumerable();
        }

        private static async Task<int> ReadAsync(Stream stream, byte[] buffer, int offset, int count, CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                return await TaskBuilder.FromIsCanceled<int>();
            }

            // Same close-on-cancel scheme as WriteAsync, here aborting a pending BeginRead.
            using (ct.Register(stream.Close))
            {
                try
                {
                    return await Task<int>.Factory.FromAsync(
                            stream.BeginRead, 
                            stream.EndRead, 
                            buffer, 
                            offset, 
                            count, 
                            null);

                }
                catch (IOException)
                {
                    // Socket is closed anyway
                    if (ct.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }

                    throw;
                }
                catch (ObjectDisposedException)
                {
                    // As in WriteAsync, disposal and invalid state both surface as cancellation.
                    throw new TaskCanceledException();
                }
                catch (InvalidOperationException)
                {
                    throw new TaskCanceledException();
                }
            }
        }
    }
}
