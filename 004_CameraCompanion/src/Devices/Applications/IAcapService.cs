/*
 * Lists installed camera applications and uploads, starts, stops or uninstalls an Acap by name,
 * with the lifecycle calls returning an AcapStatus.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Applications;

namespace CameraCompanion.Devices.Applications
{
    /// <summary>
    /// Unknown is declared first, so default(AcapStatus) is Unknown rather than Success.
    /// </summary>
    public enum AcapStatus
    {
        Unknown,
        Success,
        ApplicationNotFound,
        ApplicationAlreadyRunning,
        ApplicationNotRunning,
        CouldNotStartApplication,
        Error,   
    }

    public interface IAcapService
    {
        Task<IEnumerable<CameraApplication>> GetInstalledApplicationsAsync(Device device, CancellationToken ct);

        /// <summary>
        /// The upload reports a bool, not an AcapStatus.
        /// </summary>
        Task<bool> UploadAcapAsync(Device device, AcapInstallInfo acapInstallInfo, CancellationToken ct);

        Task<AcapStatus> StartAcapAsync(Device device, string applicationName, CancellationToken ct);

        Task<AcapStatus> StopAcapAsync(Device device, string applicationName, CancellationToken ct);
        
        Task<AcapStatus> UninstallAcapAsync(Device device, string applicationName, CancellationToken ct);
    }
}
