/*
 * Upgrades an existing stream to a TLS client connection that presents the application
 * certificate, then records the device certificate's fingerprint. TurnOnSslConnectionAsync builds
 * an SslStream over the inner stream. One callback captures the server certificate hash while
 * checking it, and another always supplies the application certificate. It then authenticates
 * through the injected wrapper and saves the captured fingerprint under the device serial.
 * Authentication and storage failures are logged and rethrown as RemoteAccessSetupException.
 */
using System;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security
{
    internal class SslConnectionService : ISslConnectionService
    {
        private const string CertificateName = "Remote Access";

        private readonly IDeviceCertificateService deviceCertificateService;

        private readonly Func<SslStream, ISslStreamWrapper> sslStreamWrapperFactory;

        public SslConnectionService(
            IDeviceCertificateService deviceCertificateService,
            Func<SslStream, ISslStreamWrapper> sslStreamWrapperFactory)
        {
            this.deviceCertificateService = deviceCertificateService;
            this.sslStreamWrapperFactory = sslStreamWrapperFactory;
        }

        public async Task<IStreamWrapper> TurnOnSslConnectionAsync(
            IStreamWrapper stream,
            DeviceSerialNumber deviceSerialNumber,
            X509Certificate2 applicationCertificate)
        {
            Parameter.RequiresNotNull(stream);
            Parameter.RequiresNotNull(applicationCertificate);

            // The validation callback sets this during the handshake. The save step below runs
            // after authentication and reads that value, so the order of the two calls matters.
            string fingerPrint = null;
            // Passing false for leaveInnerStreamOpen makes the SslStream close the inner stream
            // when it is disposed.
            var sslStream = new SslStream(
                stream.GetInnerStream(),
                false,
                (sender, certificate, chain, errors) =>
                    {
                        // The hash is captured before the certificate is judged. If validation
                        // then returns false, the handshake fails with AuthenticationException and
                        // the save step is never reached.
                        fingerPrint = certificate.GetCertHashString();

                        var isCerificateValid = ValidateServerCertificate(errors);
                        Log.Debug("Camera fingerprint: {0}, Is certificate valid: {1}", fingerPrint, isCerificateValid);

                        return isCerificateValid;
                    },
                (sender, targethost, localcertificates, remotecertificate, acceptableissuers) =>
                {
                    // The offered issuers and local certificates are ignored, so the same
                    // application certificate is always chosen.
                    return applicationCertificate;
                }
            );

            // The collection holds only the application certificate and is passed to the
            // authentication call.
            var certificateCollection = new X509Certificate2Collection();
            certificateCollection.Add(applicationCertificate);

            Log.Debug("Application certificate: {0}", applicationCertificate);

            var wrappedSslStream = sslStreamWrapperFactory(sslStream);
            await AuthenticateAsClientAsync(wrappedSslStream, certificateCollection);
            // Runs only after a successful handshake, so a fingerprint is stored only for a device
            // that passed validation.
            await SaveDeviceCertificateAsync(fingerPrint, deviceSerialNumber);

            return wrappedSslStream;
        }

        private async Task SaveDeviceCertificateAsync(string fingerPrint, DeviceSerialNumber deviceSerialNumber)
        {
            try
            {
                // CancellationToken.None means the caller cannot cancel the storage call.
                await deviceCertificateService.AddDeviceCertificateFingerprintAsync(deviceSerialNumber, fingerPrint, System.Threading.CancellationToken.None);
            }
            catch (CertificateException exception)
            {
                Log.Warn("Could not add device certificate to remote storage for: {0}", deviceSerialNumber);
                throw new RemoteAccessSetupException("Could not add device certificate to remote storage.", exception);
            }
        }

        /// <summary>
        /// Passes CertificateName, the one-certificate collection and TLS 1.0, 1.1 and 1.2 as the
        /// allowed protocols to the wrapper.
        /// </summary>
        private static async Task AuthenticateAsClientAsync(
            ISslStreamWrapper sslStream,
            X509Certificate2Collection certificateCollection)
        {
            Parameter.RequiresNotNull(certificateCollection);

            try
            {
                await sslStream.AuthenticateAsClientAsync(
                    CertificateName,
                    certificateCollection,
                    SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12,
                    false);
            }
            catch (ArgumentException e)
            {
                // Argument, authentication and invalid-operation failures all become the same
                // RemoteAccessSetupException. Exceptions of other types propagate unwrapped.
                Log.Warn("Failed to authenticate SSL connection: {0}", e);
                throw new RemoteAccessSetupException("connectionInfo failed", e);
            }
            catch (AuthenticationException e)
            {
                Log.Warn("Failed to authenticate SSL connection: {0}", e);
                throw new RemoteAccessSetupException("connectionInfo failed", e);
            }
            catch (InvalidOperationException e)
            {
                Log.Warn("Failed to authenticate SSL connection: {0}", e);
                throw new RemoteAccessSetupException("connectionInfo failed", e);
            }
        }

        /// <summary>
        /// Returns true only when neither the name-mismatch nor the not-available flag is set. For
        /// example, errors equal to RemoteCertificateNameMismatch make (errors &amp;
        /// RemoteCertificateNameMismatch) nonzero, so the result is false.
        /// </summary>
        private static bool ValidateServerCertificate(SslPolicyErrors sslPolicyErrors)
        {
            return (sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == 0 &&
                   (sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == 0;
        }
    }
}
