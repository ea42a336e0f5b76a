using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Vapix;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Wrappers.Vapix.Image;

namespace CameraCompanion.Cameras.CameraSnapshot.Private
{
    /// <summary>
    /// Fetches JPEG snapshots through the image client. The desired resolution is matched to the smallest one the
    /// video source offers that is at least as large (else its largest); no desired resolution leaves the size to
    /// the camera. The last image per video source, resolution and overview choice is held, and forceSnapshot
    /// fetches a new one.
    /// </summary>
    [SingleInstance]
    internal class CameraSnapshotService : ICameraSnapshotService
    {
        private readonly IImageClientWrapper imageClientWrapper;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IResolutionsService resolutionsService;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IStreamProfilesCache streamProfilesCache;
        private readonly ConcurrentDictionary<string, byte[]> snapshots = new ConcurrentDictionary<string, byte[]>();

        public CameraSnapshotService(
            IImageClientWrapper imageClientWrapper,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IResolutionsService resolutionsService,
            IDefaultStreamProfileService defaultStreamProfileService,
            IStreamProfilesCache streamProfilesCache)
        {
            this.imageClientWrapper = imageClientWrapper;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.resolutionsService = resolutionsService;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.streamProfilesCache = streamProfilesCache;
        }

        public async Task<Stream> GetSnapshotAsync(Camera camera, CancellationToken ct, Resolution desiredResolution = null,
            bool useOverview = false, bool forceSnapshot = false)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            var videoSource = await toVapixDeviceConverter.ToVapixVideoSourceAsync(camera);
            return await GetSnapshotAsync(videoSource, ct, desiredResolution, useOverview, forceSnapshot);
        }

        public async Task<Stream> GetSnapshotAsync(VapixVideoSource videoSource, CancellationToken ct, Resolution desiredResolution = null,
            bool useOverview = false, bool forceSnapshot = false)
        {
            Parameter.RequiresNotNull(videoSource, nameof(videoSource));
            var resolution = desiredResolution == null ? null : await MatchResolutionAsync(videoSource, desiredResolution, ct);
            var key = $"{videoSource.Address}:{videoSource.Port}/{videoSource.VideoSourceIndex}/{resolution}/{useOverview}";
            if (forceSnapshot || !snapshots.TryGetValue(key, out var image))
            {
                image = await imageClientWrapper.GetSnapshotAsync(videoSource, useOverview, ct, resolution);
                snapshots[key] = image;
            }

            return new MemoryStream(image, false);
        }

        public async Task<Stream> GetHighProfileSnapshotAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var name = await defaultStreamProfileService.GetDefaultHighProfileNameAsync(vapixCamera);
            var profiles = await streamProfilesCache.GetStreamProfilesAsync(camera.Id);
            var highProfile = profiles?.FirstOrDefault(p => p.Name == name);
            return await GetSnapshotAsync(vapixCamera, ct, highProfile?.VideoResolution, false, true);
        }

        private async Task<string> MatchResolutionAsync(VapixVideoSource videoSource, Resolution desired, CancellationToken ct)
        {
            var offered = (await resolutionsService.GetResolutionsAsync(videoSource, ct)).Where(r => r.PixelCount > 0).ToList();
            if (offered.Count == 0)
            {
                return null;
            }

            var match = offered.Where(r => r.Width >= desired.Width && r.Height >= desired.Height).OrderBy(r => r.PixelCount).FirstOrDefault()
                        ?? offered.OrderByDescending(r => r.PixelCount).First();
            return $"{match.Width}x{match.Height}";
        }
    }
}
