using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Cameras.Rotation.Private
{
    /// <summary>
    /// One shared instance; filled with the other device parameter caches when the cache service
    /// refreshes a device, so the rotate commands can ask without waiting on the device.
    /// </summary>
    [SingleInstance]
    internal class RotationSupportCache : DeviceParameterCacheBase<bool>, IRotationSupportCache
    {
        public RotationSupportCache(ITaskCache<string, bool> taskCache)
            : base(new RotationSupportParser(), taskCache)
        {
        }

        public Task<bool> HasRotationSupportAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        protected override bool GetDefaultValue()
        {
            // Unknown or unreadable means no rotation, so the commands stay disabled.
            return false;
        }
    }
}
