namespace CameraCompanion.Configuration.Caching.ForceCacheRefresh
{
    /// <summary>
    /// Marks a cache of recording state that IRecordingCachesRefresher refreshes by hand; each one
    /// also implements IManuallyRefreshedCachePlugin.
    /// </summary>
    public interface IRecordingCache
    {
    }
}
