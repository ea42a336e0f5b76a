/*
 * Manually refreshed, single-instance cache of each camera's native image height, keyed by serial
 * number. A refresh first uses the privacy mask resolution reported by the resolution finder. If
 * there is none, it takes the height of the largest-area resolution from the camera's video
 * source. When neither gives a height, the last cached value or
 * ResolutionParser.DefaultImageHeight is kept.
 */
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ImageSettings.Private.Groups;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.ResolutionFinder;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Resolution = CameraCompanion.Media.StreamProfiles.Resolutions.Resolution;

namespace CameraCompanion.Devices.Private
{
    [SingleInstance]
    internal class NativeImageHeightCache : ManuallyRefreshedDeviceCacheBase<int>, INativeImageHeightCache
    {
        private readonly IResolutionsService resolutionsService;
        private readonly IResolutionFinderService resolutionFinderService;
        private readonly ICameraConverter cameraConverter;

        public NativeImageHeightCache(
            IResolutionsService resolutionsService,
            IResolutionFinderService resolutionFinderService,
            ICameraConverter cameraConverter,
            ICameraService cameraService)
            : base(cameraService)
        {
            this.resolutionsService = resolutionsService;
            this.resolutionFinderService = resolutionFinderService;
            this.cameraConverter = cameraConverter;
        }

        public Task<int> GetNativeImageHeightAsync(string serial)
        {
            return GetCachedValueAsync(serial);
        }

        protected override int GetDefaultValue()
        {
            return ResolutionParser.DefaultImageHeight;
        }

        protected override async Task PerformRefreshAsync(Camera camera)
        {
            // Exceptions from either service propagate and leave the entry invalidated.
            InvalidateCachedValue(camera.SerialNumber);

            var privacyMaskResolution = await this.resolutionFinderService.TryGetPrivacyMaskResolutionAsync(camera.Device, System.Threading.CancellationToken.None);
            // A null, empty or whitespace string means no privacy mask resolution, so the stream
            // resolution list is used instead.
            if (!string.IsNullOrWhiteSpace(privacyMaskResolution))
            {
                if (PrivacyMask.Resolution.TryParse(privacyMaskResolution, out var nativeResolution))
                {
                    UpdateCachedValue(camera.SerialNumber, nativeResolution.Height);
                }
                else
                {
                    // An unparseable, non-empty value keeps the last or default height and does
                    // not fall back to the resolution list.
                    SetLastCachedValueOrDefault(camera.SerialNumber);
                }
            }
            else
            {
                VapixVideoSource videoSource = this.cameraConverter.ToVapixVideoSource(camera);
                var resolutions = await this.resolutionsService.GetResolutionsAsync(videoSource, System.Threading.CancellationToken.None);
                // Picks the largest pixel area: 1920x1080 (2,073,600) beats 1280x960 (1,228,800),
                // giving 1080. On equal areas the stable sort keeps the first listed.
                var nativeResolution = resolutions.OrderByDescending(r => r.Height * r.Width).FirstOrDefault();

                // An empty resolution list yields null here and keeps the last or default height.
                if (nativeResolution == null)
                {
                    SetLastCachedValueOrDefault(camera.SerialNumber);
                    return;
                }

                UpdateCachedValue(camera.SerialNumber, nativeResolution.Height);
            }
        }
    }
}
