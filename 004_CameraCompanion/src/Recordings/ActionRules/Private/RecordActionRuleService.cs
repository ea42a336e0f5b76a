/*
 * Collects the action rules that belong to one camera. Each public method reads the camera's
 * device info and asks the filterer for an exact-name predicate of one kind (recording,
 * continuous, motion or low). The predicate is built from the serial number, video source index
 * and port and view flags, then handed to GetActionRulesInternalAsync. That method filters the
 * camera's own cached rules and, unless the camera is reached through a tunnel, also the cached
 * rules of every NVR device, appending them in that order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Nvr;
using Common.Extensions;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class RecordActionRuleService : IRecordActionRuleService
    {
        private readonly IActionRuleCache actionRuleCache;
        private readonly IActionRuleFilterer actionRuleFilterer;
        private readonly INvrService nvrService;
        private readonly INvrActionRuleCache nvrActionRuleCache;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public RecordActionRuleService(
            IActionRuleCache actionRuleCache, 
            IActionRuleFilterer actionRuleFilterer,
            INvrService nvrService,
            INvrActionRuleCache nvrActionRuleCache,
            IDeviceInfoCache deviceInfoCache,
            IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.actionRuleCache = actionRuleCache;
            this.actionRuleFilterer = actionRuleFilterer;
            this.nvrService = nvrService;
            this.nvrActionRuleCache = nvrActionRuleCache;
            this.deviceInfoCache = deviceInfoCache;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        /// <summary>
        /// Uses the combined predicate, so low, motion and continuous rules are all returned
        /// together.
        /// </summary>
        public async Task<IReadOnlyList<ActionRule>> GetActionRulesAsync(Camera camera)
        {
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);

            return await GetActionRulesInternalAsync(camera, 
                actionRuleFilterer.IsRecordingRule(camera.SerialNumber, camera.VideoSourceIndex, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice));
        }

        public async Task<IReadOnlyList<ActionRule>> GetContinuousActionRulesAsync(Camera camera)
        {
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);

            return await GetActionRulesInternalAsync(camera, 
                actionRuleFilterer.IsContinuous(camera.SerialNumber, camera.VideoSourceIndex, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice));
        }

        public async Task<IReadOnlyList<ActionRule>> GetMotionActionRulesAsync(Camera camera)
        {
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);

            return await GetActionRulesInternalAsync(camera,
                actionRuleFilterer.IsMotion(camera.SerialNumber, camera.VideoSourceIndex, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice));
        }

        public async Task<IReadOnlyList<ActionRule>> GetLowActionRulesAsync(Camera camera)
        {
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);

            return await GetActionRulesInternalAsync(camera,
                actionRuleFilterer.IsLow(camera.SerialNumber, camera.VideoSourceIndex, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice));
        }

        /// <summary>
        /// The same camera-specific predicate is applied to the NVR caches, so only NVR rules named
        /// exactly for this camera and source are picked up. Results are concatenated without
        /// removing duplicates, and an empty list is returned when nothing matches.
        /// </summary>
        private async Task<IReadOnlyList<ActionRule>> GetActionRulesInternalAsync(Camera camera, 
            System.Func<ActionRule, bool> predicate)
        {
            var allActionRules = new List<ActionRule>();
            
            var cameraActionRules = 
                (await actionRuleCache.GetActionRulesAsync(camera.SerialNumber)).Where(predicate).ToList();
            if (cameraActionRules.Any())
            {
                allActionRules.AddRange(cameraActionRules);
            }
            // The tunnel check runs after the camera rules are gathered; for a tunnelled camera
            // those rules are the whole result and the NVR caches are never read.
            if (await IsTunnelDeviceAsync(camera.Device))
            {
                return allActionRules.ToReadOnlyList();
            }
            // NVR devices are visited one at a time, in the order nvrService.Devices yields them,
            // and each cache read is awaited before the next starts.
            foreach (var device in nvrService.Devices)
            {
                var nvrActionRules = (await nvrActionRuleCache.GetAsync(device.SerialNumber)).Where(predicate).ToList();
                if (nvrActionRules.Any())
                {
                    allActionRules.AddRange(nvrActionRules);
                }
            }
            return allActionRules.ToReadOnlyList();
        }

        private async Task<bool> IsTunnelDeviceAsync(Device device)
        {
            // A non-null Tunnel in the camera's cached connection info is what marks it as a
            // tunnel device.
            return (await deviceConnectionInfoCache.GetAsync(device)).Tunnel != null;
        }
    }
}
