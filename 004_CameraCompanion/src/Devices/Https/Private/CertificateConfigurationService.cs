/*
 * Decides which HTTPS certificate a camera should use and records that certificate's thumbprint as
 * trusted for the device's serial number. ConfigureCertificateAsync reads the device's
 * certificates and their statuses and finds the one active certificate. If none is active, a
 * companion certificate is reused or generated, activated, and trusted once the web server answers
 * again. A certificate that validates is used without touching the trust cache, and an active
 * companion certificate is trusted as is. Any other certificate is accepted if its thumbprint is
 * already cached; otherwise the user chooses between it and the companion certificate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.DeviceService;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;
using CameraCompanion.SetupWizard.Https;
using static Axis.Core.Logging.Log;

namespace CameraCompanion.Devices.Https.Private
{
    internal class CertificateConfigurationService : ICertificateConfigurationService
    {
        /// <summary>
        /// A companion certificate is recognised when its subject contains one of these prefixes
        /// joined to the serial number, for example "ax-S1" for serial "S1".
        /// </summary>
        private static readonly string[] DefaultSubjectCnPrefixes = { "axis-", "ax-" };

        /// <summary>
        /// Status value sent when activating the companion certificate; it is also printed in the
        /// log message.
        /// </summary>
        private const bool Active = true;
        private readonly IDeviceCertificateClient _deviceCertificateClient;
        private readonly ITrustedDeviceCertificateCache _trustedDeviceCertificateCache;
        private readonly IConnectivityService _connectivityService;
        private readonly IDelayService _delayService;
        private readonly ICertificateSelectorDialogService _certificateSelectorDialogService;
        /// <summary>
        /// The restart wait delays this long before every connectivity check, including the first.
        /// </summary>
        private readonly TimeSpan _delayBetweenConnectivityChecks = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Overall limit for the restart wait, covering both delays and checks; with 5 second
        /// delays at most about six checks fit in it.
        /// </summary>
        private readonly TimeSpan _connectivityTimeout = TimeSpan.FromSeconds(30);

        public CertificateConfigurationService(ITrustedDeviceCertificateCache trustedDeviceCertificateCache,
            IConnectivityService connectivityService,
            IDeviceCertificateClient deviceCertificateClient,
            IDelayService delayService,
            ICertificateSelectorDialogService certificateSelectorDialogService)
        {
            _trustedDeviceCertificateCache = trustedDeviceCertificateCache;
            _connectivityService = connectivityService;
            _deviceCertificateClient = deviceCertificateClient;
            _delayService = delayService;
            _certificateSelectorDialogService = certificateSelectorDialogService;
        }

        /// <summary>
        /// Configures the certificate on the device.
        /// </summary>
        public async Task ConfigureCertificateAsync(ProductType productType, VapixDevice vapixDevice, string serialNumber)
        {
            Parameter.RequiresNotNull(vapixDevice);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            // No cancellation is possible here, so a device that never answers holds this call
            // until the client itself gives up.
            var certificates = await _deviceCertificateClient.GetCertificatesAsync(vapixDevice, CancellationToken.None);
            // A null result means no certificate is currently active on the device.
            var activeCertificate = await TryGetActiveCertificateAsync(vapixDevice, certificates);

            if (activeCertificate == null)
                await HandleCompanionCertificateAsync(productType, vapixDevice, serialNumber, certificates);
            // CA-signed certificates are never marked as approved, and should never be marked for update.
            else if (ValidateCertificateAuthorityCertificate(activeCertificate))
            {
                Info($"Using existing CA-signed certificate for device: {serialNumber}");
            }
            else if (CertificateIsCompanionCertificate(activeCertificate, serialNumber))
            {
                Info($"Using existing Fabrikam certificate for device: {serialNumber}");
                // The certificate is already active, so only the trust cache may need updating; no
                // status change or restart happens.
                AddCertificateToBeTrusted(serialNumber, activeCertificate);
            }
            else
                await HandleSelfSignedCertificateAsync(productType, vapixDevice, serialNumber, certificates, activeCertificate);
        }

        /// <summary>
        /// Pairs each certificate with the status list by id and keeps the one whose status flag is
        /// true. SingleOrDefault throws if two certificates are both reported active.
        /// </summary>
        private async Task<Certificate> TryGetActiveCertificateAsync(VapixDevice vapixDevice, System.Collections.Generic.IEnumerable<Certificate> certificates)
        {
            var deviceCertificateStatus = await _deviceCertificateClient.GetCertificatesStatusAsync(vapixDevice, CancellationToken.None);

            return certificates.SingleOrDefault(cert => deviceCertificateStatus.Contains(status => status.CertificateIdField == cert.CertificateIdField && status.StatusField));
        }

        private static bool ValidateCertificateAuthorityCertificate(Certificate activeCertificate)
        {
            return activeCertificate.Certificate1Field.ValidateCertificate();
        }

        private async Task HandleSelfSignedCertificateAsync(ProductType productType, VapixDevice vapixDevice, string serialNumber, System.Collections.Generic.IEnumerable<Certificate> certificates, Certificate activeCertificate)
        {
            // The prompt is skipped only when a thumbprint is cached for this serial number and it
            // matches the active certificate; a certificate that has since been replaced leads to
            // the prompt again.
            if (_trustedDeviceCertificateCache.TryGetCertificate(serialNumber, out var trustedCertificateInfo) &&
                activeCertificate.ThumbprintMatch(trustedCertificateInfo.Thumbprint))
            {
                Info($"Using already existing approved certificate for device: {serialNumber}");
            }
            else
            {
                // We either have to ask the user what certificate to use.
                var selectedCertificate = await PromptToUserToSelectCertificateAsync(vapixDevice, serialNumber, certificates, activeCertificate);

                // If the application's self-signed certificate is selected by user, then use and store that self-signed certificate
                if (CertificateIsCompanionCertificate(selectedCertificate, serialNumber))
                    await HandleCompanionCertificateAsync(productType, vapixDevice, serialNumber, certificates);
                else // If self-signed certificate is selected, then use and store the already existing untrusted self-signed certificate
                {
                    Info($"Using existing self-signed certificate for device: {serialNumber}");
                    // The device's current active certificate is kept as it is, so no status
                    // change or web server restart follows.
                    AddCertificateToBeTrusted(serialNumber, activeCertificate);
                }
            }
        }

        /// <summary>
        /// The steps run in a fixed order: get or generate, activate, wait for the web server to
        /// return, then record trust. A timed-out wait only logs a warning, and the thumbprint is
        /// still stored.
        /// </summary>
        private async Task HandleCompanionCertificateAsync(ProductType productType, VapixDevice vapixDevice, string serialNumber, System.Collections.Generic.IEnumerable<Certificate> certificates)
        {
            var companionCertificate = await GetOrGenerateCompanionCertificateAsync(vapixDevice, serialNumber, certificates);
            await SetCompanionCertificateActiveAsync(productType, vapixDevice, serialNumber, companionCertificate.CertificateIdField);
            Info($"Using Fabrikam certificate for device: {serialNumber}");
            AddCertificateToBeTrusted(serialNumber, companionCertificate);
        }

        /// <summary>
        /// Offers two entries, the companion certificate first and the current active certificate
        /// second, with the second one preselected. The caller then classifies the returned
        /// certificate by its subject.
        /// </summary>
        private async Task<X509Certificate2> PromptToUserToSelectCertificateAsync(VapixDevice vapixDevice, string serialNumber, System.Collections.Generic.IEnumerable<Certificate> certificates,
            Certificate activeCertificate)
        {
            var selfSignedUntrustedCertificate = activeCertificate.Certificate1Field.GetX509Certificate2();
            var companionCertificate = await GetOrGenerateCompanionCertificateAsync(vapixDevice, serialNumber, certificates);
            var x509CompanionCertificate = companionCertificate.Certificate1Field.GetX509Certificate2();

            var certificatesData = new[]
            {
                new CertificateData(companionCertificate.CertificateIdField, x509CompanionCertificate),
                new CertificateData(activeCertificate.CertificateIdField, selfSignedUntrustedCertificate)
            };
            // ElementAt(1) is the active self-signed entry, so a user who confirms the default
            // keeps the existing certificate.
            return _certificateSelectorDialogService.ShowCertificateSelectorDialog(serialNumber, certificatesData, certificatesData.ElementAt(1)).GetX509Certificate2();
        }

        private async Task<Certificate> GetOrGenerateCompanionCertificateAsync(VapixDevice vapixDevice, string serialNumber, System.Collections.Generic.IEnumerable<Certificate> certificates)
        {
            // Searches only the list read at the start of ConfigureCertificateAsync;
            // SingleOrDefault throws if more than one certificate matches the serial number.
            var activeCompanionCertificate = certificates.SingleOrDefault(cert => CertificateIsCompanionCertificate(cert, serialNumber));
            if (activeCompanionCertificate == null)
            {
                Info($"Generating Fabrikam Viewer self-signed certificate on {vapixDevice}.");
                // The serial number is passed so the generated certificate's subject can be
                // recognised by CertificateIsCompanionCertificate later.
                var response = await _deviceCertificateClient.GenerateCertificateAsync(vapixDevice, serialNumber, CancellationToken.None);
                return new Certificate(response.CertificateIdField, response.Certificate1Field);
            }

            return activeCompanionCertificate;
        }

        private async Task SetCompanionCertificateActiveAsync(ProductType productType, VapixDevice vapixDevice, string serialNumber, string certificateId)
        {
            Info($"Setting Fabrikam Viewer certificate status to {Active} on {vapixDevice}.");
            var certificateStatus = new CertificateStatus(certificateId, Active);
            await _deviceCertificateClient.SetCertificateStatusAsync(vapixDevice, certificateStatus, CancellationToken.None);
            // Activating a certificate makes the device web server restart, so the caller waits
            // here before relying on the device again.
            await WaitForWebServerToRestartAsync(productType, vapixDevice, serialNumber);
        }

        private void AddCertificateToBeTrusted(string serialNumber, Certificate certificate)
        {
            // The return value is ignored; when no entry exists, trustedCertificate stays null and
            // the comparison below differs from any real thumbprint.
            _trustedDeviceCertificateCache.TryGetCertificate(serialNumber, out var trustedCertificate);
            var newTrustedCertificateThumbprint = CertificateHelper.ExtractThumbprint(certificate.Certificate1Field);
            // The cache is written only when the thumbprint changes. For example, no entry yet
            // gives null versus the new thumbprint, so an entry is added; an equal thumbprint
            // leaves the cache alone.
            if (trustedCertificate?.Thumbprint != newTrustedCertificateThumbprint)
                _trustedDeviceCertificateCache.AddOrUpdate(new CertificateInfo(serialNumber, newTrustedCertificateThumbprint));
        }

        /// <summary>
        /// Certificates configured by this application should always have the device serial number as subject.
        /// 
        /// Note: On some cameras we have used the common name prefix "axis-" on other cameras we use the common name prefix "ax-" to generate the default certificate.
        /// </summary>
        private static bool CertificateIsCompanionCertificate(Certificate certificate, string serialNumber)
        {
            return CertificateIsCompanionCertificate(certificate.Certificate1Field.GetX509Certificate2(), serialNumber);
        }

        private static bool CertificateIsCompanionCertificate(X509Certificate certificate, string serialNumber)
        {
            // The match is a case-insensitive substring test anywhere in the subject, so
            // "CN=AXIS-s1" matches serial "S1". The prefix must sit directly before the serial
            // number.
            return DefaultSubjectCnPrefixes.Any(prefix => certificate.Subject.Contains(prefix + serialNumber, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// When the HTTPS state is applied to the device the webserver is already 
        /// stopping and restarting. This functions tries to ping the webserver 
        /// and exits when a connection is established or the timeout has elapsed.
        /// </summary>
        private async Task<bool> WaitForWebServerToRestartAsync(ProductType productType, VapixDevice device, string serialNumber)
        {
            // One token bounds the whole loop, so a delay or a slow connectivity check still being
            // awaited when 30 seconds pass is cancelled.
            using (var timeoutcts = new CancellationTokenSource(_connectivityTimeout))
            {
                try
                {
                    while (true)
                    {
                        // Waiting first gives the web server time to go down, so a check does not
                        // reach the server before it has stopped.
                        await _delayService.WaitAsync(_delayBetweenConnectivityChecks, timeoutcts.Token);
                        // Any result other than NoContact counts as the server being back.
                        if (await _connectivityService.CheckConnectivityAsync(productType, new Device(serialNumber, device.Credentials), timeoutcts.Token) != ConnectivityResult.NoContact)
                            return true;
                    }
                }
                catch (OperationCanceledException)
                {
                    Warn($"Failed to connect to {device} after configuring https (webserver restart)");
                }

                return false;
            }
        }
    }
}
