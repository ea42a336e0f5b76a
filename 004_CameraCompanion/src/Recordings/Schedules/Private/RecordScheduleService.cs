/*
 * Bridges the app's WeeklySchedule model and the schedules and action rules stored on a device,
 * working through the action-rule client wrapper. Adding turns a schedule's start and end offsets
 * into a weekly VEVENT text using the vevent converter. Listing parses each stored definition back
 * and quietly drops any entry that cannot become a window inside one day. Removal passes the id
 * straight through. A separate query collects the schedule ids used by enabled rules that belong
 * to other video sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules.Schedules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Wrappers.Vapix.ActionRules;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class RecordScheduleService : IRecordScheduleService
    {
        /// <summary>
        /// Anchor day for schedule times. Only the time of day of start and end matters, so both
        /// offsets are added to this fixed day before formatting.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1);

        private readonly IActionRuleClientWrapper actionRuleClientWrapper;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IRfc5545VeventConverter veventConverter;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;

        public RecordScheduleService(
            IActionRuleClientWrapper actionRuleClientWrapper,
            IRfc5545VeventConverter veventConverter,
            IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
            IDeviceInfoCache deviceInfoCache)
        {
            Parameter.RequiresNotNull(actionRuleClientWrapper);
            Parameter.RequiresNotNull(veventConverter);

            this.actionRuleClientWrapper = actionRuleClientWrapper;
            this.veventConverter = veventConverter;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.deviceInfoCache = deviceInfoCache;
        }

        public async Task<IList<WeeklySchedule>> ListRecordSchedulesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var result = await actionRuleClientWrapper.ListSchedulesAsync(device, ct);
            return HandleListSchedules(result);
        }

        public Task<string> AddRecordScheduleAsync(Device device, WeeklySchedule schedule)
        {
            // A StartTime of 08:00 and an EndTime of 17:00 become 08:00 and 17:00 on the anchor
            // day. The converter then writes them, with the weekly day rule, into one definition
            // string.
            var vevent = new Vevent(
                startTime: UnixEpoch.Add(schedule.StartTime),
                endTime: UnixEpoch.Add(schedule.EndTime),
                recurrence: new VeventWeeklyRecurrence(schedule.Days));
            var rfc5545 = veventConverter.BuildString(vevent);
            var telvonexSchedule = new Axis.Vapix.ActionRules.Schedules.Schedule(
                schedule.Id,
                schedule.Name,
                rfc5545);
            // The add and remove calls pass CancellationToken.None, so the caller cannot cancel
            // them.
            return actionRuleClientWrapper.AddScheduleAsync(device, telvonexSchedule, CancellationToken.None);
        }

        public async Task RemoveRecordScheduleAsync(Device device, string scheduleId)
        {
            await actionRuleClientWrapper.RemoveScheduleAsync(device, scheduleId, CancellationToken.None);
        }

        public async Task<IEnumerable<string>> GetOtherVideoSourcesActiveScheduleIdsAsync(Device onDevice, Camera camera, CancellationToken ct)
        {
            var actionRules = await actionRuleClientWrapper.ListActionRulesAsync(onDevice, ct);
            var deviceInfo = await this.deviceInfoCache.GetDeviceInfoAsync(camera.Device);

            // These are the three rule names this camera's own recording rules would carry. Any
            // rule with one of these names is excluded, so only rules of other sources remain.
            var excludedActionRuleNames = new[]
            {
                recordActionRuleNameBuilder.GetContinuousActionRuleName(camera.SerialNumber, camera.VideoSourceIndex, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice),
                recordActionRuleNameBuilder.GetMotionActionRuleName(camera.SerialNumber, camera.VideoSourceIndex, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice),
                recordActionRuleNameBuilder.GetLowActionRuleName(camera.SerialNumber, camera.VideoSourceIndex, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice)
            };

            // Keeps enabled rules that have at least one schedule and whose name matches none of
            // the excluded names. The query is deferred LINQ over the already fetched list, and it
            // can yield the same id more than once when several rules share a schedule.
            var scheduleIds = actionRules
                .Where(r => r.IsEnabled)
                .Where(r => r.ScheduleIds.Any())
                .Where(r => excludedActionRuleNames.All(n => n != r.Name))
                .SelectMany(r => r.ScheduleIds);

            return scheduleIds;
        }

        /// <summary>
        /// Converts device schedules to WeeklySchedule. Instead of throwing, it skips entries with
        /// a blank name or definition, unparseable definitions, no days, or times outside one day.
        /// </summary>
        private IList<WeeklySchedule> HandleListSchedules(IEnumerable<Axis.Vapix.ActionRules.Schedules.Schedule> result)
        {
            IList<WeeklySchedule> list = new List<WeeklySchedule>();
            foreach (var telvonexSchedule in result)
            {
                if (string.IsNullOrWhiteSpace(telvonexSchedule.Name) || string.IsNullOrWhiteSpace(telvonexSchedule.ScheduleDefinition))
                {
                    Log.Warn("Hiding schedule with no name or definition");
                    continue;
                }

                var vevent = this.veventConverter.TryParse(telvonexSchedule.ScheduleDefinition);
                if (vevent == null) continue;

                var startTime = vevent.StartTime.TimeOfDay;
                // The end is rebuilt as the start's time of day plus the event's duration. An
                // event from 22:00 to 02:00 the next day therefore yields 22:00 to 26:00, which
                // the range check below rejects.
                var endTime = startTime + vevent.EndTime.Subtract(vevent.StartTime);
                if (!vevent.Recurrence.Days.Any() || !IsStartAndEndTimeValid(startTime, endTime))
                    continue;

                var schedule = new WeeklySchedule(telvonexSchedule.Name, startTime, endTime, vevent.Recurrence.Days, telvonexSchedule.Id);
                list.Add(schedule);
            }

            return list;
        }

        /// <summary>
        /// Accepts a window inside one day: end strictly after start, start not negative, end at
        /// most 24:00. So 00:00 to 24:00 passes, and 09:00 to 09:00 fails.
        /// </summary>
        private static bool IsStartAndEndTimeValid(TimeSpan startTime, TimeSpan endTime)
        {
            return endTime > startTime && startTime >= TimeSpan.FromDays(0D) && endTime <= TimeSpan.FromDays(1D);
        }
    }
}
