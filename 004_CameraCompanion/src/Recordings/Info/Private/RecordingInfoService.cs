/*
 * Builds the recording setup of a camera from the action rules on its device, one entry for motion
 * recording and one for continuous recording. For each kind it takes the rules and resolves the
 * stream profile name from the first rule. It looks that name up among the camera's cached stream
 * profiles, gets the weekly schedules those rules refer to, and optionally parses a recording
 * group id. A result is valid only when rules exist, a profile matched, and any recording group id
 * parses. Otherwise an InvalidRecordingInfo keeps whatever was found.
 */
using Axis.Core.Contracts;
using Axis.Vapix.ActionRules.Actions.V2;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Schedules.Cache;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Threading.Tasks;
using static CameraCompanion.Recordings.RecordingGroups.RecordingGroupId;

namespace CameraCompanion.Recordings.Info.Private
{
    internal class RecordingInfoService : IRecordingInfoService
    {
        /// <summary>
        /// Key read from the parsed stream options query string to get the profile name.
        /// </summary>
        private const string StreamProfile = "streamprofile";

        /// <summary>
        /// Action parameter whose value is a query string of stream options.
        /// </summary>
        private const string StreamOptions = "stream_options";

        private readonly ICameraService cameraService;

        private readonly IScheduleCache scheduleCache;

        private readonly IRecordActionRuleService recordActionRuleService;

        private readonly IStreamProfilesCache streamProfilesCache;

        private readonly IRecordActionRuleParser recordActionRuleParser;

        private readonly IDefaultStreamProfileService defaultStreamProfileService;

        private readonly IDeviceInfoCache deviceInfoCache;

        public RecordingInfoService(
            ICameraService cameraService,
            IScheduleCache scheduleCache,
            IRecordActionRuleService recordActionRuleService,
            IStreamProfilesCache streamProfilesCache,
            IRecordActionRuleParser recordActionRuleParser,
            IDefaultStreamProfileService defaultStreamProfileService,
            IDeviceInfoCache deviceInfoCache)
        {
            this.cameraService = cameraService;
            this.scheduleCache = scheduleCache;
            this.recordActionRuleService = recordActionRuleService;
            this.streamProfilesCache = streamProfilesCache;
            this.recordActionRuleParser = recordActionRuleParser;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.deviceInfoCache = deviceInfoCache;
        }

        public async Task<IReadOnlyList<IRecordingInfo>> GetRecordingInfoListAsync(CameraId cameraId)
        {
            // An unknown camera yields an empty list rather than the usual two entries.
            Camera camera = cameraService.TryGetCamera(cameraId);
            if (camera == null)
            {
                return new List<IRecordingInfo>();
            }

            // The profile list is fetched once and shared by both lookups below.
            IEnumerable<StreamProfile> streamProfiles = await streamProfilesCache.GetStreamProfilesAsync(cameraId);
            IRecordingInfo motionRecordingInfo = await GetMotionRecordingInfoAsync(camera, streamProfiles);
            IRecordingInfo continuousRecordingInfo = await GetContinuousRecordingInfoAsync(camera, streamProfiles);

            // For a known camera the list always has two entries: motion first, then continuous.
            return new List<IRecordingInfo>
            {
                motionRecordingInfo,
                continuousRecordingInfo,
            };
        }

        /// <summary>
        /// Produces the motion entry. Its recording type comes from the first motion rule only, and
        /// its recording group from the first action of the record-with-recording-group kind across
        /// all rules.
        /// </summary>
        private async Task<IRecordingInfo> GetMotionRecordingInfoAsync(
            Camera camera,
            IEnumerable<StreamProfile> streamProfiles)
        {
            IReadOnlyList<Axis.Vapix.ActionRules.ActionRule> motionActionRules =
                await recordActionRuleService.GetMotionActionRulesAsync(camera);

            string motionStreamName = await ExtractStreamProfileNameAsync(motionActionRules);
            // Names must match exactly. A null name from ExtractStreamProfileNameAsync normally
            // finds no profile, which makes the result invalid.
            StreamProfile motionStreamProfile = streamProfiles.FirstOrDefault(p => p.Name == motionStreamName);

            // Schedules are looked up only when rules exist. With no rules the cache is not
            // queried.
            IReadOnlyList<Schedules.WeeklySchedule> weeklySchedules =
                motionActionRules.Any() ?
                    (await scheduleCache.GetSchedulesAsync(camera.Device, motionActionRules))
                    : new List<Schedules.WeeklySchedule>();

            if (motionActionRules.Any() && motionStreamProfile != null)
            {
                // Only the first rule is passed to the parser, so later motion rules do not affect
                // the recording type.
                Axis.Vapix.ActionRules.ActionRule motionActionRule = motionActionRules.FirstOrDefault();
                RecordingType recordingType = recordActionRuleParser.GetMotionRecordingType(
                    new List<Axis.Vapix.ActionRules.ActionRule>
                    {
                        motionActionRule,
                    });

                var recordWithRecordingGroupCalls =
                    motionActionRules
                        .Select(ar => ar.Action)
                        .OfType<RecordWithRecordingGroup>()
                        .ToList();

                // Rules without any recording group action give a valid result with a null group
                // id.
                if (!recordWithRecordingGroupCalls.Any())
                {
                    return new ValidRecordingInfo(
                        camera.Id,
                        motionStreamProfile,
                        motionActionRules,
                        weeklySchedules,
                        RecordingInfoType.Motion,
                        recordingType,
                        recordingGroupId: null);
                }

                // Only the first group action's id is parsed. If that parse fails, control falls
                // through to the invalid result even though rules and a profile exist.
                if (TryParse(recordWithRecordingGroupCalls.First().RecordingGroupId, out var recordingGroupId))
                {
                    return new ValidRecordingInfo(
                        camera.Id,
                        motionStreamProfile,
                        motionActionRules,
                        weeklySchedules,
                        RecordingInfoType.Motion,
                        recordingType,
                        recordingGroupId);
                }
            }

            return new InvalidRecordingInfo(
                camera.Id,
                motionStreamProfile,
                motionActionRules,
                weeklySchedules,
                RecordingInfoType.Motion);
        }

