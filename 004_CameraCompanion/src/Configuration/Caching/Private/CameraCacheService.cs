using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Manual;
using CameraCompanion.Devices.Storage.Disks;

namespace CameraCompanion.Configuration.Caching.Private;

/// <summary>
/// Refreshes, initializes and removes caches for cameras across every registered cache plugin,
/// holding the configuration lock for the cameras involved.
/// </summary>
[SingleInstance]
internal class CameraCacheService : ICameraCacheService
{
    private readonly IConfigurationLocker<Camera> configurationLocker;
    private readonly ICameraService cameraService;
    private readonly IEnumerable<ICachePlugin> cachePlugins;

    public CameraCacheService(ICameraService cameraService, IEnumerable<ICachePlugin> cachePlugins, IConfigurationLocker<Camera> configurationLocker)
    {
        this.cameraService = cameraService;
        this.cachePlugins = cachePlugins;
        this.configurationLocker = configurationLocker;
    }

    public Task RefreshAsync(string serialNumber, bool includeManualCaches, CancellationToken ct)
    {
        Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

        if (cameraService.TryGetDevice(serialNumber, out var device))
        {
            var cameras = cameraService.GetCamerasForDevice(device);
            return RefreshAsync(cameras, includeManualCaches, ct);
        }

        return Task.CompletedTask;
    }

    public async Task RefreshAsync(IEnumerable<Camera> cameras, bool includeManualCaches, CancellationToken ct)
    {
        Parameter.RequiresNotNull(cameras);

        // An empty sequence returns without taking the configuration lock or logging.
        if (!cameras.Any())
        {
            return;
        }

        using (await configurationLocker.LockAsync(cameras))
        {
            await Log.Context(async () =>
            {
                var cameraText = string.Join(", ", cameras);
                // we don't want to decide if Debug or Info is more appropriate for dev user, so we will allow user to change it
                Log.Info($"Start refreshing caches for cameras {cameraText}");
                Exception? exception = null;

                try
                {
                    // High priority caches complete before Normal ones start, so Normal caches can
                    // read values already refreshed.
                    await RefreshPriorityCachesAsync(cameras, RefreshPriority.High, includeManualCaches, ct);
                }
                catch (Exception ex) when (ex.IsNotFatal())
                {
                    // Device communication and disk errors are held back so Normal caches still
                    // refresh; any other error aborts at once.
                    if (ex is VapixException or DeviceDiskException)
                    {
                        exception = ex;
                    }
                    else
                    {
                        throw;
                    }
                }

                try
                {
                    await RefreshPriorityCachesAsync(cameras, RefreshPriority.Normal, includeManualCaches, ct);
                }
                catch (Exception ex) when (ex.IsNotFatal())
                {
                    // The first held error wins; a second device error is rethrown, since `&&`
                    // binds tighter than `or`, so the pattern applies only when no error is
                    // stored.
                    if (exception == null && ex is VapixException or DeviceDiskException)
                    {
                        exception = ex;
                    }
                    else
                    {
                        throw;
                    }
                }

                if (exception != null)
                {
                    // A device error from either stage surfaces only after both stages ran, and
                    // the completion log is then skipped.
                    throw exception;
                }
                // we don't want to decide if Debug or Info is more appropriate for dev user, so we will allow user to change it
                Log.Info($"Completed refreshing caches for cameras {cameraText}");
            });
        }
    }

    public void Initialize(IEnumerable<Camera> cameras)
    {
        Parameter.RequiresNotNull(cameras);

        if (!cameras.Any())
        {
            return;
        }

        foreach (ICachePlugin provider in cachePlugins)
        {
            provider.Initialize(cameras);
        }
    }

    public async Task RemoveAsync(IEnumerable<Camera> cameras)
    {
        using (await configurationLocker.LockAsync(cameras))
        {
            IReadOnlyCollection<Camera> currentCameras = cameraService.Cameras;
            foreach (Camera camera in cameras)
            {
                // A camera present again in the camera service was added while removal waited, so
                // its caches must stay.
                if (currentCameras.Contains(camera))
                {
                    Log.Debug($"Avoid removing cache for camera that has been added again: {camera}");
                    continue;
                }

                // we don't want to decide if Debug or Info is more appropriate for dev user, so we will allow user to change it
                Log.Info($"Start removing caches for camera {camera}");
                // Every plugin's removal runs at once and is awaited while the lock is held; each
                // still takes its own per-serial lock.
                await Task.WhenAll(cachePlugins.Select(provider => provider.RemoveAsync(camera)));
                // we don't want to decide if Debug or Info is more appropriate for dev user, so we will allow user to change it
                Log.Info($"Completed removing caches for camera {camera}");
            }
        }
    }

    private Task RefreshPriorityCachesAsync(IEnumerable<Camera> cameras, RefreshPriority priority,
        bool includeManualCaches, CancellationToken ct)
    {
        var selectedCachePlugins = cachePlugins.Where(cache => cache.RefreshPriority == priority);
        return Task.WhenAll(
            includeManualCaches
                ? ForceRefreshManualCaches(selectedCachePlugins, cameras, ct)
                : RefreshCaches(selectedCachePlugins, cameras, ct)); // select Prio caches
    }

    private static IEnumerable<Task> ForceRefreshManualCaches(
        IEnumerable<ICachePlugin> cachePlugins,
        IEnumerable<Camera> cameras,
        CancellationToken ct)
    {
        IEnumerable<IManuallyRefreshedCachePlugin> cachePluginsManualRefreshed =
            cachePlugins.OfType<IManuallyRefreshedCachePlugin>();

        // Plugins that are not manually refreshed get their normal refresh while manual ones are
        // forced, so a forced pass covers every plugin of the priority.
        IEnumerable<ICachePlugin> cachePluginsAutomatic = cachePlugins.Except(cachePluginsManualRefreshed);
        return cachePluginsManualRefreshed
            .Select(c => c.ForceRefreshAsync(cameras, ct))
            .Concat(cachePluginsAutomatic.Select(c => c.RefreshAsync(cameras, ct)));
    }

    private static IEnumerable<Task> RefreshCaches(
        IEnumerable<ICachePlugin> cachePlugins,
        IEnumerable<Camera> cameras,
        CancellationToken ct)
    {
        // Manual plugins here take an unforced refresh, which does nothing once they have
        // refreshed successfully.
        return cachePlugins.Select(c => c.RefreshAsync(cameras, ct));
    }
}
