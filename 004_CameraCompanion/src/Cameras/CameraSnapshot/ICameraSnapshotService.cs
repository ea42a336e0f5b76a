/*
 * Fetches camera snapshots as streams, either for a Camera or for a VAPIX video source, with an
 * optional resolution, overview and forced fetch. A separate call asks for the high-profile
 * snapshot.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Cameras.CameraSnapshot
{
    public interface ICameraSnapshotService
    {
        /// <summary>
        /// When omitted, the optional arguments mean no desired resolution, not the overview, and
        /// not forced.
        /// </summary>
        Task<Stream> GetSnapshotAsync(
            Camera camera,
            CancellationToken ct,
            Resolution desiredResolution = null,
            bool useOverview = false,
            bool forceSnapshot = false);

        Task<Stream> GetSnapshotAsync(
            VapixVideoSource videoSource,
            CancellationToken ct,
            Resolution desiredResolution = null,
            bool useOverview = false,
            bool forceSnapshot = false);

        Task<Stream> GetHighProfileSnapshotAsync(Camera camera, CancellationToken ct);
    }
}
