namespace CameraCompanion.Configuration.Caching.ForceCacheRefresh
{
    /// <summary>
    /// Marks a cache of recording state (schedules, recording status) that IRecordingCachesRefresher
    /// refreshes on demand; each one is also an IManuallyRefreshedCachePlugin.
    /// </summary>
    public interface IRecordingCache
    {
    }
}
