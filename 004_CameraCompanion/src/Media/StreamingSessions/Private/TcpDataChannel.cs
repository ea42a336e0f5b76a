/*
 * Wraps a NetworkStream as a data channel. The async read and write calls delegate to the stream's
 * data-streaming adapters, and the synchronous Write translates socket failures into the channel's
 * exception types. Disposing the channel disposes the stream, which with the provider's settings
 * also closes the socket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.MediaStreaming.DataStreaming;
using Axis.Core.Contracts;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    internal class TcpDataChannel : IExtendedDataChannel
    {
        
        public TcpDataChannel(NetworkStream connectionStream)
        {
            Parameter.RequiresNotNull(connectionStream);

            this.connectionStream = connectionStream;

            log.Debug("Constructing");
        }


        public async Task<IEnumerable<byte>> ReadAsync(int numberBytes, CancellationToken ct)
        {
            ThrowIfDisposed();

            return await connectionStream.ToReadDataAsync().Invoke(numberBytes, ct);
        }

        public async Task WriteAsync(IEnumerable<byte> data, CancellationToken ct)
        {
            Parameter.RequiresNotNull(data);

            ThrowIfDisposed();
            
            await connectionStream.ToWriteDataAsync().Invoke(data, ct);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken ct = default)
        {
            throw new NotSupportedException();
        }

        public int Read(byte[] buffer, int offset, int count, CancellationToken ct)
        {
            throw new NotSupportedException();
        }

        public void Write(byte[] buffer, int offset, int count, CancellationToken ct)
        {
            ThrowIfDisposed();
            ct.ThrowIfCancellationRequested();

            // Cancellation closes the stream, which unblocks a pending synchronous Write. The
            // registration is released when the using block ends, so a later cancellation leaves
            // the stream open.
            using (ct.Register(connectionStream.Close))
            {
                try
                {
                    connectionStream.Write(buffer, offset, count);
                    return;
                }
                catch(IOException e)
                {
                    // An IOException raised because cancellation closed the stream is reported as
                    // cancellation; any other IOException becomes a DataStreamingException
                    // wrapping it.
                    if (ct.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }

                    throw new DataStreamingException("Could not write data to TCP channel.", e);
                }
                catch(ObjectDisposedException)
                {
                    throw new OperationCanceledException();
                }
                catch(InvalidOperationException)
                {
                    throw new OperationCanceledException();
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    log.Debug("Disposing");

                    DisposeManagedResources();
                }

                isDisposed = true;
            }
        }

        private void DisposeManagedResources()
        {
            // The stream owns the socket when created by TcpDataChannelProvider, so this also
            // closes the connection.
            connectionStream.Dispose();
        }

        private void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }


        private readonly NetworkStream connectionStream;
        private bool isDisposed;
        private readonly ILog log = Log.Create();
    }
}
