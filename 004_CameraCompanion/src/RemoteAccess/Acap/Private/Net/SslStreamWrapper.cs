/*
 * Wraps an SslStream so a client TLS handshake is limited by a fixed timeout. The handshake task
 * goes to a cancellation helper along with a cleanup callback and a token from the injected time
 * source. The cleanup disposes the stream and logs the expected exceptions from the handshake it
 * cut short.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CameraCompanion.RemoteAccess.Installation.Private.Net;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    internal class SslStreamWrapper : StreamWrapper, ISslStreamWrapper
    {
        /// <summary>
        /// Three seconds, shared by every instance, used to build the handshake token.
        /// </summary>
        private static readonly TimeSpan CancellationTimeOut = TimeSpan.FromSeconds(3.0);

        private readonly SslStream innerStream;
        private readonly ITimeSource timeSource;

        public SslStreamWrapper(SslStream stream, ITimeSource timeSource)
            : base(stream)
        {
            innerStream = stream;
            this.timeSource = timeSource;
        }

        public async Task AuthenticateAsClientAsync(string targetHost, X509CertificateCollection clientCertificates, SslProtocols enabledSslProtocols, bool checkCertificateRevocation)
        {
            // The token source is disposed when the awaited call returns or throws.
            using (var cts = timeSource.CreateCtsCanceledAfter(CancellationTimeOut))
            {
                await innerStream.AuthenticateAsClientAsync(targetHost, clientCertificates, enabledSslProtocols, checkCertificateRevocation).WithCancellationAsync(t => CleanupAsync(t).FailOnFaulted(), cts.Token);
            }
        }

        private async Task CleanupAsync(Task task)
        {
            // Disposing first makes the pending handshake end. The exception types it can raise
            // are logged at debug level, and any other fault still reaches the caller.
            innerStream.Dispose();

            try
            {
                await task;
            }
            catch (OperationCanceledException exception)
            {
                Log.Debug(exception);
            }
            catch (ObjectDisposedException exception)
            {
                Log.Debug(exception);
            }
            catch (SocketException exception)
            {
                Log.Debug(exception);
            }
        }
    }
}
