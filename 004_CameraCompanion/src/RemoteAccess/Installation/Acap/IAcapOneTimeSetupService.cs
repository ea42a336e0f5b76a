using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Installation.Private.Net;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// Handles RemoteAccess param setup
    /// </summary>
    internal interface IAcapOneTimeSetupService
    {
        /// <summary>
        /// Configures the <see cref="Device"/> with application certificates which can be used with RemoteAccess.
        /// </summary>
        /// <param name="device">The device to configure.</param>
        /// <param name="client">Client to use for the connection</param>
        /// <param name="applicationCertificate">Application certificate to use</param>
        /// <param name="ct">A cancellation token that can be used to cancel the task after a specific time.</param>
        /// <returns>A task.</returns>
        Task ConfigureSetupRemoteAccessAsync(Device device, ITcpClientWrapper client, X509Certificate2 applicationCertificate, CancellationToken ct);
    }
}
