/*
 * Caches one value per serial number, read from a device, and refreshes it only on request. Per
 * serial, it remembers whether the last refresh stored a value, so non-forced refreshes can skip
 * serials that are already loaded. Initialize seeds each camera's entry and marks it unrefreshed.
 * RefreshAsync and ForceRefreshAsync both go through PerformRefreshAsync, which runs the work in
 * the task cache under a per-serial AsyncLock and then calls the subclass's
 * RetrieveValueFromDeviceAsync. RemoveAsync and SetRefreshResultAsync take the same per-serial
 * lock, so a refresh, a removal and a result update for one serial never interleave.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Caching.Manual;

public abstract class ManuallyRefreshedDeviceCachePluginBase<T> : CacheBase<string, T>,
    IDeviceCache, IManuallyRefreshedCachePlugin
{
    /// <summary>
    /// Holds one AsyncLock per serial number, created on first use by whichever of refresh, removal
    /// or SetRefreshResultAsync reaches that serial first.
    /// </summary>
    private readonly ConcurrentDictionary<string, AsyncLock> locks = new();
    private readonly ICameraService cameraService;
    private readonly ISimpleTaskCache<string> taskCache;
    /// <summary>
    /// Maps each serial number to whether its last refresh stored a value; false or a missing entry
    /// means the next non-forced refresh will query the device.
    /// </summary>
    private readonly ConcurrentDictionary<string, bool> successfullyRefreshedCache = new();

    protected ManuallyRefreshedDeviceCachePluginBase(ICameraService cameraService, ISimpleTaskCache<string> taskCache)
    {
        this.cameraService = cameraService;
        this.taskCache = taskCache;
    }

    /// <summary>
    /// Get the priority for refreshing this information. Informations with higher priority will be loaded before informations with lower priority.
    /// </summary>
    public virtual RefreshPriority RefreshPriority => RefreshPriority.Normal;

    public Task RefreshAsync(Camera camera, CancellationToken ct)
    {
        return PerformRefreshAsync(camera, false, ct);
    }

    public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
    {
        Parameter.RequiresNotNull(cameras);
        return Task.WhenAll(cameras.Select(c => RefreshAsync(c, ct)));
    }

    /// <summary>
    /// Marks every given camera unrefreshed, so its first RefreshAsync always reaches the device,
    /// even if an earlier run had succeeded.
    /// </summary>
    public void Initialize(IEnumerable<Camera> cameras)
    {
        Parameter.RequiresNotNull(cameras);

        foreach (Camera camera in cameras)
        {
            InitializeCachedValue(camera.SerialNumber);
            SetDeviceRefreshResult(camera.Device, false);
        }
    }

    public Task ForceRefreshAsync(Camera camera, CancellationToken ct)
    {
        return PerformRefreshAsync(camera, true, ct);
    }

    public Task ForceRefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
    {
        return Task.WhenAll(cameras.Select(c => ForceRefreshAsync(c, ct)));
    }

    public async Task RemoveAsync(Camera camera)
    {
        Parameter.RequiresNotNull(camera);

        AsyncLock cameraLock = locks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock());
        // Waiting with CancellationToken.None means removal cannot be abandoned while a refresh
        // for the same serial holds the lock.
        using (await cameraLock.LockAsync(CancellationToken.None))
        {
            // check camera device again, for case we added same camera at this time
            if (cameraService.TryGetDevice(camera.SerialNumber) != null)
            {
                return;
            }

            // Drops the refresh flag as well as the value, so HasCameraSuccessfullyRefreshedBefore
            // returns false for this serial afterwards.
            successfullyRefreshedCache.TryRemove(camera.SerialNumber, out _);
            RemoveCachedValue(camera.SerialNumber);
        }
    }

    internal async Task SetRefreshResultAsync(string serial, bool result)
    {
        AsyncLock cameraLock = locks.GetOrAdd(serial, _ => new AsyncLock());
        using (await cameraLock.LockAsync(CancellationToken.None))
        {
            successfullyRefreshedCache[serial] = result;
        }
    }

    protected Task PerformRefreshAsync(Camera camera, bool force, CancellationToken ct)
    {
        Parameter.RequiresNotNull(camera);

        // Work is keyed by serial number in the task cache; the cancellation token reaches only
        // the device read, not the lock wait.
        return taskCache.RunAsync(camera.SerialNumber, async () =>
        {
            AsyncLock cameraLock = locks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock());
            using (await cameraLock.LockAsync(CancellationToken.None))
            {
                // Example: Initialize sets the flag to false and one successful refresh sets it to
                // true; after that, RefreshAsync returns here without calling the device, while
                // ForceRefreshAsync carries on.
                if (!force && HasCameraSuccessfullyRefreshedBefore(camera))
                {
                    return;
                }

                // The flag is cleared before the read, so an exception or a null value leaves the
                // serial unrefreshed and the next non-forced refresh tries again.
                SetDeviceRefreshResult(camera.Device, false);
                try
                {
                    await RefreshCacheValueAsync(camera.Device, ct);
                }
                catch (Exception ex) when (ex.IsNotFatal())
                {
                    // SetLastCachedValueOrDefault runs for this serial before the exception is
                    // rethrown to the refresh caller.
                    SetLastCachedValueOrDefault(camera.SerialNumber);
                    throw;
                }
            }
        });
    }

    private async Task RefreshCacheValueAsync(Device device, CancellationToken ct)
    {
        // we don't want to decide if Debug or Info is more appropriate for dev user, so we will allow user to change it
        Log.Info($"Refreshing cache for {device}.");

        T? value = await RetrieveValueFromDeviceAsync(device, ct);
        // Only a non-null value replaces the entry and marks success; null falls back through
        // SetLastCachedValueOrDefault like a failure, but without throwing.
        if (value is not null)
        {
            InvalidateCachedValue(device.SerialNumber);
            UpdateCachedValue(device.SerialNumber, value);
            SetDeviceRefreshResult(device, true);
        }
        else
        {
            SetLastCachedValueOrDefault(device.SerialNumber);
        }
    }

    private bool HasCameraSuccessfullyRefreshedBefore(Camera camera)
    {
        return
            successfullyRefreshedCache.TryGetValue(camera.SerialNumber, out bool result) &&
            result;
    }

    private void SetDeviceRefreshResult(Device device, bool result)
    {
        // Both factories return the same value, so the flag is set whether or not the serial was
        // already present.
        successfullyRefreshedCache.AddOrUpdate(
            device.SerialNumber,
            _ => result,
            (_, _) => result);
    }

    /// <summary>
    /// Subclasses read their value from the device here; returning null counts as no result and
    /// leaves the serial unrefreshed.
    /// </summary>
    protected abstract Task<T?> RetrieveValueFromDeviceAsync(Device device, CancellationToken ct);
}
