/*
 * Caches the action rules of each camera, keyed by serial number, and refreshes them from the
 * camera through the action rule client wrapper. Only administrators trigger a real query. Other
 * users, and failed queries, fall back to the last cached value or to an empty collection, so
 * readers always get a collection. Refresh, initialization and removal all go through the
 * per-device helpers of the DeviceCacheBase base class. Removal is serialized per serial number
 * and skipped while the camera service still knows the device.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Threading;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Wrappers.Vapix.ActionRules;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    [SingleInstance]
    internal class ActionRuleCache : DeviceCacheBase<IReadOnlyCollection<ActionRule>>, ICachePlugin, IActionRuleCache
    {
        private readonly IActionRuleClientWrapper actionRuleClientWrapper;
        private readonly ICurrentUserService currentUserService;
        private readonly ICameraService cameraService;
        /// <summary>
        /// One AsyncLock per serial number. Concurrent RemoveAsync calls for the same camera run
        /// one after another, and calls for different cameras do not block each other.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> actionRuleCacheLocks = new ConcurrentDictionary<string, AsyncLock>();

        /// <inheritdoc />
        public ActionRuleCache(IActionRuleClientWrapper actionRuleClientWrapper, ITaskCache<string, IReadOnlyCollection<ActionRule>> taskCache,
            ICurrentUserService currentUserService, ICameraService cameraService) : base(taskCache)
        {
            this.actionRuleClientWrapper = actionRuleClientWrapper;
            this.currentUserService = currentUserService;
            this.cameraService = cameraService;
        }

        /// <inheritdoc />
        public RefreshPriority RefreshPriority => RefreshPriority.Normal;

        /// <inheritdoc />
        public Task<IReadOnlyCollection<ActionRule>> GetActionRulesAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <inheritdoc />
        public async Task RefreshAsync(Camera camera, CancellationToken ct)
        {
            // Non-administrators do not query the camera at all; the entry keeps its last value or
            // the empty default.
            if (currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
            {
                SetLastCachedValueOrDefault(camera.SerialNumber);
                return;
            }

            try
            {
                await UpdateDeviceCacheAsync(camera, ct, GetActionRulesFromCameraAsync);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Could not update the cache with action rules from: {camera}, {ex}");
                // The entry is settled to a usable value before the exception is rethrown, so
                // callers waiting on the cache still get a collection while the caller of
                // RefreshAsync sees the failure.
                SetLastCachedValueOrDefault(camera.SerialNumber);
                throw;
            }
        }

        /// <inheritdoc />
        public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            cameras.RequiresNotNull(nameof(cameras));
            // All cameras refresh concurrently. If any refresh throws, the combined task faults,
            // but the other refreshes still run to completion.
            return Task.WhenAll(cameras.Select(c => RefreshAsync(c, ct)));
        }

        /// <inheritdoc />
        public void Initialize(IEnumerable<Camera> cameras)
        {
            cameras.RequiresNotNull(nameof(cameras));
            // Distinct ensures each serial number is initialized once, even if two Camera objects
            // share it.
            foreach (var serialNumber in cameras.Select(c => c.SerialNumber).Distinct())
            {
                InitializeCachedValue(serialNumber);
            }
        }

        public async Task RemoveAsync(Camera camera)
        {
            camera.RequiresNotNull(nameof(camera));

            var serialNumber = camera.SerialNumber;
            using (await actionRuleCacheLocks.GetOrAdd(serialNumber, _ => new AsyncLock()).LockAsync(CancellationToken.None))
            {
                // If the camera service still has a device with this serial number, the camera is
                // still present and its cache entry must stay, so nothing is removed.
                if (cameraService.TryGetDevice(camera.SerialNumber, out var _))
                {
                    return;
                }

                RemoveCachedValue(serialNumber);
            }
        }

        /// <inheritdoc />
        protected override IReadOnlyCollection<ActionRule> GetDefaultValue() => new ActionRule[0];

        private Task<IReadOnlyCollection<ActionRule>> GetActionRulesFromCameraAsync(Camera camera, CancellationToken ct)
        {
            return actionRuleClientWrapper.ListActionRulesAsync(camera.Device, ct);
        }
    }
}
