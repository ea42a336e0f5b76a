/*
 * Looks up a device's network share by serial number through the device-parameter cache base. The
 * base is given NetworkShareParser to read the parameters and an ITaskCache keyed by string.
 */
using System.Threading.Tasks;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares.Private
{
    [SingleInstance]
    internal class NetworkShareCache : DeviceParameterCacheBase<NetworkShareInfo>, INetworkShareCache
    {
        public NetworkShareCache(NetworkShareParser paramParser, ITaskCache<string, NetworkShareInfo> taskCache)
            : base(paramParser, taskCache)
        {
        }

        public Task<NetworkShareInfo> GetNetworkShareAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        protected override NetworkShareInfo GetDefaultValue()
        {
            // The default is null, the same value the parser gives for an incomplete share, so
            // callers of GetNetworkShareAsync must treat null as no share.
            return null;
        }
    }
}
