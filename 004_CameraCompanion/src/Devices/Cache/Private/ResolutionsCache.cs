/*
 * Caches one resolution per device and exposes the native image height taken from it. A device
 * read first asks the resolution finder for the privacy mask resolution text. It then fetches the
 * sensor aspect ratio and image resolution parameters and parses the text against that aspect
 * ratio. If that gives UnknownResolution, it parses the device's image resolution parameter
 * instead. Refreshing belongs to the manually refreshed cache base, at normal priority.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.Manual;
using CameraCompanion.Devices.ResolutionFinder;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Wrappers.Vapix.Param;
namespace CameraCompanion.Devices.Cache.Private
{
    using Properties = Axis.Vapix.Parameters.Properties;

    [SingleInstance]
    internal class ResolutionsCache : ManuallyRefreshedDeviceCachePluginBase<Resolution>, INativeImageHeightCache
    {
        /// <summary>
        /// Height that GetNativeImageHeightAsync reports when the cached resolution is
        /// UnknownResolution.
        /// </summary>
        private const int DefaultImageHeight = 1944;

        /// <summary>
        /// These parameters are fetched in one request per device read; the parse helpers below
        /// read back the aspect ratio and image resolution entries.
        /// </summary>
        private static readonly List<string> ResolutionParameters = new List<string>
        {
            ImageSource.I(0).Sensor.AspectRatio,
            Properties.Image.Resolution,
            Properties.Image.I_All.Resolution
        };
        
        private readonly IResolutionFinderService resolutionFinderService;
        private readonly IParamClientWrapper paramClientWrapper;

        public ResolutionsCache(ICameraService cameraService, ISimpleTaskCache<string> taskCache, IResolutionFinderService resolutionFinderService,
                                IParamClientWrapper paramClientWrapper)
            : base(cameraService, taskCache)
        {
            this.resolutionFinderService = resolutionFinderService;
            this.paramClientWrapper = paramClientWrapper;
        }

        public override RefreshPriority RefreshPriority => RefreshPriority.Normal;

        public async Task<int> GetNativeImageHeightAsync(string serial)
        {
            var resolution = await GetCachedValueAsync(serial);
            // An unknown resolution gives 1944 instead of a height read from the unknown value;
            // any other resolution gives its own Height.
            return resolution.Equals(Resolution.UnknownResolution) ? DefaultImageHeight : resolution.Height;
        }

        protected override Resolution GetDefaultValue()
        {
            return Resolution.UnknownResolution;
        }

        protected override async Task<Resolution> RetrieveValueFromDeviceAsync(Device device, CancellationToken ct)
        {
            try
            {
                // When the device call fails with VapixException, the finder returns null instead
                // of throwing, so this text may be null.
                var resolutionText = await resolutionFinderService.TryGetPrivacyMaskResolutionAsync(device, ct);
                var values = await paramClientWrapper.GetParametersAsync(device, ResolutionParameters, ct);
                var nativeAspectRatio = ParseNativeAspectRatio(values);
                var resolution = VideoResolutionConverter.ParseResolution(resolutionText, nativeAspectRatio);
                // Falls back to the image resolution parameter only when the privacy mask text
                // does not parse to a known resolution; both parses use the same native aspect
                // ratio.
                return resolution.Equals(Resolution.UnknownResolution)
                    ? ParseNativeResolution(values, nativeAspectRatio)
                    : resolution;
            }
            catch (VapixException exception)
            {
                Log.Warn($"Could not retrieve native image height for {device}, {exception}");
                // Rethrown after logging, so the failure reaches the cache base instead of ending
                // here.
                throw;
            }
        }

        private static AspectRatio ParseNativeAspectRatio(System.Collections.Specialized.NameValueCollection parameters)
        {
            return AspectRatioCalculator.ParseAspectRatio(parameters[ImageSource.I(0).Sensor.AspectRatio]);
        }

        private static Resolution ParseNativeResolution(System.Collections.Specialized.NameValueCollection parameters, AspectRatio nativeAspectRatio)
        {
            return VideoResolutionConverter.ParseResolution(parameters[Properties.Image.Resolution], nativeAspectRatio);
        }
    }
}
