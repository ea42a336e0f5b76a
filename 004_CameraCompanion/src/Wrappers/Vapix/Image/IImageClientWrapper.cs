/*
 * Fetches snapshot images as raw bytes from either a Camera or a VapixVideoSource; resolution is
 * optional and defaults to null.
 */
using CameraCompanion.Cameras;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;

namespace CameraCompanion.Wrappers.Vapix.Image
{
    public interface IImageClientWrapper
    {
        Task<byte[]> GetSnapshotAsync(Camera camera, bool useOverview, CancellationToken ct, string resolution = null);
        Task<byte[]> GetSnapshotAsync(VapixVideoSource source, bool useOverview, CancellationToken ct, string resolution = null);
    }
}
