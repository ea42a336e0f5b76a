/*
 * Writes byte ranges to a data channel and turns write failures into MediaException. The exception
 * is a socket reset, abort or timeout, which it treats as the client going away: it marks the
 * channel closed, interrupts the given filter thread and returns normally. The closed flag is
 * never cleared, so every later Write on this instance is dropped with only a trace message.
 */
using Axis.Core.Logging;
using Axis.MediaStreaming;
using Axis.MediaStreaming.DataStreaming;
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace CameraCompanion.Media.Streaming.Private
{
    internal sealed class TargetWriter
    {
        private readonly ILog log = Log.Create();
        private bool isChannelClosed;

        public void Write(IExtendedDataChannel dataChannel, IFilterThread filterThread, byte[] data, int offset, int count)
        {
            if (isChannelClosed)
            {
                log.Trace("Ignoring data because the data channel is closed.");
                return;
            }

            WriteToTarget(dataChannel, filterThread, data, offset, count);
        }

        private void WriteToTarget(IExtendedDataChannel dataChannel, IFilterThread filterThread, byte[] data, int offset, int count)
        {
            log.Trace($"before write to output {count} bytes");
            try
            {
                // No cancellation token is passed, so the write ends only by completing or by an
                // exception from the channel.
                dataChannel.Write(data, offset, count, CancellationToken.None);
            }
            catch (OperationCanceledException ex)
            {
                log.Info("DataChannel has been canceled.");
                throw new MediaException(ex, "The underlying channel was canceled.");
            }
            catch (DataStreamingException dataStreamingException)
            {
                // The exception chain is unwrapped two levels, from DataStreamingException to
                // IOException to SocketException. A missing level at either step is reported as a
                // generic lost connection.
                var ioException = dataStreamingException.InnerException as IOException;
                if (ioException == null)
                {
                    throw new MediaException("Client connection lost.", dataStreamingException);
                }

                var socketException = ioException.InnerException as SocketException;
                if (socketException == null)
                {
                    throw new MediaException("Client connection lost.", dataStreamingException);
                }

                switch (socketException.SocketErrorCode)
                {
                    case SocketError.ConnectionReset:
                    case SocketError.ConnectionAborted:
                    case SocketError.TimedOut:
                        {
                            log.Info($"Connection closed: {socketException.SocketErrorCode}");
                            isChannelClosed = true;
                            // The filter thread is optional; when it is null, the closed flag
                            // alone stops later writes.
                            if (filterThread != null)
                            {
                                filterThread.Interrupt();
                            }
                            return;
                        }

                    default:
                        throw new MediaException(dataStreamingException, "Client connection lost. Socket error: {0}", socketException.SocketErrorCode);
                }
            }
            log.Trace("after write to output");
        }
    }
}
