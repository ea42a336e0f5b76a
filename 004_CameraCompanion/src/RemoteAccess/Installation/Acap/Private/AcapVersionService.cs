/*
 * Gets the installed Remote Access ACAP version. It pairs the device serial number with the
 * application certificate and the token credentials, and passes all three to the remote version
 * service in a single call.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.DeviceSignalChannel;
    using Axis.Web.Data;
    using CameraCompanion.Devices;
    using CameraCompanion.RemoteAccess.Certificates;
    using CameraCompanion.SignIn.SolmeBex.OAuth;
    using Axis.Web.OAuth;

    internal class AcapVersionService : IAcapVersionService
    {
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IRemoteAccessAcapVersionService remoteAccessAcapVersionService;

        public AcapVersionService(ITokenCredentialsService tokenCredentialsService, IRemoteAccessAcapVersionService remoteAccessAcapVersionService)
        {
            this.tokenCredentialsService = tokenCredentialsService;
            this.remoteAccessAcapVersionService = remoteAccessAcapVersionService;
        }

        /// <summary>
        /// Not async, so a null certificate throws CertificateException from the call itself,
        /// before any credentials are fetched, rather than through the returned task.
        /// UpgradeAcapAsync awaits this call inside its try block and catches the exception either
        /// way.
        /// </summary>
        public Task<Version> GetVersionAsync(Device device, CertificateData certificateData, CancellationToken ct)
        {
            var certificate = certificateData.ApplicationCertificate;

            if (certificate == null)
            {
                throw new CertificateException("Certificate is null or does not exist.", null);
            }

            var credentials = this.tokenCredentialsService.GetCredentials();
            return this.remoteAccessAcapVersionService.GetVersionAsync(
                new Axis.Web.DeviceSignalChannel.DeviceSerialNumber(device.SerialNumber),
                certificate,
                credentials,
                ct);
        }
    }
}
