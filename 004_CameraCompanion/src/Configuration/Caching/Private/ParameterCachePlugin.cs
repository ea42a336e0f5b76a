/*
 * Fills the parameter caches with one VAPIX parameter request per physical device. Camera-level
 * caches are keyed by camera Id and device-level caches by serial number, and both sit behind one
 * private wrapper interface, so the plugin handles them the same way. A refresh groups cameras by
 * serial number, invalidates the entries, merges the parameter names every cache wants for each
 * camera's video source index, and fetches them in one call. It then passes the same result to
 * every cache. On a VapixException, each cache restores its last value or default for each camera,
 * and the exception is rethrown.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Param;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using static Axis.Core.Contracts.Parameter;
using static Axis.Core.Logging.Log;
using static Common.Extensions.EnumerableExtensions;

namespace CameraCompanion.Configuration.Caching.Private
{
    [SingleInstance]
    internal class ParameterCachePlugin : ICachePlugin
    {
        private readonly IParamClientWrapper paramClientWrapper;
        /// <summary>
        /// Built lazily from Select and Concat in the constructor, so each enumeration creates new
        /// wrapper objects over the same injected caches. Camera wrappers come before device
        /// wrappers.
        /// </summary>
        private readonly IEnumerable<ICacheWrapper> caches;

        /// <summary>
        /// A common interface over camera-level and device-level caches. It adds batch operations
        /// and the request-parameter lookup on top of ICache&lt;Camera&gt;, so the plugin can loop
        /// over one list.
        /// </summary>
        private interface ICacheWrapper : ICache<Camera>
        {
            void UpdateCachedValues(IEnumerable<Camera> cameras, NameValueCollection parameters);
            void InitializeCachedValue(IEnumerable<Camera> cameras);
            void InvalidateCachedValue(IEnumerable<Camera> cameras);
            IReadOnlyList<string> GetRequestParameters(uint videoSourceIndex);
        }

        /// <summary>
        /// Keys every operation by camera Id, so each camera gets its own entry even when several
        /// cameras share a device. Updates pass the camera's video source index along with the
        /// shared parameter collection.
        /// </summary>
        private class CameraParameterCacheWrapper : ICacheWrapper
        {
            private readonly ICameraParameterCache cache;

            public CameraParameterCacheWrapper(ICameraParameterCache cache)
            {
                this.cache = cache;
            }
            public void RemoveCachedValue(Camera camera)
            {
                cache.RemoveCachedValue(camera.Id);
            }

            public void SetLastCachedValueOrDefault(Camera camera)
            {
                cache.SetLastCachedValueOrDefault(camera.Id);
            }

            public void InitializeCachedValue(IEnumerable<Camera> cameras)
            {
                foreach (var camera in cameras)
                {
                    InitializeCachedValue(camera);
                }
            }

            public void InitializeCachedValue(Camera camera)
            {
                cache.InitializeCachedValue(camera.Id);
            }

            public void InvalidateCachedValue(IEnumerable<Camera> cameras)
            {
                foreach (var camera in cameras)
                {
                    InvalidateCachedValue(camera);
                }
            }

            public void InvalidateCachedValue(Camera camera)
            {
                cache.InvalidateCachedValue(camera.Id);
            }

            public void UpdateCachedValues(IEnumerable<Camera> cameras, NameValueCollection parameters)
            {
                foreach (var camera in cameras)
                {
                    cache.UpdateCachedValue(camera.Id, parameters, camera.VideoSourceIndex);
                }
            }

            public IReadOnlyList<string> GetRequestParameters(uint videoSourceIndex)
            {
                return cache.GetRequestParameters(videoSourceIndex);
            }
        }

        /// <summary>
        /// Keys entries by serial number, so the cameras of one device share a single entry. The
        /// batch methods collapse cameras with DistinctBy on the serial to make one call per
        /// device.
        /// </summary>
        private class DeviceParameterCacheWrapper : ICacheWrapper
        {
            private readonly IDeviceParameterCache cache;
            private readonly ICameraService cameraService;

            public DeviceParameterCacheWrapper(IDeviceParameterCache cache, ICameraService cameraService)
            {
                this.cache = cache;
                this.cameraService = cameraService;
            }

            public void RemoveCachedValue(Camera camera)
            {
                // The shared device entry is removed only when the camera service lists exactly
                // one camera for this camera's Id. Example: a device with cameras A and B gives a
                // count of 2 when A is removed, so the entry stays for B.
                if (cameraService.GetCamerasForDevice(camera.Id).Count == 1)
                {
                    cache.RemoveCachedValue(camera.SerialNumber);
                }
            }

            public void SetLastCachedValueOrDefault(Camera camera)
            {
                cache.SetLastCachedValueOrDefault(camera.SerialNumber);
            }

            public void InitializeCachedValue(IEnumerable<Camera> cameras)
            {
                foreach (var camera in cameras.DistinctBy(c => c.SerialNumber))
                {
                    InitializeCachedValue(camera);
                }
            }

            public void InitializeCachedValue(Camera camera)
            {
                cache.InitializeCachedValue(camera.SerialNumber);
            }

            public void InvalidateCachedValue(IEnumerable<Camera> cameras)
            {
                foreach (var camera in cameras.DistinctBy(c => c.SerialNumber))
                {
                    InvalidateCachedValue(camera);
                }
            }

            public void InvalidateCachedValue(Camera camera)
            {
                cache.InvalidateCachedValue(camera.SerialNumber);
            }

            public void UpdateCachedValues(IEnumerable<Camera> cameras, NameValueCollection parameters)
            {
                foreach (var camera in cameras.DistinctBy(c => c.SerialNumber))
                {
                    cache.UpdateCachedValue(camera.SerialNumber, parameters);
                }
            }

            /// <summary>
            /// The video source index is ignored, because device-level caches request the same
            /// parameter list for every source.
            /// </summary>
            public IReadOnlyList<string> GetRequestParameters(uint videoSourceIndex)
            {
                return cache.RequestParameters;
            }
        }

        public ParameterCachePlugin(
            IParamClientWrapper paramClientWrapper,
            ICameraService cameraService,
            IEnumerable<ICameraParameterCache> paramClientCameraCaches,
            IEnumerable<IDeviceParameterCache> paramClientDeviceCaches)
        {
            this.paramClientWrapper = paramClientWrapper;

            var cameraParameterCacheWrappers =
                paramClientCameraCaches.Select(cameraParamCache => new CameraParameterCacheWrapper(cameraParamCache));
            var deviceParameterCacheWrappers =
                paramClientDeviceCaches.Select(deviceParamCache =>
                    new DeviceParameterCacheWrapper(deviceParamCache, cameraService));

            // Cast is needed so the two wrapper sequences of different concrete types can be
            // concatenated as ICacheWrapper.
            caches = cameraParameterCacheWrappers.Cast<ICacheWrapper>().Concat(deviceParameterCacheWrappers);
        }

        public RefreshPriority RefreshPriority
        {
            // Returns High on every call.
            get { return RefreshPriority.High; }
        }

        /// <summary>
        /// Runs synchronously over every wrapper and returns an already completed task. Device
        /// wrappers may keep their entry, as their RemoveCachedValue decides.
        /// </summary>
        public Task RemoveAsync(Camera camera)
        {
            RequiresNotNull(camera);
            Info("Remove caches started");

            foreach (var caheWrapper in caches)
            {
                Log.Debug("Removing cache {0}", caheWrapper);
                caheWrapper.RemoveCachedValue(camera);
            }

            Info("Remove caches finished");
            return Task.CompletedTask;
        }

        public Task RefreshAsync(Camera camera, CancellationToken ct)
        {
            RequiresNotNull(camera);
            return RefreshAsync(new[] { camera }, ct);
        }

        /// <summary>
        /// Groups cameras by serial number, so each device gets one parameter request, and runs the
        /// groups concurrently. Example: A(S1, source 0), B(S1, source 1) and C(S2, source 0) make
        /// two groups and two requests.
        /// </summary>
        public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            RequiresNotNull(cameras);
            return Task.WhenAll(cameras
                .GroupBy(c => c.SerialNumber)
                .Select(c => RefreshDeviceCamerasAsync(c, ct)));
        }

        public void Initialize(IEnumerable<Camera> cameras)
        {
            RequiresNotNull(cameras);
            foreach (var cache in caches)
            {
                cache.InitializeCachedValue(cameras);
            }
        }

        private void Invalidate(IEnumerable<Camera> cameras)
        {
            foreach (var cache in caches)
            {
                cache.InvalidateCachedValue(cameras);
            }
        }

        private async Task RefreshDeviceCamerasAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            RequiresNotNull(cameras);
            // These preconditions hold when called from RefreshAsync, because every GroupBy group
            // is non-empty and shares one serial.
            Requires(cameras.Any());
            Requires(cameras.AreEqualBy(c => c.SerialNumber));
            Info("Starting refresh of caches for {0}", string.Join(", ", cameras));

            try
            {
                // Entries are invalidated before the request is sent. If the request throws a
                // VapixException, the catch block below restores the last or default values.
                Invalidate(cameras);
                // Asks every cache for its names for each camera's source index and removes
                // duplicates. Example: sources 0 and 1 each get the device caches' shared list,
                // and Distinct keeps one copy of each name.
                var requestParameters = cameras
                    .SelectMany(c => GetRequestParameters(c.VideoSourceIndex))
                    .Distinct()
                    .ToList();
                // All cameras in the group share a serial number, so the first camera's Device
                // stands for the whole device in the single request.
                var parameters = await paramClientWrapper.GetParametersAsync(cameras.First().Device,
                    requestParameters, ct);

                foreach (var cache in caches)
                {
                    // Every cache receives the full collection. Camera wrappers update once per
                    // camera, and device wrappers update once per serial.
                    cache.UpdateCachedValues(cameras, parameters);
                }

                Info("Finished refresh of caches for {0}", string.Join(",", cameras));
            }
            catch (Axis.Vapix.VapixException ex)
            {
                Warn($"Could not refresh cache for: {string.Join(",", cameras)}, Exception: {ex}");
                foreach (var cache in caches)
                {
                    foreach (var camera in cameras)
                    {
                        // Called for each cache and each camera, so a device wrapper restores a
                        // serial shared by two cameras twice.
                        cache.SetLastCachedValueOrDefault(camera);
                    }
                }
                // Rethrown with its original stack, so the WhenAll task from RefreshAsync faults
                // too.
                throw;
            }
        }

        /// <summary>
        /// Merges the names that all caches need for one video source index, without duplicates.
        /// </summary>
        private string[] GetRequestParameters(uint videoSourceIndex)
        {
            return caches.SelectMany(paramClientCache => paramClientCache.GetRequestParameters(videoSourceIndex))
                .Distinct()
                .ToArray();
        }
    }
}
