/*
 * Caches the weekly record schedules of each device, keyed by serial number, and refreshes them
 * from the device through the manual refresh base class. GetSchedulesAsync reads the cached
 * schedules for a device and keeps only those referenced by the given action rules.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.Manual;
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Schedules.Cache.Private
{
    [SingleInstance]
    internal class ScheduleCache
        : ManuallyRefreshedDeviceCachePluginBase<ScheduleInfo>,
            IScheduleCache
    {
        private readonly IRecordScheduleService recordScheduleService;

        public ScheduleCache(
            ICameraService cameraService,
            ISimpleTaskCache<string> taskCache,
            IRecordScheduleService recordScheduleService)
            : base(cameraService, taskCache)
        {
            this.recordScheduleService = recordScheduleService;
        }

        /// <summary>
        /// This cache is refreshed with high priority.
        /// </summary>
        public override RefreshPriority RefreshPriority => RefreshPriority.High;

        protected override ScheduleInfo GetDefaultValue()
        {
            // The default is empty schedules, so filtering on a device with no cached data yields
            // an empty list.
            return ScheduleInfo.Empty;
        }

        protected override async Task<ScheduleInfo> RetrieveValueFromDeviceAsync(
            Device device,
            CancellationToken ct)
        {
            try
            {
                return new ScheduleInfo(await recordScheduleService.ListRecordSchedulesAsync(device, ct));
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Error retrieving schedules for {device}. {vapixException}.");

                // The serial number tells the base class which entry to set to its last cached
                // value or the default before null is returned.
                SetLastCachedValueOrDefault(device.SerialNumber);
            }

            return null;
        }

        public async Task<IReadOnlyList<WeeklySchedule>> GetSchedulesAsync(
            Device device,
            IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules)
        {
            device.RequiresNotNull(nameof(device));

            actionRules.RequiresNotNull(nameof(actionRules));

            // A schedule is kept when any rule lists its id. For example, rules naming {A} and {B,
            // C} against cached schedules A, B, D return A and B. No rules return an empty list.
            return (await GetCachedValueAsync(device.SerialNumber))
                .WeeklySchedules
                .Where(ws => actionRules.Any(ar => ar.ScheduleIds.Contains(ws.Id)))
                .ToList();
        }
    }
}
