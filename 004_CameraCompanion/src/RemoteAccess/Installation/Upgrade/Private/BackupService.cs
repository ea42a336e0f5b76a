/*
 * Asks the remote access add-on on a device to create a backup and maps each handled outcome to a
 * RemoteAccessBackupRequestResult. The application certificate is fetched first. If the device is
 * reached remotely, the request goes through the remote access backup service by serial number.
 * Otherwise a TCP connection is opened to the device's IP address on ServicePort and wrapped in
 * SSL using the serial number and the certificate. A four-byte request is then written and a
 * two-byte reply read. The listed failure exceptions are caught at the top and become Failed or
 * Canceled, so callers usually get a result rather than an exception.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.RemoteAccess;
using Axis.RemoteAccess.Backup;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.RemoteAccess.Installation.Private;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using CameraCompanion.RemoteAccess.Installation.Private.Net.Security;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Installation.Upgrade.Private
{
    internal class BackupService : IBackupService
    {
        /// <summary>
        /// TCP port on the device that the locally connected backup request goes to.
        /// </summary>
        private const int ServicePort = 2905;
        /// <summary>
        /// Length of the reply; the request buffer is sized as this plus two, which gives the four
        /// bytes the request frame needs.
        /// </summary>
        private const int ExpectedResponseLength = 2;
        /// <summary>
        /// Reply ids checked in the second reply byte after a zero first byte.
        /// </summary>
        private const int SuccessResponseId = 8;
        private const int FailResponseId = 9;
        /// <summary>
        /// Zero byte written as both request length bytes and expected as the first reply byte.
        /// </summary>
        private const byte EmptyMessageLength = 0;
        /// <summary>
        /// Factory so each local request gets its own TCP client, which is disposed when that
        /// request ends.
        /// </summary>
        private readonly Func<ITcpClientWrapper> tcpClientWrapperProvider;
        private readonly ISslConnectionService sslConnectionService;
        private readonly IApplicationCertificateService applicationCertificateService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly IRemoteAccessBackupService remoteAccessBackupService;
        private readonly IIpAddressRetriever ipAddressRetriever;
        /// <summary>
        /// Two-byte id written at the start of every local backup request.
        /// </summary>
        private readonly byte[] backupRequestId = { 0, 7 };

        public BackupService(Func<ITcpClientWrapper> tcpClientWrapperProvider, ISslConnectionService sslConnectionService,
            IApplicationCertificateService applicationCertificateService, IRemoteAccessInformationService remoteAccessInformationService,
            IRemoteAccessBackupService remoteAccessBackupService, IIpAddressRetriever ipAddressRetriever)
        {
            this.tcpClientWrapperProvider = tcpClientWrapperProvider;
            this.sslConnectionService = sslConnectionService;
            this.applicationCertificateService = applicationCertificateService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.remoteAccessBackupService = remoteAccessBackupService;
            this.ipAddressRetriever = ipAddressRetriever;
        }

        /// <summary>
        /// Runs inside a logging context. Socket, disposal, I/O, setup, backup, certificate and
        /// address lookup failures all map to Failed, and OperationCanceledException maps to
        /// Canceled. A write canceled inside WriteAsync arrives as BackupException and therefore
        /// reports Failed. Exception types not listed pass through to the caller.
        /// </summary>
        public Task<RemoteAccessBackupRequestResult> RequestBackupAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            return Log.Context(async () =>
            {
                Log.Info("Create Remote Access ACAP/ADDON backup requested. {0}", device);
                try
                {
                    var applicationCertificate = await applicationCertificateService.GetApplicationCertificateAsync(ct);
                    return await SendBackupRequestAsync(device, applicationCertificate, ct);
                }
                catch (SocketException exception)
                {
                    Log.Warn($"Failed to access socket: {device}. {exception}");
                    return RemoteAccessBackupRequestResult.Failed;
                }
                catch (ObjectDisposedException exception)
                {
                    Log.Warn($"Object was disposed: {device}. {exception}");
                    return RemoteAccessBackupRequestResult.Failed;
                }
                catch (OperationCanceledException exception)
                {
                    Log.Warn($"Operation was canceled: {device}. {exception}");
                    return RemoteAccessBackupRequestResult.Canceled;
                }
                catch (IOException exception)
                {
                    Log.Warn($"An existing connection was forcibly closed by the remote host: {device}. {exception}");
                    return RemoteAccessBackupRequestResult.Failed;
                }
                catch (RemoteAccessSetupException exception)
                {
                    Log.Warn($"Remote Access ACAP/ADDON backup failed. {device}. {exception}");
                    return RemoteAccessBackupRequestResult.Failed;
                }
                catch (BackupException exception)
                {
                    Log.Warn($"Remote Access ACAP/ADDON backup failed. {device}. {exception}");
                    return RemoteAccessBackupRequestResult.Failed;
                }
                catch (Certificates.CertificateException exception)
                {
                    Log.Warn($"Could not fetch client certificate. {device}. {exception}");
                    return RemoteAccessBackupRequestResult.Failed;
                }
                catch (Installation.Private.IPAddressLookupException exception)
                {
                    Log.Warn($"Failed to find device ip address: {device}. {exception}");
                    return RemoteAccessBackupRequestResult.Failed;
                }
            });
        }

        /// <summary>
        /// Chooses the path by asking whether the device is currently reached remotely; only the
        /// local path uses the certificate.
        /// </summary>
        private async Task<RemoteAccessBackupRequestResult> SendBackupRequestAsync(Device device,
            X509Certificate2 applicationCertificate, CancellationToken ct)
        {
            var result = await remoteAccessInformationService.IsRemoteAsync(device)
                ? await SendBackupRemoteAsync(device, ct)
                : await SendBackupLocallyConnectedAsync(device, applicationCertificate, ct);

            return result;
        }

        /// <summary>
        /// Delegates to the backup service by serial number and maps its boolean to Ok or Failed.
        /// </summary>
        private async Task<RemoteAccessBackupRequestResult> SendBackupRemoteAsync(Device device, CancellationToken cancellationToken)
        {
            if (await remoteAccessBackupService.BackupRequestAsync(device.SerialNumber, cancellationToken))
            {
                Log.Info("Remote Access ACAP/ADDON backup successfully created. {0}", device);
                return RemoteAccessBackupRequestResult.Ok;
            }
            Log.Warn("Remote Access ACAP/ADDON backup failed to be created. {0}", device);
            return RemoteAccessBackupRequestResult.Failed;
        }

        /// <summary>
        /// The order is fixed: resolve the address, connect, upgrade the stream to SSL, write, then
        /// read. The using blocks dispose the SSL stream and then the client only after the reply
        /// is read. An address lookup failure here propagates to RequestBackupAsync.
        /// </summary>
        private async Task<RemoteAccessBackupRequestResult> SendBackupLocallyConnectedAsync(Device device,
            X509Certificate2 applicationCertificate, CancellationToken ct)
        {
            var ipAddress = await ipAddressRetriever.GetDeviceIpAddressAsync(device);
            using (var client = tcpClientWrapperProvider())
            {
                await client.ConnectAsync(ipAddress, ServicePort, ct);

                var deviceSerialNumber = new DeviceSerialNumber(device.SerialNumber);
                using (var sslStream = await sslConnectionService.TurnOnSslConnectionAsync(client.GetStream(), deviceSerialNumber, applicationCertificate))
                {
                    await SendBackupRequestAsync(sslStream, ct);
                    return await ReadBackupResponseAsync(sslStream, device, ct);
                }
            }
        }

        /// <summary>
        /// Builds the frame [id0, id1, 0, 0]: the two-byte request id followed by a two-byte length
        /// of zero, since the request carries no body.
        /// </summary>
        private async Task SendBackupRequestAsync(IStreamWrapper sslStream, CancellationToken ct)
        {
            var messageBuffer = new byte[ExpectedResponseLength + 2];
            messageBuffer[0] = backupRequestId[0];
            messageBuffer[1] = backupRequestId[1];
            messageBuffer[2] = EmptyMessageLength;
            messageBuffer[3] = EmptyMessageLength;

            await WriteAsync(sslStream, messageBuffer, ct);
        }

        /// <summary>
        /// Turns cancellation and RemoteAccessException from the stream into BackupException, which
        /// RequestBackupAsync reports as Failed.
        /// </summary>
        private static async Task WriteAsync(IStreamWrapper sslStream, byte[] buffer, CancellationToken ct)
        {
            Parameter.RequiresNotNull(sslStream, nameof(sslStream));
            Parameter.RequiresNotNull(buffer, nameof(buffer));

            try
            {
                await sslStream.WriteAsync(buffer, 0, buffer.Length, ct);
            }
            catch (OperationCanceledException exception)
            {
                Log.Info("Write to communication stream was canceled.");
                throw new BackupException("Write to communication stream was canceled.", exception);
            }
            catch (RemoteAccessException exception)
            {
                Log.Debug("Write to communication stream failed: {0}", exception);
                throw new BackupException("Write to communication stream failed: {0}", exception);
            }
        }

        /// <summary>
        /// Reads one two-byte reply into a zeroed buffer and matches it. [0, SuccessResponseId]
        /// gives Ok, and [0, FailResponseId] gives Failed. Any other pair, such as a non-zero first
        /// byte, gives Unknown.
        /// </summary>
        private static async Task<RemoteAccessBackupRequestResult> ReadBackupResponseAsync(IStreamWrapper sslStream, Device device, CancellationToken ct)
        {
            var responseBuffer = new byte[ExpectedResponseLength];
            await sslStream.ReadAsync(responseBuffer, 0, responseBuffer.Length, ct);

            if (responseBuffer[0] == EmptyMessageLength && responseBuffer[1] == SuccessResponseId)
            {
                Log.Info("Remote Access ACAP backup successfully created for. {0}", device);
                return RemoteAccessBackupRequestResult.Ok;
            }
            if (responseBuffer[0] == EmptyMessageLength && responseBuffer[1] == FailResponseId)
            {
                Log.Warn("Got response failed while requesting Remote Access ACAP backup. {0}", device);
                return RemoteAccessBackupRequestResult.Failed;
            }

            Log.Warn("Unknown Remote Access ACAP backup response. Could not create backup. {0}", device);
            return RemoteAccessBackupRequestResult.Unknown;
        }
    }


    /// <summary>
    /// Exception for failed writes on the backup stream. Both constructor arguments default to
    /// null, so it can be built with no arguments, a message alone, or a message and inner
    /// exception.
    /// </summary>
    [Serializable]
    internal class BackupException : System.Exception
    {
        public BackupException(string message = null, Exception innerException = null) : base(message, innerException)
        {
        }

        protected BackupException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
