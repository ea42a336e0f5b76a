using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Certificates;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// Gets the application version in a device
    /// </summary>
    public interface IAcapVersionService
    {
        /// <summary>
        /// Gets the Remote Access application version
        /// </summary>
        /// <param name="device">The camera where to get the Remote Access application version</param>
        /// <param name="certificateData">The authorized certificate data</param>
        /// <param name="ct">A cancellation token that can be used to cancel the task</param>
        Task<System.Version> GetVersionAsync(Device device, CertificateData certificateData, CancellationToken ct);
    }
}