        /// <summary>
        /// Same flow as the motion entry, except the recording type is always Continuous and no
        /// parser is consulted.
        /// </summary>
        private async Task<IRecordingInfo> GetContinuousRecordingInfoAsync(
            Camera camera,
            IEnumerable<StreamProfile> streamProfiles)
        {
            IReadOnlyList<Axis.Vapix.ActionRules.ActionRule> continuousActionRules =
                await recordActionRuleService.GetContinuousActionRulesAsync(camera);

            string continuousStreamName = await ExtractStreamProfileNameAsync(continuousActionRules);
            StreamProfile continuousStreamProfile =
                streamProfiles.FirstOrDefault(p => p.Name == continuousStreamName);

            IReadOnlyList<Schedules.WeeklySchedule> weeklySchedules =
                continuousActionRules.Any() ?
                    (await scheduleCache.GetSchedulesAsync(camera.Device, continuousActionRules))
                    : new List<Schedules.WeeklySchedule>();

            if (continuousActionRules.Any()
                && continuousStreamProfile != null)
            {
                var recordWithRecordingGroupCalls =
                    continuousActionRules
                        .Select(ar => ar.Action)
                        .OfType<RecordWithRecordingGroup>()
                        .ToList();

                if (!recordWithRecordingGroupCalls.Any())
                {
                    return new ValidRecordingInfo(
                        camera.Id,
                        continuousStreamProfile,
                        continuousActionRules,
                        weeklySchedules,
                        RecordingInfoType.Continuous,
                        RecordingType.Continuous,
                        recordingGroupId: null);
                }

                // As for motion: an unparsable group id on the first group action makes the
                // continuous entry invalid.
                if (TryParse(recordWithRecordingGroupCalls.First().RecordingGroupId, out var recordingGroupId))
                {
                    return new ValidRecordingInfo(
                        camera.Id,
                        continuousStreamProfile,
                        continuousActionRules,
                        weeklySchedules,
                        RecordingInfoType.Continuous,
                        RecordingType.Continuous,
                        recordingGroupId);
                }
            }

            // Reached when there are no rules, no matching profile, or a failed group id parse.
            return new InvalidRecordingInfo(
                camera.Id,
                continuousStreamProfile,
                continuousActionRules,
                weeklySchedules,
                RecordingInfoType.Continuous);
        }

        /// <summary>
        /// Resolves the profile name from the first rule only. Explicit stream options win.
        /// Otherwise a parsable recording group id picks a default high or low profile name for its
        /// device. If neither applies the result is null.
        /// </summary>
        private async Task<string> ExtractStreamProfileNameAsync(
            IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules)
        {
            Axis.Vapix.ActionRules.ActionRule actionRule =
                actionRules.FirstOrDefault();

            if (actionRule == null)
            {
                return null;
            }

            string actionOptions =
                actionRule
                    .Action
                    .Parameters[StreamOptions];

            // The options are read as a query string. For example, "streamprofile=HighRes&fps=15"
            // yields "HighRes". Options without that key yield null and do not fall back to the
            // group id.
            if (actionOptions != null)
            {
                return
                    HttpUtility
                        .ParseQueryString(actionOptions)
                        .Get(StreamProfile);
            }

            if (actionRule.Action is RecordWithRecordingGroup recordWithRecordingGroup
                && TryParse(recordWithRecordingGroup.RecordingGroupId, out var recordingGroupId))
            {
                // Device info is looked up by the serial number carried in the group id. Its
                // multi-port and multi-view flags are passed on to pick the default name.
                var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(recordingGroupId.SerialNumber);

                // A High quality group gets the default high profile name, and any other quality
                // gets the low one.
                if (recordingGroupId.Quality == StreamProfileQuality.High)
                {
                    return await defaultStreamProfileService.GetDefaultHighProfileNameAsync(
                        recordingGroupId.SerialNumber,
                        recordingGroupId.VideoSourceIndex,
                        deviceInfo.IsMultiplePortDevice,
                        deviceInfo.IsMultipleViewDevice);
                }

                return await defaultStreamProfileService.GetDefaultLowProfileNameAsync(
                    recordingGroupId.SerialNumber,
                    recordingGroupId.VideoSourceIndex,
                    deviceInfo.IsMultiplePortDevice,
                    deviceInfo.IsMultipleViewDevice);
            }

            return null;
        }
    }
}
