/*
 * Declares a symmetric pair of cancellable operations that start or stop remote access on a Device
 * and report the resulting RemoteAccessStatus.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    public interface IRemoteAccessStartStopService
    {
        Task<RemoteAccessStatus> StartAsync(
            Device device,
            CancellationToken ct);

        Task<RemoteAccessStatus> StopAsync(
            Device device,
            CancellationToken ct);
    }
}
