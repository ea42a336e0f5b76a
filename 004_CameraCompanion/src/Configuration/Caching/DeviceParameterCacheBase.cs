/*
 * Fills a device cache, keyed by serial number, from parameter responses. The parser lists the
 * parameters to request and converts the returned collection into T. The result goes to CacheBase,
 * which expects the serial number to have been initialized or invalidated first.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace CameraCompanion.Configuration.Caching
{
    public abstract class DeviceParameterCacheBase<T> : DeviceCacheBase<T>, IDeviceParameterCache
    {
        private readonly IDeviceParameterParser<T> parameterParser;

        protected DeviceParameterCacheBase(IDeviceParameterParser<T> parameterParser, ITaskCache<string, T> taskCache) : base(taskCache)
        {
            this.parameterParser = parameterParser;
        }

        public IReadOnlyList<string> RequestParameters => parameterParser.RequestParameters;

        public void UpdateCachedValue(string serialNumber, NameValueCollection parameters)
        {
            parameters.RequiresNotNull(nameof(parameters));
            var cachedValue = parameterParser.ParseValue(parameters);
            // The call says base explicitly to reach the protected two-argument overload of
            // CacheBase, not this public overload.
            base.UpdateCachedValue(serialNumber, cachedValue);
        }
    }
}
