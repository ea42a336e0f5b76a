/*
 * Declares a public cancellable request for a remote access backup on a Device, reported as a
 * RemoteAccessBackupRequestResult.
 */
namespace CameraCompanion.RemoteAccess.Installation.Upgrade
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    public interface IBackupService
    {
        Task<RemoteAccessBackupRequestResult> RequestBackupAsync(
            Device device,
            CancellationToken ct);
    }
}
