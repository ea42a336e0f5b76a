/*
 * Declares a public cancellable query that gives the remote access state of a Device's addon as a
 * RemoteAccessStatus.
 */
namespace CameraCompanion.RemoteAccess.Installation.Addons
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    public interface IRemoteAccessAddonStatusService
    {
        Task<RemoteAccessStatus> GetStatusAsync(
            Device device,
            CancellationToken ct);
    }
}
