/*
 * Keeps a set of per-camera parameter tree caches up to date, and does work only when the
 * CaptureMode feature is on. Refreshing a camera invalidates every cache, fetches one parameter
 * tree that covers the paths all caches ask for, and hands that tree to each cache. On a
 * VapixException each cache falls back to its last or default value, and the exception still
 * propagates. The multi-camera refresh runs the single-camera refresh for all cameras at once,
 * while Initialize and RemoveAsync pass each camera id to every cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Param.ParameterDefinitions;
using Parameter = Axis.Core.Contracts.Parameter;
using Common.FeatureToggling;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.Configuration.Caching.Private
{
    internal class ParameterTreeCachePlugin : ICachePlugin
    {
        private readonly IDeviceParamClient paramClient;
        private readonly IEnumerable<IParameterTreeCameraCache> caches;

        public ParameterTreeCachePlugin(IDeviceParamClient paramClient, IEnumerable<IParameterTreeCameraCache> caches)
        {
            this.paramClient = paramClient;
            this.caches = caches;
        }

        public RefreshPriority RefreshPriority => RefreshPriority.High;

        public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            // All per-camera refreshes start together; the returned task faults if any of them
            // throws, but only after all of them have finished.
            return Task.WhenAll(cameras.Select(camera => RefreshAsync(camera, ct)));
        }

        public void Initialize(IEnumerable<Camera> cameras)
        {
            // With the feature off, initialization does nothing, which matches RefreshAsync and
            // RemoveAsync.
            if (!Features.CaptureMode)
            {
                return;
            }

            foreach (var camera in cameras)
            {
                foreach (IParameterTreeCameraCache cache in this.caches)
                {
                    cache.InitializeCachedValue(camera.Id);
                }
            }
        }

        public async Task RefreshAsync(Camera camera, CancellationToken ct)
        {
            if (!Features.CaptureMode)
            {
                return;
            }

            Parameter.RequiresNotNull(camera, nameof(camera));

            Log.Info("Starting refresh of parameter tree caches for {0}", camera);
            
            try
            {
                foreach (IParameterTreeCameraCache cache in this.caches)
                {
                    Log.Debug("Invalidating parameter tree cache {0}", cache);
                    cache.InvalidateCachedValue(camera.Id);
                }

                // One request serves all caches: the path list is the union of the paths each
                // cache wants for this camera's video source.
                ParameterTree parameterTree = await this.paramClient.GetParameterDefinitionsAsync(
                    camera.Device, this.GetParameterPaths(camera.VideoSourceIndex), ct);

                foreach (IParameterTreeCameraCache cache in this.caches)
                {
                    cache.UpdateCachedValue(camera.Id, parameterTree, camera.VideoSourceIndex);
                }

                Log.Info("Finished refresh of parameter tree caches for {0}", camera);
            }
            catch (VapixException ex)
            {
                Log.Warn(
                    "Could not refresh parameter tree cache for camera: {0}, Exception: {1}", camera, ex);
                
                // Each cache is told to fall back before the exception is rethrown, so the caches
                // are left in their fallback state and callers still see the failure.
                foreach (IParameterTreeCameraCache cache in this.caches)
                {
                    cache.SetLastCachedValueOrDefault(camera.Id);
                }

                throw;
            }
        }

        public Task RemoveAsync(Camera camera)
        {
            if (!Features.CaptureMode)
            {
                return Task.CompletedTask;
            }

            Parameter.RequiresNotNull(camera, nameof(camera));

            Log.Info("Remove parameter tree caches started");

            foreach (IParameterTreeCameraCache cache in this.caches)
            {
                Log.Debug("Removing cache {0}", cache);
                cache.RemoveCachedValue(camera.Id);
            }

            Log.Info("Remove parameter tree caches finished");
            return Task.CompletedTask;
        }

        private IReadOnlyList<string> GetParameterPaths(uint videoSourceIndex)
        {
            // For example, if one cache asks for paths A and B and another asks for B and C, the
            // request contains A, B and C once each.
            return this.caches.SelectMany(cache => cache.GetParameterPaths(videoSourceIndex)).Distinct().ToList().AsReadOnly();
        }
    }
}
