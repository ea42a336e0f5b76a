/*
 * Keeps each camera's VMD Lite configuration, as read from the device, in a cache keyed by serial
 * number. RefreshAsync fetches a fresh value only for administrators; otherwise it keeps the last
 * cached value or the default. A failed fetch also falls back to the last or default value before
 * rethrowing. Initialize seeds entries for the known serial numbers, and RemoveAsync drops an
 * entry once its device is gone. Axis.Vapix.Vmd.VmdLiteConfiguration is written in full because
 * this namespace has its own VmdLiteConfiguration class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix;
using Axis.Vapix.Vmd;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Recordings.MotionDetection.VmdLite;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Wrappers.Vapix.Vmd;

namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite
{
    [SingleInstance]
    internal class VmdLiteConfigurationCache : DeviceCacheBase<Axis.Vapix.Vmd.VmdLiteConfiguration>, ICachePlugin, IVmdLiteConfigurationCache
    {
        private readonly ICurrentUserService _currentUserService;
        private readonly ICameraService _cameraService;
        private readonly IVmdLiteClientWrapper _vmdLiteClientWrapper;
        /// <summary>
        /// Holds one AsyncLock per serial number, created on first removal, so removals for the
        /// same camera run one at a time.
        /// </summary>
        private readonly ConcurrentDictionary<String, AsyncLock> _vmdLiteConfigurationCacheLocks = new ConcurrentDictionary<String, AsyncLock>();

        public VmdLiteConfigurationCache(ITaskCache<String, Axis.Vapix.Vmd.VmdLiteConfiguration> taskCache,
                                         ICurrentUserService currentUserService,
                                         ICameraService cameraService,
                                         IVmdLiteClientWrapper vmdLiteClientWrapper)
            : base(taskCache)
        {
            _currentUserService = currentUserService;
            _cameraService = cameraService;
            _vmdLiteClientWrapper = vmdLiteClientWrapper;
        }

        public RefreshPriority RefreshPriority => RefreshPriority.Normal;

        /// <summary>
        /// Awaits the cached entry and returns true only if it holds at least one profile.
        /// </summary>
        public async Task<Boolean> IsVmdLiteConfiguredAsync(String serialNumber)
        {
            var configuration = await GetCachedValueAsync(serialNumber);
            return configuration.Profiles.Any();
        }

        public async Task RefreshAsync(Camera camera, CancellationToken ct)
        {
            // Non-administrators skip the device request entirely and keep the last value or the
            // default.
            if (_currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
            {
                SetLastCachedValueOrDefault(camera.SerialNumber);
                return;
            }

            try
            {
                await UpdateDeviceCacheAsync(camera, ct, GetCurrentVmdLiteConfigurationFromCameraAsync);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn("Could not update the cache with current VMDLite Configuration " +
                         $"from: {camera}, {ex}");

                // The entry is reset to the last or default value before the exception propagates,
                // so readers still find a value.
                SetLastCachedValueOrDefault(camera.SerialNumber);
                throw;
            }
        }

        public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameras);

            // Cameras that share a device need only one request. The cameras are grouped by
            // Device, and only the first camera of each group is refreshed, under that camera's
            // serial number.
            return Task.WhenAll(cameras.GroupBy(c => c.Device)
                .Select(g => RefreshAsync(g.First(), ct)));
        }

        public void Initialize(IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras);

            foreach (var serialNumber in cameras.Select(c => c.SerialNumber).Distinct())
            {
                InitializeCachedValue(serialNumber);
            }
        }

        public async Task RemoveAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);

            var serialNumber = camera.SerialNumber;

            // With CancellationToken.None, removal waits for the lock and is never cancelled.
            using (await _vmdLiteConfigurationCacheLocks.GetOrAdd(serialNumber, _ => new AsyncLock()).LockAsync(CancellationToken.None))
            {
                // If the camera service still resolves a device for this serial number, the entry
                // is kept.
                if (_cameraService.TryGetDevice(camera.SerialNumber, out _))
                {
                    return;
                }

                RemoveCachedValue(serialNumber);
            }
        }

        protected override Axis.Vapix.Vmd.VmdLiteConfiguration GetDefaultValue()
        {
            return new Axis.Vapix.Vmd.VmdLiteConfiguration();
        }

        private async Task<Axis.Vapix.Vmd.VmdLiteConfiguration> GetCurrentVmdLiteConfigurationFromCameraAsync(Camera camera, CancellationToken ct)
        {
            try
            {
                return await _vmdLiteClientWrapper.GetConfigurationAsync(camera.Device, ct);
            }
            catch (VapixProtocolException vapixEx) when (vapixEx.InnerException is WebException webEx)
            {
                // A 404 from the device is treated as having no VMD Lite configuration and yields
                // the default value. Any other status is rethrown to RefreshAsync.
                if (webEx.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return GetDefaultValue();
                }

                throw;
            }
        }
    }
}
