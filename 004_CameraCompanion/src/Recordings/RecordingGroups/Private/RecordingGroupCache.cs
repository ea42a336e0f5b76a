/*
 * Caches each device's recording-group list, keyed by the device serial number, through the
 * NvrCacheBase machinery. RetrieveCacheValueAsync supplies a device's list, or an empty one when
 * the device lacks the recording-group API. GetAsync returns that cached list whole or filtered to
 * one camera. GetRetentionTimeInDaysAsync builds on the filtered list and converts its first
 * group's retention from hours to days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching.Nvr.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Wrappers.Vapix.RecordingGroups;
using Common.Extensions;
using Axis.Vapix.Recordings.RecordingGroups;

namespace CameraCompanion.Recordings.RecordingGroups.Private
{
    [SingleInstance]
    internal sealed class RecordingGroupCache : NvrCacheBase<IReadOnlyList<RecordingGroup>>, IRecordingGroupCache
    {
        /// <summary>
        /// Divisor that turns a group's RetentionTime into whole days.
        /// </summary>
        private const int HoursPerDay = 24;

        private readonly IRecordingGroupClientWrapper recordingGroupClientWrapper;
        private readonly IApiService apiService;

        public RecordingGroupCache(
            INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache,
            IRecordingGroupClientWrapper recordingGroupClientWrapper,
            IApiService apiService)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.recordingGroupClientWrapper = recordingGroupClientWrapper;
            this.apiService = apiService;
        }

        public async Task<IReadOnlyList<RecordingGroup>> GetAsync(Device onDevice)
        {
            Parameter.RequiresNotNull(onDevice, nameof(onDevice));

            return await GetCachedValueAsync(onDevice.SerialNumber);
        }

        public async Task<IReadOnlyList<RecordingGroup>> GetAsync(Device onDevice, Camera camera)
        {
            Parameter.RequiresNotNull(onDevice, nameof(onDevice));
            Parameter.RequiresNotNull(camera, nameof(camera));

            var items = await GetCachedValueAsync(onDevice.SerialNumber);

            // Groups whose Id fails RecordingGroupId.TryParse, for example from a wrong part count
            // or an unknown prefix, are dropped silently. The match uses only serial number and
            // video source index, so a camera's groups of every quality and mode are kept.
            return items.Where(
                    rg =>
                    {
                        // There will almost always only be one id parsed per item provided by device.
                        return RecordingGroupId.TryParse(rg.Id, out var id) && id.IsIdForCamera(camera);
                    })
                .ToReadOnlyList();
        }

        public async Task<int> GetRetentionTimeInDaysAsync(Device onDevice, Camera camera)
        {
            Parameter.RequiresNotNull(onDevice, nameof(onDevice));
            Parameter.RequiresNotNull(camera, nameof(camera));

            // The device list's order decides which group is used. The int division truncates, so
            // 36 hours gives 1 day and 168 gives 7. With no matching group the result is 30.
            var group = (await GetAsync(onDevice, camera)).FirstOrDefault();

            /* We will never know what the device is using as the expiration time (in days) for the record groups if they haven't been set.
             * The device default is 30 days and we're going to assume that's what it uses if it hasn't been set on the device.
             */
            var retentionTimeInDays = group?.RetentionTime / HoursPerDay ?? 30;
            return retentionTimeInDays;
        }

        /// <summary>
        /// Also returned when the recording-group API is missing, so callers get an empty list
        /// rather than null.
        /// </summary>
        protected override IReadOnlyList<RecordingGroup> GetDefaultValue()
        {
            return Enumerable.Empty<RecordingGroup>().ToReadOnlyList();
        }

        protected override async Task<IReadOnlyList<RecordingGroup>> RetrieveCacheValueAsync(
            Device device,
            System.Threading.CancellationToken ct)
        {
            // Checking availability first avoids calling the recording-group client on devices
            // that lack that API.
            if (await apiService.IsApiAvailableAsync(device, "recording-group", ct))
            {
                return (await recordingGroupClientWrapper.ListRecordingGroupsAsync(device, ct)).ToReadOnlyList();
            }

            return GetDefaultValue();
        }
    }
}
