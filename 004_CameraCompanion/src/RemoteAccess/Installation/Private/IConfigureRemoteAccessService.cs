/*
 * Declares the internal entry points that set up remote access by one of two routes, Acap or
 * addon, each yielding a RemoteAccessInstallationResult; only the addon route takes a web port.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    internal interface IConfigureRemoteAccessService
    {
        Task<RemoteAccessInstallationResult> SetupRemoteAccessAcapAsync(
            Device device,
            CancellationToken ct);

        Task<RemoteAccessInstallationResult> SetupRemoteAccessAddonAsync(
            Device device,
            uint webPort,
            CancellationToken ct);
    }
}
