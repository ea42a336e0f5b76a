/*
 * Listens on a server socket for incoming streaming connections and serves each one as an
 * HTTP-style exchange. The request is parsed from a TCP data channel, matched by identifier
 * against the registered connection points, and answered with 400, 404 or 200. On acceptance a
 * live or playback filter thread is built for the connection point and run through a filter chain,
 * and failures are reported through SessionErrorOccurred. Start must be called before connection
 * points can be registered or the endpoint queried. The connection point dictionary is shared
 * between those callers and the socket callback.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using Axis.MediaStreaming.DataStreaming;
using Axis.MediaStreaming.Protocols.Http;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    [SingleInstance]
    internal class StreamingSessionService : IStreamingSessionService, IAutoStartedPlugin, IDisposable
    {
        public event EventHandler<StreamingClientConnectedEventArgs> ClientConnected;
        public event EventHandler<StreamingSessionErrorEventArgs> SessionErrorOccurred;

        public StreamingSessionService(Func<Action<Socket>, IServerSocket> serverSocketProvider,
            IStreamingRequestParser streamingRequestParser,
            ITcpDataChannelProvider tcpDataChannelProvider,
            IFilterThreadProvider filterThreadProvider,
            Func<IFilterThread, IFilterChainRunner> filterChainProvider)
        {
            this.streamingRequestParser = streamingRequestParser;
            this.tcpDataChannelProvider = tcpDataChannelProvider;
            this.filterThreadProvider = filterThreadProvider;
            this.filterChainProvider = filterChainProvider;
            
            // Concurrent so that registration and lookups from connection callbacks can overlap;
            // it is keyed by ConnectionPoint.Identifier, which streaming requests carry.
            connectionPoints = new ConcurrentDictionary<Guid, ConnectionPoint>();

            // Created last, once the fields read by ReceiveConnection are set; each socket the
            // server accepts is handed to ReceiveConnection.
            this.serverSocket = serverSocketProvider(ReceiveConnection);
        }

        public void Start()
        {
            ThrowIfDisposed();

            Asserter.Requires(!isStarted, "This instance has already been started.");

            Log.Info("Starting streaming session service");

            serverSocket.Start();

            // isStarted is set only after serverSocket.Start returns, so a Start that throws
            // leaves the service unstarted and the assertion does not block another attempt.
            this.isStarted = true;

            Log.Info("Started listening to {0}", serverSocket.GetLocalEndPoint());
        }

        public IPEndPoint GetConnectionEndPoint()
        {
            ThrowIfDisposed();
            ThrowIfNotStarted();

            return serverSocket.GetLocalEndPoint();
        }

        public void RegisterConnectionPoint(ConnectionPoint connectionPoint)
        {
            Parameter.RequiresNotNull(connectionPoint);
            ThrowIfDisposed();
            ThrowIfNotStarted();

            // A duplicate Identifier leaves the first registration in place and fails the
            // assertion, so requests with that identifier keep reaching the first point.
            if (connectionPoints.TryAdd(connectionPoint.Identifier, connectionPoint))
            {
                Log.Info("Registered {0}. {1} connection points exist.", connectionPoint, connectionPoints.Count);
            }
            else
            {
                Asserter.Fail("{0} was registered twice.", connectionPoint);
            }
        }

        public void UnregisterConnectionPoint(ConnectionPoint connectionPoint)
        {
            Parameter.RequiresNotNull(connectionPoint);
            ThrowIfDisposed();
            ThrowIfNotStarted();

            // Removal is by Identifier, so a different instance with the same Identifier also
            // removes the registered one; the log shows the instance actually removed.
            if (connectionPoints.TryRemove(connectionPoint.Identifier, out var removedConnectionPoint))
            {
                Log.Info("Unregistered {0}. {1} connection points exist.", removedConnectionPoint, connectionPoints.Count);
            }
            else
            {
                Asserter.Fail("{0} was not registered or unregistered twice.", connectionPoint);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void OnClientConnected(StreamingClientConnectedEventArgs e)
        {
            ClientConnected?.Invoke(this, e);
        }

        protected virtual void OnSessionErrorOccurred(StreamingSessionErrorEventArgs e)
        {
            SessionErrorOccurred?.Invoke(this, e);
        }

        /// <summary>
        /// Only the server socket is released, and only if it implements IDisposable; registered
        /// connection points and channels of connections already in progress are left as they are.
        /// Calls after the first do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    Log.Debug("Disposing");
                    DisposeManagedResources();
                }

                isDisposed = true;
            }
        }

        /// <summary>
        /// Answers a request that failed to parse with a 400 response; a write failure is logged
        /// rather than thrown, since the caller returns and disposes the channel right afterwards.
        /// </summary>
        private static async Task HandleBadStreamingRequestAsync(WriteDataAsync writeDataAsync, StreamingRequestException e, CancellationToken ct)
        {
            Log.Warn("Could not parse streaming request: {0}", e);

            var httpResponse = new HttpResponse(400, "Bad Request");

            try
            {
                await writeDataAsync(httpResponse.ToByteArray(), ct);
            }
            catch (DataStreamingException exception)
            {
                Log.Warn("Could not send HTTP response: {0}", exception);
            }
        }


        /// <summary>
        /// Bridges the socket's synchronous callback to the async handler without a cancellation
        /// token; the returned task is passed to FailOnFaulted instead of being awaited.
        /// </summary>
        private void ReceiveConnection(Socket socket) => ReceiveConnectionAsync(socket, CancellationToken.None).FailOnFaulted();

        private async Task ReceiveConnectionAsync(Socket socket, CancellationToken ct)
        {
            // The channel, and with it the socket, is disposed only when this method finishes. For
            // an accepted request that is after the filter chain has run, so the connection stays
            // open for the whole stream.
            using var dataChannel = tcpDataChannelProvider.GetTcpDataChannel(socket);

            StreamingRequest streamingRequest;

            try
            {
                streamingRequest = await streamingRequestParser.ParseAsync(dataChannel.ReadAsync, ct);
            }
            catch (StreamingRequestException e)
            {
                await HandleBadStreamingRequestAsync(dataChannel.WriteAsync, e, ct);
                return;
            }

            // Looks up the identifier from the request; an identifier with no registered point,
            // including one unregistered in the meantime, gets a 404.
            if (connectionPoints.TryGetValue(streamingRequest.Identifier, out var connectionPoint))
            {
                await AcceptStreamingRequestAsync(dataChannel, streamingRequest, connectionPoint, ct);
            }
            else
            {
                await DenyStreamingRequestAsync(dataChannel, streamingRequest, ct);
            }
        }

        private static async Task DenyStreamingRequestAsync(IDataChannel dataChannel, StreamingRequest streamingRequest, CancellationToken ct)
        {
            Log.Info("Streaming request denied. Connection point {0} does not exist.", streamingRequest.Identifier);

            var httpResponse = new HttpResponse(404, "Not Found");

            try
            {
                await dataChannel.WriteAsync(httpResponse.ToByteArray(), ct);
            }
            catch (DataStreamingException exception)
            {
                Log.Warn("Could not send HTTP response: {0}", exception);
            }
        }

        private async Task AcceptStreamingRequestAsync(IExtendedDataChannel dataChannel, StreamingRequest streamingRequest, ConnectionPoint connectionPoint, CancellationToken ct)
        {
            Log.Info("Accepting streaming request to {0}, for position {1}.", connectionPoint, streamingRequest.Position);

            // The filter thread is built before the 200 response is written, so if building it
            // throws, no success status is sent; the chain runner wraps that thread.
            var filterThread = await CreateFilterThreadAsync(connectionPoint, streamingRequest.Position, dataChannel);
            var filterChainRunner = filterChainProvider(filterThread);

            var httpResponse = new HttpResponse(200, "OK");

            try
            {
                await dataChannel.WriteAsync(httpResponse.ToByteArray(), ct);
            }
            catch (DataStreamingException exception)
            {
                // If the 200 cannot be sent, no ClientConnected event is raised and the filter
                // chain never runs.
                Log.Warn("Could not send HTTP response: {0}", exception);
                Log.Warn("Aborting stream request.");
                return;
            }

            var clientConnectedEventArgs = new StreamingClientConnectedEventArgs(connectionPoint);
            OnClientConnected(clientConnectedEventArgs);

            await ExecuteFilterChainAsync(filterChainRunner, connectionPoint, ct);
        }

        private async Task ExecuteFilterChainAsync(IFilterChainRunner filterChainRunner, ConnectionPoint connectionPoint, CancellationToken ct)
        {
            // Catch clauses are tried top to bottom. A ContactException whose InnerException's
            // InnerException is an AuthenticationException becomes UntrustedCertificate, and any
            // other ContactException becomes NoContact. UnauthorizedMediaAccessException maps to
            // UnauthorizedAccess and MediaException to Unknown; other exceptions propagate.
            try
            {
                await filterChainRunner.ExecuteAsync(ct);
            }
            catch (ContactException contactException) when (contactException.InnerException?.InnerException is AuthenticationException)
            {
                OnSessionErrorOccurred(new StreamingSessionErrorEventArgs(connectionPoint, StreamingSessionError.UntrustedCertificate));
            }
            catch (ContactException)
            {
                OnSessionErrorOccurred(new StreamingSessionErrorEventArgs(connectionPoint, StreamingSessionError.NoContact));
            }
            catch (UnauthorizedMediaAccessException)
            {
                OnSessionErrorOccurred(new StreamingSessionErrorEventArgs(connectionPoint, StreamingSessionError.UnauthorizedAccess));
            }
            catch (MediaException)
            {
                OnSessionErrorOccurred(new StreamingSessionErrorEventArgs(connectionPoint, StreamingSessionError.Unknown));
            }
        }

        private Task<IFilterThread> CreateFilterThreadAsync(ConnectionPoint connectionPoint, TimeSpan? timeOffset, IExtendedDataChannel dataChannel)
        {
            // Chooses the thread kind by the connection point's runtime type; any other subtype
            // fails the assertion.
            if (connectionPoint is LiveConnectionPoint)
            {
                return filterThreadProvider.CreateLiveThreadAsync((LiveConnectionPoint)connectionPoint, dataChannel);
            }

            if (connectionPoint is PlaybackConnectionPoint playbackConnectionPoint)
            {
                // The playback start is RecordingStartTime plus the request position: a recording
                // starting at 10:00 with a position of 5 minutes starts playback at 10:05. With a
                // null position, the lifted addition yields null.
                return filterThreadProvider.CreatePlaybackThreadAsync(connectionPoint.MediaServerInformation, playbackConnectionPoint.PlaybackConfiguration, playbackConnectionPoint.PlaybackConfiguration.RecordingStartTime + timeOffset, dataChannel, playbackConnectionPoint.VideoInfoAction, playbackConnectionPoint.FrameRateLimit, playbackConnectionPoint.VideoFrameRate);
            }

            throw Asserter.FailException("Invalid connection point: {0}", connectionPoint);
        }

        private void DisposeManagedResources()
        {
            (serverSocket as IDisposable)?.Dispose();
        }

        private void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        private void ThrowIfNotStarted()
        {
            if (!isStarted)
            {
                throw new InvalidOperationException("This instance has not been started.");
            }
        }


        private readonly IStreamingRequestParser streamingRequestParser;
        private readonly ITcpDataChannelProvider tcpDataChannelProvider;
        private readonly IFilterThreadProvider filterThreadProvider;
        private readonly Func<IFilterThread, IFilterChainRunner> filterChainProvider;
        private readonly ConcurrentDictionary<Guid, ConnectionPoint> connectionPoints;
        private readonly IServerSocket serverSocket;
        private bool isDisposed;
        private bool isStarted;
    }
}
