using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Certificates;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// Interface to support upgrade Remote Access ACAP
    /// </summary>
    internal interface IAcapUpgradeService
    {
        /// <summary>
        /// Performs an upgrade of the Remote Access ACAP
        /// </summary>
        /// <param name="device">The camera device to upgrade</param>
        /// <param name="certificateData">The authorized certificate data</param>
        /// <param name="ct">A cancellation token that can be used to cancel the upgrade</param>
        Task<ApplicationUpgradeStatus> UpgradeAcapAsync(Device device, CertificateData certificateData, CancellationToken ct);
    }
}
