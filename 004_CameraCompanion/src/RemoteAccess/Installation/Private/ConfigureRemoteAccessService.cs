using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.RemoteAccess;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Installation.Acap;
using CameraCompanion.RemoteAccess.Installation.Addons;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Installation.Private
{
    /// <summary>
    /// Runs the one-time setup of the remote access application (camera) or add-on (recorder) with
    /// the program's application certificate over a new TCP connection. Connection, TLS, lookup and
    /// protocol failures give Failed instead of being thrown; cancellation is passed on.
    /// </summary>
    internal class ConfigureRemoteAccessService : IConfigureRemoteAccessService
    {
        private readonly Func<ITcpClientWrapper> tcpClientWrapperProvider;
        private readonly IApplicationCertificateService applicationCertificateService;
        private readonly IAcapOneTimeSetupService acapOneTimeSetupService;
        private readonly IAddonOneTimeSetupService addonOneTimeSetupService;

        public ConfigureRemoteAccessService(Func<ITcpClientWrapper> tcpClientWrapperProvider,
            IApplicationCertificateService applicationCertificateService,
            IAcapOneTimeSetupService acapOneTimeSetupService, IAddonOneTimeSetupService addonOneTimeSetupService)
        {
            this.tcpClientWrapperProvider = tcpClientWrapperProvider;
            this.applicationCertificateService = applicationCertificateService;
            this.acapOneTimeSetupService = acapOneTimeSetupService;
            this.addonOneTimeSetupService = addonOneTimeSetupService;
        }

        public Task<RemoteAccessInstallationResult> SetupRemoteAccessAcapAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            return SetupAsync(device, (client, certificate) =>
                acapOneTimeSetupService.ConfigureSetupRemoteAccessAsync(device, client, certificate, ct), ct);
        }

        public Task<RemoteAccessInstallationResult> SetupRemoteAccessAddonAsync(Device device, uint webPort, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            return SetupAsync(device, (client, certificate) =>
                addonOneTimeSetupService.ConfigureSetupRemoteAccessAsync(device, webPort, client, certificate, ct), ct);
        }

        private async Task<RemoteAccessInstallationResult> SetupAsync(Device device,
            Func<ITcpClientWrapper, X509Certificate2, Task> setup, CancellationToken ct)
        {
            try
            {
                var applicationCertificate = await applicationCertificateService.GetApplicationCertificateAsync(ct);
                using (var client = tcpClientWrapperProvider())
                {
                    await setup(client, applicationCertificate);
                }

                Log.Info("Remote access one-time setup done. {0}", device);
                return RemoteAccessInstallationResult.Successfully;
            }
            catch (Exception exception) when (exception is SocketException || exception is IOException
                || exception is AuthenticationException || exception is ObjectDisposedException
                || exception is RemoteAccessSetupException || exception is RemoteAccessException
                || exception is Certificates.CertificateException || exception is IPAddressLookupException)
            {
                if (ct.IsCancellationRequested)
                {
                    throw new OperationCanceledException(ct);
                }

                Log.Warn($"Remote access one-time setup failed: {device}. {exception}");
                return RemoteAccessInstallationResult.Failed;
            }
        }
    }
}
