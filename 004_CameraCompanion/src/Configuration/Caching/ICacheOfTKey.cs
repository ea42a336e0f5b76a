/*
 * Generalises cache control to any key type. It adds initialisation and a reset to the last cached
 * value or the default.
 */
namespace CameraCompanion.Configuration.Caching
{
    public interface ICache<in TKey>
    {
        void RemoveCachedValue(TKey key);

        void SetLastCachedValueOrDefault(TKey key);

        void InitializeCachedValue(TKey key);

        void InvalidateCachedValue(TKey key);
    }
}
