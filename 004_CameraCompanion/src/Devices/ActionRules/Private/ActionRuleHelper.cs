/*
 * Answers feature questions about a camera by combining its recording action rules, its available
 * resolutions and its place among the video sources of its device. Every answer is computed fresh
 * from the services on each call; nothing is cached here.
 */
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;
using System.Threading;
using Axis.Vapix;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Devices.ActionRules.Private
{
    internal class ActionRuleHelper : IActionRuleHelper
    {
        private readonly IResolutionsService resolutionsService;
        private readonly IRecordActionRuleService recordActionRuleService;

        public ActionRuleHelper(IResolutionsService resolutionsService, IRecordActionRuleService recordActionRuleService)
        {
            this.resolutionsService = resolutionsService;
            this.recordActionRuleService = recordActionRuleService;
        }

        public async Task<bool> HasLowActionRuleAsync(Camera camera)
        {
            // Counts any low rule, enabled or not.
            var lowactionRules = await recordActionRuleService.GetLowActionRulesAsync(camera);
            return lowactionRules.Any();
        }

        public async Task<bool> IsMotionEnabledAndNotContinuousAsync(Camera camera)
        {
            var motionRecordActionRules = await recordActionRuleService.GetMotionActionRulesAsync(camera);
            var continuousRecordActionRules = await recordActionRuleService.GetContinuousActionRulesAsync(camera);

            // True only when at least one motion rule is enabled and no continuous rule is; with
            // no motion rules at all, the result is false.
            return motionRecordActionRules.Any(m => m.IsEnabled) && !continuousRecordActionRules.Any(c => c.IsEnabled);
        }

        public async Task<bool> IsMultiStreamingSupportedAsync(VapixCamera camera)
        {
            // Resolutions are always fetched, with no cancellation, even when the view check below
            // would already give false.
            var resolutions = await resolutionsService.GetResolutionsAsync(camera, CancellationToken.None);
            var hasHighEnoughResolution = resolutions.Any(resolution => resolution.IsHighEnoughForMultistream);

            return hasHighEnoughResolution && IsMultiPortOrFirstCamera(camera);
        }

        public bool IsMultiPortOrFirstCamera(VapixCamera camera)
        {
            // Example: a view with index 2 on a multiple view device gives false; any single view
            // camera gives true whatever its index.
            return camera.VideoSourceIndex == 0 || !camera.IsMultipleViewDevice;
        }
    }
}
