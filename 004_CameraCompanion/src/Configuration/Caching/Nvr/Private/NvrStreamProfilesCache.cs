/*
 * Caches the stream profiles of each NVR device by serial number, built on the shared NVR cache
 * base. GetAsync reads through GetCachedValueAsync, and this class supplies an empty-sequence
 * default and the fetch of profiles from the stream profile client wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Wrappers.Vapix.StreamProfiles;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal sealed class NvrStreamProfilesCache : NvrCacheBase<IEnumerable<StreamProfile>>, INvrStreamProfilesCache
    {
        private readonly IStreamProfileClientWrapper streamProfileClientWrapper;

        public NvrStreamProfilesCache(IStreamProfileClientWrapper streamProfileClientWrapper, INvrService nvrService, IDeviceSerialLocker deviceSerialLocker, ISimpleTaskCache<string> taskCache)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.streamProfileClientWrapper = streamProfileClientWrapper;
        }

        public Task<IEnumerable<StreamProfile>> GetAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        protected override IEnumerable<StreamProfile> GetDefaultValue()
        {
            // Enumerable.Empty returns one shared empty sequence, so this default allocates
            // nothing and is never null.
            return Enumerable.Empty<StreamProfile>();
        }

        protected override async Task<IEnumerable<StreamProfile>> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // A new, empty list of profile names is passed on every call. Which profiles come back
            // for an empty list is decided by the wrapper. The result is returned as the wrapper
            // gives it, without being copied into a list.
            return await streamProfileClientWrapper.GetStreamProfilesAsync(device, new List<string>(), ct);
        }
    }
}
