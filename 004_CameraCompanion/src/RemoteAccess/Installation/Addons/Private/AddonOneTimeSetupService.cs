/*
 * Opens a TCP connection to a device's addon on a fixed port and upgrades it to SSL, using the
 * device serial number and the application certificate. It then pushes proxy, web port, salt,
 * address and token settings through that one encrypted stream. Each step is awaited before the
 * next begins, so an exception from any step skips the remaining ones. The stream is disposed once
 * the token step finishes or any step throws.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Installation.Private;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using CameraCompanion.RemoteAccess.Installation.Private.Net.Security;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class AddonOneTimeSetupService : IAddonOneTimeSetupService
    {
        /// <summary>
        /// Only the port is fixed; the device's IP address is looked up on every call.
        /// </summary>
        private const int AddonConfigurationPort = 2902;

        private readonly ITokenConfigurationService tokenConfigurationService;
        private readonly IAddressConfigurationService addressConfigurationService;
        private readonly ISslConnectionService sslConnectionService;
        private readonly ISaltConfigurationService saltConfigurationService;
        private readonly IPortConfigurationService portConfigurationService;
        private readonly IProxyConfigurationService proxyConfigurationService;
        private readonly IIpAddressRetriever ipAddressRetriever;

        public AddonOneTimeSetupService(
            ITokenConfigurationService tokenConfigurationService,
            IAddressConfigurationService addressConfigurationService,
            ISslConnectionService sslConnectionService,
            ISaltConfigurationService saltConfigurationService,
            IPortConfigurationService portConfigurationService,
            IProxyConfigurationService proxyConfigurationService,
            IIpAddressRetriever ipAddressRetriever)
        {
            this.tokenConfigurationService = tokenConfigurationService;
            this.addressConfigurationService = addressConfigurationService;
            this.sslConnectionService = sslConnectionService;
            this.saltConfigurationService = saltConfigurationService;
            this.portConfigurationService = portConfigurationService;
            this.proxyConfigurationService = proxyConfigurationService;
            this.ipAddressRetriever = ipAddressRetriever;
        }

        /// <summary>
        /// Connects the supplied client itself before sending anything. The webPort value is passed
        /// unchanged to the port configuration step.
        /// </summary>
        public async Task ConfigureSetupRemoteAccessAsync(Device device, uint webPort, ITcpClientWrapper client, X509Certificate2 applicationCertificate, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(client, nameof(client));
            Parameter.RequiresNotNull(applicationCertificate, nameof(applicationCertificate));

            Log.Info($"Performing One Time Setup on {device}.");

            var addonIpAddress = await ipAddressRetriever.GetDeviceIpAddressAsync(device);
            await client.ConnectAsync(addonIpAddress, AddonConfigurationPort, ct);

            // The same serial number is used both for the SSL handshake and for the token step, so
            // both refer to the same device.
            var serialNumber = new DeviceSerialNumber(device.SerialNumber);
            // The using block disposes the SSL stream even when a configuration step throws
            // partway through the sequence.
            using (var sslStream = await sslConnectionService.TurnOnSslConnectionAsync(client.GetStream(), serialNumber, applicationCertificate))
            {
                await proxyConfigurationService.ConfigureAsync(sslStream, ct);

                await portConfigurationService.ConfigureAsync(sslStream, webPort, ct);

                await saltConfigurationService.ConfigureAsync(sslStream, ct);

                await addressConfigurationService.ConfigureAsync(sslStream, ct);

                await tokenConfigurationService.ConfigureAsync(serialNumber, sslStream, applicationCertificate, ct);
            }
        }
    }
}
