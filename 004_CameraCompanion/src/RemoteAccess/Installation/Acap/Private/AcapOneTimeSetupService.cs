/*
 * Runs the one-time setup exchange with a device. It resolves the device's IP address, connects
 * the given client to a fixed port, and upgrades the stream to SSL using the device serial number
 * and the application certificate. It then sends salt, address and token configuration over that
 * one stream, in that order. The SSL stream is disposed once the three steps finish or one of them
 * throws, while the TCP client stays owned by the caller.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    using CameraCompanion.Devices;
    using CameraCompanion.RemoteAccess.Installation.Private;
    using CameraCompanion.RemoteAccess.Installation.Private.Net;
    using CameraCompanion.RemoteAccess.Installation.Private.Net.Security;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    internal class AcapOneTimeSetupService : IAcapOneTimeSetupService
    {
        /// <summary>
        /// Fixed TCP port for the setup exchange; it is not taken from the device's connection
        /// info.
        /// </summary>
        private const int AcapConfigurationPort = 2902;
        private readonly ITokenConfigurationService tokenConfigurationService;
        private readonly IAddressConfigurationService addressConfigurationService;
        private readonly ISslConnectionService sslConnectionService;
        private readonly ISaltConfigurationService saltConfigurationService;
        private readonly IIpAddressRetriever ipAddressRetriever;

        public AcapOneTimeSetupService(
            ITokenConfigurationService tokenConfigurationService,
            IAddressConfigurationService addressConfigurationService,
            ISslConnectionService sslConnectionService,
            ISaltConfigurationService saltConfigurationService,
            IIpAddressRetriever ipAddressRetriever)
        {
            this.tokenConfigurationService = tokenConfigurationService;
            this.addressConfigurationService = addressConfigurationService;
            this.sslConnectionService = sslConnectionService;
            this.saltConfigurationService = saltConfigurationService;
            this.ipAddressRetriever = ipAddressRetriever;
        }

        /// <summary>
        /// All three arguments are checked before anything is logged or connected. The client is
        /// connected but not disposed here, so closing it stays with the caller.
        /// </summary>
        public async Task ConfigureSetupRemoteAccessAsync(Device device, ITcpClientWrapper client, X509Certificate2 applicationCertificate, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(client);
            Parameter.RequiresNotNull(applicationCertificate);

            Log.Info($"Performing One Time Setup on {device}.");

            var ipAddress = await this.ipAddressRetriever.GetDeviceIpAddressAsync(device);            
            await client.ConnectAsync(ipAddress, AcapConfigurationPort, ct);
            // The serial number is wrapped once and shared by the SSL handshake and the token
            // step, so both use the same device identity.
            var deviceSerialNumber = new DeviceSerialNumber(device.SerialNumber);

            using (var sslStream = await this.sslConnectionService.TurnOnSslConnectionAsync(client.GetStream(), deviceSerialNumber, applicationCertificate))
            {
                // The steps run one after another on the same stream, each awaited before the next
                // starts, so they never interleave, and an exception in one skips the rest.
                await this.saltConfigurationService.ConfigureAsync(sslStream, ct);
                await this.addressConfigurationService.ConfigureAsync(sslStream, ct);
                await this.tokenConfigurationService.ConfigureAsync(deviceSerialNumber, sslStream, applicationCertificate, ct);
            }
        }
    }
}
