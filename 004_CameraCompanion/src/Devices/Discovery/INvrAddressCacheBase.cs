using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Configuration.Caching;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.NvrAddressCacheBase"/> that its callers use.
    /// </summary>
    public interface INvrAddressCacheBase
    {
        void UpdateCache(string key, string value);

        void UpdateCache(DiscoveredDevice device);

        void RemoveCachedValue(string key);
    }
}
