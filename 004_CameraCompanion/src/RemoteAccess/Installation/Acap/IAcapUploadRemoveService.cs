using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// Handles uploading and removing an ACAP
    /// </summary>
    public interface IAcapUploadRemoveService
    {
        /// <summary>
        /// Upload the ACAP to the <see cref="Device"/>
        /// </summary>
        /// <param name="device">The <see cref="Device"/> to upload the ACAP to.</param>
        /// <param name="characteristics">The target architecture characteristics</param>
        /// <param name="ct">Cancellation Token</param>
        /// <returns>Upgrade Status</returns>
        Task<AcapStatus> UploadStartAsync(Device device, AcapCharacteristics characteristics, CancellationToken ct);

        /// <summary>
        /// Upload the ACAP to the camera through the NorneTra portal.
        /// </summary>
        /// <remarks>
        /// Upload only, the camera needs to be configured for the upgrade to take place on the camera.
        /// </remarks>
        Task UploadRemotelyAsync(Device device, AcapCharacteristics characteristics, CancellationToken ct);

        /// <summary>
        /// Remove the ACAP from the <see cref="Device"/>
        /// </summary>
        /// <param name="device">The device to remove the ACAP from</param>
        /// <returns>The ACAP status</returns>
        Task<AcapStatus> RemoveAsync(Device device, CancellationToken ct);
    }
}
