using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// Handles ACAP Remote Access status
    /// </summary>
    public interface IRemoteAccessAcapStatusService
    {
        /// <summary>
        /// Attempts to check the status of Remote Access
        /// </summary>
        /// <param name="device">The camera device to check</param>
        /// <param name="ct">A cancellation token that can be used to cancel the check</param>
        Task<RemoteAccessStatus> GetStatusAsync(Device device, CancellationToken ct);
    }
}
