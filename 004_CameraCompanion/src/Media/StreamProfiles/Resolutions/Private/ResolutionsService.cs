/*
 * Reads a device's supported video resolutions through a single Vapix parameter request, caches
 * that request per address and port, and turns the reply into filtered Resolution values. Public
 * lookups convert a Camera to its Vapix video source. RetrieveAndFilterResolutionsAsync then
 * fetches the shared parameter set and derives the native aspect ratio and a fisheye flag from it.
 * It parses the per-view or global resolution list and hands the result to ResolutionFilter. The
 * cache dictionary is shared state guarded by cachLock, while a per-device AsyncLock serialises
 * fetches. The ClearCache methods drop entries so the next lookup queries the device again.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Extensions;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using Axis.Vapix.Param;
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Chipset;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Device = CameraCompanion.Devices.Device;
using axis_Parameters = Axis.Vapix.Parameters;

namespace CameraCompanion.Media.StreamProfiles.Resolutions.Private
{
    [SingleInstance]
    class ResolutionsService : IResolutionsService
    {
        private const char ResolutionSeparator = ',';
        /// <summary>
        /// This wildcard requests every per-view resolution list; ParseResolutions later reads one
        /// of them by video source index.
        /// </summary>
        private const string ViewResolutions = "Properties.Image.*.Resolution";
        private const string HDMIOutput = "HDMI";
        private const string Yes = "yes";

        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// The cache holds tasks rather than results, so callers arriving while a request is in
        /// flight share it. It is keyed by the address:port string from GetDeviceKey.
        /// </summary>
        private readonly Dictionary<string, Task<NameValueCollection>> cachedResolutions = new Dictionary<string, Task<NameValueCollection>>();
        
        /// <summary>
        /// Every device gets this same parameter list, so one cached reply serves the resolution,
        /// aspect ratio, HDMI, dewarp and chip checks.
        /// </summary>
        private readonly List<string> parameters = new List<string>
        {
            axis_Parameters.Properties.Image.Resolution,
            axis_Parameters.ImageSource.I(0).Sensor.AspectRatio,
            axis_Parameters.Properties.VideoOutputControl.VideoOutputControl,
            axis_Parameters.Properties.VideoOutputControl.OutputType,
            axis_Parameters.Properties.Image.Dewarp,
            axis_Parameters.Properties.System.Architecture,
            axis_Parameters.Properties.System.Soc,
            ViewResolutions
        };
        
        /// <summary>
        /// Holds one AsyncLock per device key; entries are never removed, so there is one for each
        /// distinct address:port seen.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> asyncLocks = new ConcurrentDictionary<string, AsyncLock>();
        private readonly object cachLock = new object();

        public ResolutionsService(IParamClientWrapper paramClientWrapper, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Gets supported resolutions for a device
        /// </summary>
        public async Task<IEnumerable<Resolution>> GetResolutionsAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            return await GetResolutionsAsync(vapixCamera, ct);
        }

        /// <summary>
        /// Gets supported resolutions for a device
        /// </summary>
        public async Task<IEnumerable<Resolution>> GetResolutionsAsync(VapixVideoSource device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            try
            {
                return await RetrieveAndFilterResolutionsAsync(device, ct);
            }
            catch (VapixException ex)
            {
                Log.Warn("Error when acquiring resolutions for: {0}:{1}, {2}", device.Address, device.Port, ex);
                throw;
            }
        }

        public async Task ClearCacheExceptAsync(IEnumerable<Device> exclusions = null)
        {
            // A null or empty exclusion list clears the whole cache.
            if (exclusions == null || !exclusions.Any())
            {
                Log.Info("Clearing the resolution cache.");
                lock (cachLock)
                {
                    cachedResolutions.Clear();
                }
                return;
            }

            // Exclusions are converted concurrently and mapped to the same address:port keys the
            // cache uses. The projection is lazy, so keys are recomputed on each Contains check.
            var deviceExclusions = (await Task.WhenAll(exclusions.Select(device => toVapixDeviceConverter.ToVapixDeviceAsync(device)))).Select(GetDeviceKey);
            lock (cachLock)
            {
                // ToList snapshots the keys to remove, so entries can be deleted without breaking
                // enumeration of the dictionary.
                foreach (var key in cachedResolutions.Keys.Where(key => !deviceExclusions.Contains(key)).ToList())
                {
                    cachedResolutions.Remove(key);
                }
            }
        }

        public async Task ClearCacheAsync(Device device)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            lock (cachLock)
            {
                // Removing a key that is not cached does nothing.
                cachedResolutions.Remove(GetDeviceKey(vapixDevice));
            }
        }

        private async Task<IEnumerable<Resolution>> RetrieveAndFilterResolutionsAsync(VapixVideoSource device,
            CancellationToken ct)
        {
            Log.Info("Retrieving resolutions for: {0}:{1}", device.Address, device.Port);
            try
            {
                var parameters = await RetrieveResolutionsAsync(device, ct);
                var nativeAspectRatio = GetNativeAspectRatio(parameters);
                // A camera counts as fisheye only when HDMI output is active, dewarp is reported
                // as yes, and ArtPecIdentifier does not identify the chip as ArtPec6.
                var isFisheye = IsHDMIActive(parameters) && IsFisheyeCamera(parameters) && !ArtPecIdentifier.IsArtPec6(parameters);
                return ResolutionFilter.FilterResolutions(ParseResolutions(parameters, device.VideoSourceIndex, nativeAspectRatio), isFisheye);
            }
            catch (VapixException e)
            {
                Log.Warn("Error when acquiring resolutions for: {0}:{1}, {2}", device.Address, device.Port, e);
                throw;
            }
        }
        
        private static bool IsHDMIActive(NameValueCollection responseParameters)
        {
            var outputType = responseParameters[axis_Parameters.Properties.VideoOutputControl.OutputType];
            var videoOutputControl = responseParameters[axis_Parameters.Properties.VideoOutputControl.VideoOutputControl];
            // Both values must match exactly, with case-sensitive comparison. A parameter missing
            // from the reply reads as null, so the check is false.
            return outputType == HDMIOutput && videoOutputControl == Yes;
        }

        private static bool IsFisheyeCamera(NameValueCollection responseParameters)
        {
            Parameter.RequiresNotNull(responseParameters, nameof(responseParameters));
            var dewarp = responseParameters[axis_Parameters.Properties.Image.Dewarp];
            return dewarp == Yes;
        }

        private async Task<NameValueCollection> RetrieveResolutionsAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            var deviceKey = GetDeviceKey(vapixDevice);

            // The per-device lock ensures only one caller per address:port decides whether to
            // start a fetch, while other devices proceed in parallel. cachLock is still needed
            // because the ClearCache methods touch the dictionary without this lock.
            using (await asyncLocks.GetOrAdd(deviceKey, _ => new AsyncLock()).LockAsync())
            {
                Task<NameValueCollection> resolutionsTask;

                lock (cachLock)
                {
                    // A cached task is reused while it is running or after it has succeeded.
                    // Faulted or cancelled tasks are replaced, so a failed fetch is retried on the
                    // next call rather than served from cache.
                    if (!cachedResolutions.TryGetValue(deviceKey, out resolutionsTask) || resolutionsTask.IsFaulted || resolutionsTask.IsCanceled)
                    {
                        Log.Info("Retrieving resolutions for: {0}:{1}", vapixDevice.Address, vapixDevice.Port);
                        cachedResolutions.Remove(deviceKey);
                        // The cached task carries the token of the caller that started it.
                        // Cancelling that token cancels the shared request, and the next lookup
                        // then replaces it.
                        resolutionsTask = paramClientWrapper.GetParametersAsync(vapixDevice, parameters, ct);
                        cachedResolutions.Add(deviceKey, resolutionsTask);
                    }
                }

                // The await sits outside cachLock, since a lock body cannot await, but it stays
                // inside the per-device async lock.
                return await resolutionsTask;
            }
        }

        private static IEnumerable<Resolution> ParseResolutions(NameValueCollection parameters, int videoSourceIndex, AspectRatio nativeAspectRatio)
        {
            var indexSpecificResolutions = parameters[axis_Parameters.Properties.Image.I(videoSourceIndex).Resolution];
            // The per-view list is preferred and the global list is used only when it is absent.
            // Example: "1920x1080,1280x720" splits into two entries, each parsed against the
            // native aspect ratio.
            var resolutions = indexSpecificResolutions ?? parameters[axis_Parameters.Properties.Image.Resolution];

            // A missing or blank list yields an empty sequence; otherwise parsing is deferred
            // until the result is enumerated.
            return string.IsNullOrWhiteSpace(resolutions)
                ? Enumerable.Empty<Resolution>()
                : resolutions.Split(ResolutionSeparator).Select(resolution => VideoResolutionConverter.ParseResolution(resolution, nativeAspectRatio));
        }

        private static string GetDeviceKey(VapixDevice device)
        {
            // InvariantCulture keeps the key format independent of the current culture, so the
            // fetch path and the clear paths build identical keys.
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", device.Address, device.Port);
        }

        private static AspectRatio GetNativeAspectRatio(NameValueCollection parameters)
        {
            // The sensor ratio is always read from image source 0, whatever the video source
            // index.
            return AspectRatioCalculator.ParseAspectRatio(parameters[axis_Parameters.ImageSource.I(0).Sensor.AspectRatio]);
        }
    }
}
