/*
 * Installs and starts, uninstalls or stops an application on a device, reporting a
 * CameraApplicationStatus, and reads its installation state.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Applications
{
    public enum CameraApplicationInstallationState
    {
        NotInstalled,
        Installed,
        Outdated,
        /// <summary>
        /// Aliases Outdated, so both names share the value 2, and a switch cannot list them as
        /// separate cases.
        /// </summary>
        UpdateAvailable = Outdated
    }

    public enum CameraApplicationStatus
    {
        Unknown,
        Ok,
        NoContact,
        InvalidCredentials,
        Error
    }

    public interface ICameraApplicationService
    {
        Task<CameraApplicationStatus> InstallAndStartAsync(Device device, CancellationToken ct);

        Task<CameraApplicationStatus> UninstallAsync(Device device, CancellationToken ct);

        Task<CameraApplicationStatus> StopAsync(Device device, CancellationToken ct);

        Task<CameraApplicationInstallationState> GetInstallationStateAsync(Device device, CancellationToken ct);
    }
}
