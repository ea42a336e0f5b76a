/*
 * Asks a device to create a backup of its Remote Access ACAP and reduces the outcome to an
 * AcapBackupRequestResult. RequestBackupAsync fetches the application certificate, and
 * SendBackupRequestAsync then picks a path. A device reported as remote is backed up through the
 * remote access backup service by serial number. Any other device gets a direct connection: the
 * code resolves its IP address, connects over TCP to AcapServicePort, upgrades the connection to
 * SSL with the certificate and serial number, writes a four-byte request and reads a two-byte
 * reply. RequestBackupAsync catches and logs the expected exceptions, mapping cancellation to
 * Canceled and the rest to Failed.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.RemoteAccess;
using Axis.RemoteAccess.Backup;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.RemoteAccess.Installation.Private;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using CameraCompanion.RemoteAccess.Installation.Private.Net.Security;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    /// <summary>
    /// Keeps no per-request state: each direct backup creates its own TCP client and SSL stream, so
    /// the injected services are the only shared fields.
    /// </summary>
    internal class AcapBackupService : IAcapBackupService
    {
        private const int AcapServicePort = 2905;
        /// <summary>
        /// A reply is read into a buffer of exactly this many bytes. Byte 0 must equal
        /// EmptyMessageLength, and byte 1 is compared with SuccessResponseId and FailResponseId.
        /// </summary>
        private const int ExpectedResponseLength = 2;
        private const int SuccessResponseId = 8;
        private const int FailResponseId = 9;
        /// <summary>
        /// Zero, used both as the two trailing bytes of the request and as the expected first byte
        /// of the reply.
        /// </summary>
        private const byte EmptyMessageLength = 0;
        /// <summary>
        /// Called once per direct backup to get a fresh client, which that call disposes when it
        /// leaves its using block.
        /// </summary>
        private readonly Func<ITcpClientWrapper> tcpClientWrapperProvider;
        private readonly ISslConnectionService sslConnectionService;
        private readonly IApplicationCertificateService applicationCertificateService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly IRemoteAccessBackupService remoteAccessBackupService;
        private readonly IIpAddressRetriever ipAddressRetriever;
        /// <summary>
        /// Gives the first two bytes of the request message; SendBackupRequestAsync reads the array
        /// by index.
        /// </summary>
        private readonly byte[] backupRequestId = { 0, 7 }; //device backup

        public AcapBackupService(Func<ITcpClientWrapper> tcpClientWrapperProvider,
                                 ISslConnectionService sslConnectionService,
                                 IApplicationCertificateService applicationCertificateService,
                                 IRemoteAccessInformationService remoteAccessInformationService,
                                 IRemoteAccessBackupService remoteAccessBackupService,
                                 IIpAddressRetriever ipAddressRetriever)
        {
            this.tcpClientWrapperProvider = tcpClientWrapperProvider;
            this.sslConnectionService = sslConnectionService;
            this.applicationCertificateService = applicationCertificateService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.remoteAccessBackupService = remoteAccessBackupService;
            this.ipAddressRetriever = ipAddressRetriever;
        }

        /// <summary>
        /// Returns Ok, Failed, Canceled or Unknown. The exception types listed below become results
        /// instead of being rethrown, and other exception types are not caught here.
        /// </summary>
        public Task<AcapBackupRequestResult> RequestBackupAsync(Device device, CancellationToken ct)
        {
            // Runs before the logging context and outside the try, so whatever this check raises
            // is not turned into a result.
            Axis.Core.Contracts.Parameter.RequiresNotNull(device);

            return Log.Context(async () =>
            {
                Log.Info("Create Remote Access ACAP backup requested. {0}", device);

                try
                {
                    // The certificate is fetched before the remote/local decision, so a
                    // CertificateException here fails the request even for a remote device, whose
                    // path never uses the certificate.
                    var applicationCertificate =
                        await applicationCertificateService.GetApplicationCertificateAsync(ct);

                    return await SendBackupRequestAsync(device, applicationCertificate, ct);
                }
                catch (SocketException socketException)
                {
                    Log.Warn($"Failed to access socket: {device}. {socketException}");
                    return AcapBackupRequestResult.Failed;
                }
                catch (ObjectDisposedException disposedException)
                {
                    Log.Warn($"Object was disposed: {device}. {disposedException}");
                    return AcapBackupRequestResult.Failed;
                }
                catch (OperationCanceledException canceledException)
                {
                    // Only a cancellation that arrives unwrapped gives Canceled. WriteAsync wraps
                    // a cancellation during the write into AcapBackupException, so that case ends
                    // as Failed.
                    Log.Warn($"Operation was canceled: {device}. {canceledException}");
                    return AcapBackupRequestResult.Canceled;
                }
                catch (IOException ioException)
                {
                    Log.Warn($"An existing connection was forcibly closed by the remote host: {device}. {ioException}");
                    return AcapBackupRequestResult.Failed;
                }
                catch (RemoteAccessSetupException remoteAccessSetupException)
                {
                    Log.Warn($"Remote Access ACAP backup failed. {device}. {remoteAccessSetupException}");
                    return AcapBackupRequestResult.Failed;
                }
                catch (AcapBackupException acapBackupException)
                {
                    Log.Warn($"Remote Access ACAP backup failed. {device}. {acapBackupException}");
                    return AcapBackupRequestResult.Failed;
                }
                catch (CertificateException certificateException)
                {
                    Log.Warn($"Could not fetch client certificate. {device}. {certificateException}");
                    return AcapBackupRequestResult.Failed;
                }
                catch (IPAddressLookupException ipAddressLookupException)
                {
                    Log.Warn($"Failed to find device ip address: {device}. {ipAddressLookupException}");
                    return AcapBackupRequestResult.Failed;
                }
            });
        }

        /// <summary>
        /// Routes on IsRemoteAsync: true uses the remote backup service and ignores the
        /// certificate; false uses the direct SSL connection.
        /// </summary>
        private async Task<AcapBackupRequestResult> SendBackupRequestAsync(Device device,
                                                                           X509Certificate2 applicationCertificate,
                                                                           CancellationToken ct)
        {
            var isRemote = await remoteAccessInformationService.IsRemoteAsync(device);
            if (isRemote)
            {
                return await SendBackupRemoteAsync(device, ct);
            }

            return await SendBackupLocallyConnectedAsync(device, applicationCertificate, ct);
        }

        private async Task<AcapBackupRequestResult> SendBackupRemoteAsync(Device device,
                                                                          CancellationToken ct)
        {
            // Either way, this path itself returns only Ok or Failed, never Unknown.
            var isBackupSuccessful = await remoteAccessBackupService.BackupRequestAsync(device.SerialNumber, ct);
            if (isBackupSuccessful)
            {
                Log.Info("Remote Access ACAP backup successfully created. {0}", device);
                return AcapBackupRequestResult.Ok;
            }

            Log.Warn("Remote Access ACAP backup failed to be created. {0}", device);
            return AcapBackupRequestResult.Failed;
        }

        private async Task<AcapBackupRequestResult> SendBackupLocallyConnectedAsync(Device device,
                                                                                    X509Certificate2 applicationCertificate,
                                                                                    CancellationToken ct)
        {
            // The address is resolved before the client is created, so a failed lookup opens no
            // socket.
            var ipAddress = await ipAddressRetriever.GetDeviceIpAddressAsync(device);
            using (var client = tcpClientWrapperProvider())
            {
                // Connects to the fixed AcapServicePort. The using block disposes the client on
                // every exit, including exceptions thrown by the steps below.
                await client.ConnectAsync(ipAddress, AcapServicePort, ct);

                var serialNumber = new DeviceSerialNumber(device.SerialNumber);
                using (var sslStream = await sslConnectionService.TurnOnSslConnectionAsync(client.GetStream(),
                                                                                           serialNumber,
                                                                                           applicationCertificate))
                {
                    // The request is fully awaited before the reply is read over the same stream.
                    // Both steps sit inside the inner using, so the SSL stream is disposed before
                    // the TCP client.
                    await SendBackupRequestAsync(sslStream, ct);

                    return await ReadBackupResponseAsync(sslStream, device, ct);
                }
            }
        }

        private async Task SendBackupRequestAsync(IStreamWrapper sslStream,
                                                  CancellationToken ct)
        {
            // Builds four bytes: the two request id bytes followed by two EmptyMessageLength
            // bytes. With the current backupRequestId this is 0, 7, 0, 0.
            var message = new[]
            {
                backupRequestId[0],
                backupRequestId[1],
                EmptyMessageLength,
                EmptyMessageLength
            };

            await WriteAsync(sslStream, message, ct);
        }

        /// <summary>
        /// Converts cancellation and RemoteAccessException from the stream into
        /// AcapBackupException. RequestBackupAsync then handles both through one catch that returns
        /// Failed.
        /// </summary>
        private static async Task WriteAsync(IStreamWrapper sslStream, byte[] buffer, CancellationToken ct)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(sslStream);
            Axis.Core.Contracts.Parameter.RequiresNotNull(buffer);

            try
            {
                await sslStream.WriteAsync(buffer, 0, buffer.Length, ct);
            }
            catch (OperationCanceledException e)
            {
                Log.Info("Write to communication stream was canceled.");
                throw new AcapBackupException("Write to communication stream was canceled.", e);
            }
            catch (RemoteAccessException e)
            {
                Log.Debug("Write to communication stream failed: {0}", e);
                throw new AcapBackupException("Write to communication stream failed: {0}", e);
            }
        }

        /// <summary>
        /// Classifies the two reply bytes. Byte 0 of 0 with byte 1 equal to SuccessResponseId gives
        /// Ok, for example 0, 8. Byte 0 of 0 with byte 1 equal to FailResponseId gives Failed, for
        /// example 0, 9. Anything else gives Unknown, including any reply whose first byte is
        /// nonzero, whatever its second byte is.
        /// </summary>
        private static async Task<AcapBackupRequestResult> ReadBackupResponseAsync(IStreamWrapper sslStream,
                                                                                   Device device,
                                                                                   CancellationToken ct)
        {
            var responseBuffer = new byte[ExpectedResponseLength];
            // The buffer starts zero-filled, so any position this read does not fill stays 0. A
            // byte 1 of 0 matches neither id, which leads to Unknown.
            await sslStream.ReadAsync(responseBuffer, 0, responseBuffer.Length, ct);
            if (responseBuffer[0] == EmptyMessageLength && responseBuffer[1] == SuccessResponseId)
            {
                Log.Info("Remote Access ACAP backup successfully created for. {0}", device);
                return AcapBackupRequestResult.Ok;
            }

            if(responseBuffer[0] == EmptyMessageLength && responseBuffer[1] == FailResponseId)
            {
                Log.Warn("Got response failed while requesting Remote Access ACAP backup. {0}", device);
                return AcapBackupRequestResult.Failed;
            }
            
            Log.Warn("Unknown Remote Access ACAP backup response. Could not create backup. {0}", device);
            return AcapBackupRequestResult.Unknown;
        }
    }
}
