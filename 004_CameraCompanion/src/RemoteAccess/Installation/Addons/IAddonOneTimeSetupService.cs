/*
 * Declares the internal one-time setup operation for remote access through the addon.
 */
namespace CameraCompanion.RemoteAccess.Installation.Addons
{
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    using Installation.Private.Net;

    internal interface IAddonOneTimeSetupService
    {
        /// <summary>
        /// The caller supplies the TCP client wrapper and the X.509 certificate; webPort is
        /// unsigned, so a negative port cannot be passed.
        /// </summary>
        Task ConfigureSetupRemoteAccessAsync(
            Device device,
            uint webPort,
            ITcpClientWrapper client,
            X509Certificate2 applicationCertificate,
            CancellationToken ct);
    }
}
