/*
 * Returns read-only weekly schedules for a device from its action rules, and also takes on the
 * recording-cache and manually refreshed cache plugin contracts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Configuration.Caching.ForceCacheRefresh;
using CameraCompanion.Configuration.Caching.Manual;
using CameraCompanion.Devices;

namespace CameraCompanion.Recordings.Schedules.Cache;

public interface IScheduleCache :  IRecordingCache, IManuallyRefreshedCachePlugin
{
    Task<IReadOnlyList<WeeklySchedule>> GetSchedulesAsync(Device device, IEnumerable<ActionRule> actionRule);
}
