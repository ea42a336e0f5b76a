/*
 * Declares async upload and removal operations for a remote access package on a Device, each
 * cancellable through its token.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;
    using Devices.Applications;

    public interface IRemoteAccessAcapUploadRemoveService
    {
        Task<RemoteAccessStatus> UploadStartAsync(
            Device device,
            Devices.Applications.AcapCharacteristics characteristics,
            CancellationToken ct);

        /// <summary>
        /// Takes the same inputs as UploadStartAsync but completes with no status value, so callers
        /// get no RemoteAccessStatus back.
        /// </summary>
        Task UploadRemotelyAsync(
            Device device,
            Devices.Applications.AcapCharacteristics characteristics,
            CancellationToken ct);

        Task<RemoteAccessStatus> RemoveAsync(
            Device device,
            CancellationToken ct);
    }
}
