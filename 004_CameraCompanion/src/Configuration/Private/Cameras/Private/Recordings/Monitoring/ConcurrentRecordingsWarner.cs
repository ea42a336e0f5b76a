/*
 * Shows an information box when a user-enabled recording would exceed the concurrent recording
 * limit of a device. The caller passes in active recording counts, and the device info picks the
 * check. Multi-view devices add the count of enabled motion and continuous action rules on the
 * device whose names match none of the rule names built for its cameras. Multi-port devices warn
 * when a single camera has both recording types on. That second warning is shown at most once per
 * instance, guarded by a lock.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using Axis.UI.Mvvm;
using Axis.Vapix.ActionRules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings.Monitoring
{
    /// <summary>
    /// A single shared instance makes the once-only flag hold across all cameras.
    /// </summary>
    [SingleInstance]
    internal class ConcurrentRecordingsWarner : IConcurrentRecordingsWarner
    {
        /// <summary>
        /// Limit used by both checks: multi-view warns above it, multi-port warns at it.
        /// </summary>
        private const int MaxAllowedConcurrentRecordings = 2;
        private readonly ICameraService cameraService;
        private readonly IActionRuleCache actionRuleCache;
        private readonly IActionRuleFilterer actionRuleFilterer;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly IViewService viewService;
        private readonly IDeviceInfoCache deviceInfoCache;
        /// <summary>
        /// Set the first time the multi-port warning is shown; it is never reset.
        /// </summary>
        private bool hasShownContinuousAndMotionWarningDialog = false;
        private readonly object locker = new object();

        public ConcurrentRecordingsWarner(ICameraService cameraService, IDeviceInfoCache deviceInfoCache, IActionRuleCache actionRuleCache, IActionRuleFilterer actionRuleFilterer, IRecordActionRuleNameBuilder recordActionRuleNameBuilder, IViewService viewService)
        {
            this.cameraService = cameraService;
            this.actionRuleCache = actionRuleCache;
            this.actionRuleFilterer = actionRuleFilterer;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.viewService = viewService;
            this.deviceInfoCache = deviceInfoCache;
        }

        /// <summary>
        /// Does nothing if the camera is unknown, or if its device is neither multi-view nor
        /// multi-port. Multi-view is checked first, so a device reporting both goes down the
        /// multi-view path.
        /// </summary>
        public async Task WarnOnTooManyConcurrentRecordingsAsync(CameraId cameraId, uint activeRecordingsDevice, uint activeRecordingsCamera)
        {
            if (cameraService.TryGetCamera(cameraId, out var camera))
            {
                var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.SerialNumber);
                if (deviceInfo.IsMultipleViewDevice)
                {
                    await WarnOnTooManyConcurrentRecordingsOnMultiDeviceAsync(camera.SerialNumber, activeRecordingsDevice);
                }
                else if (deviceInfo.IsMultiplePortDevice)
                {
                    WarnOnContinuousAndMotionRecordings(activeRecordingsCamera);
                }
            }
        }

        /// <summary>
        /// Example: 2 active recordings counted for the device plus 1 enabled rule not built for
        /// its cameras gives 3, which is more than 2, so the message is shown.
        /// </summary>
        private async Task WarnOnTooManyConcurrentRecordingsOnMultiDeviceAsync(string serialNumber, uint activeRecordings)
        {
            var enabledRecordingRules = await GetEnabledRecordingActionRulesAsync(serialNumber);
            // Only rules that do not match any name built for the device's cameras are added, so
            // rules already reflected in activeRecordings are not counted twice.
            var numberOfEnabledRecordingsOutsideCam = GetNumberOfActiveRecordingsInSite(serialNumber, enabledRecordingRules);
            var numberOfEnabledRecordings = activeRecordings + numberOfEnabledRecordingsOutsideCam;
            if (numberOfEnabledRecordings > MaxAllowedConcurrentRecordings)
            {
                var message = GetMultiViewConcurrentRecordingWarningMessage(numberOfEnabledRecordings, numberOfEnabledRecordingsOutsideCam);
                viewService.ShowMessageBox(message, Resources.CameraSettingsControlViewModel_WarnOnTooManyConcurrentRecordingsTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void WarnOnContinuousAndMotionRecordings(uint activeRecordings)
        {
            lock (locker)
            {
                // Example: a camera with both continuous and motion on passes 2, which is not
                // below 2, so the box is shown once; a count of 0 or 1 returns here.
                if (activeRecordings < MaxAllowedConcurrentRecordings || hasShownContinuousAndMotionWarningDialog)
                {
                    return;
                }
                // The flag is set inside the lock, but the box is shown outside it so the lock is
                // not held while a modal dialog is open.
                hasShownContinuousAndMotionWarningDialog = true;

            }

            viewService.ShowMessageBox(Resources.CameraSettingsControlViewModel_WarnOnBothContinousAndMotionRecordings, Resources.CameraSettingsControlViewModel_WarnOnBothContinousAndMotionRecordingsTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Gathers the device's motion and continuous rules, keeps the enabled ones and removes
        /// duplicates by name, so a rule caught by both filters counts once.
        /// </summary>
        private async Task<IEnumerable<ActionRule>> GetEnabledRecordingActionRulesAsync(string serialNumber)
        {
            var deviceActionRules = await actionRuleCache.GetActionRulesAsync(serialNumber);
            return actionRuleFilterer
                .FilterOnMotionActionRules(serialNumber, deviceActionRules)
                .Concat(actionRuleFilterer.FilterOnContinuousActionRules(serialNumber, deviceActionRules))
                .Where(ar => ar.IsEnabled)
                .Distinct((a1, a2) => a1.Name == a2.Name)
                .ToList();
        }

        /// <summary>
        /// Collects the continuous and motion rule names built for every camera of the device, then
        /// counts the enabled rule names left over. Except also drops repeated names, so each
        /// leftover name counts once.
        /// </summary>
        private uint GetNumberOfActiveRecordingsInSite(string serialNumber, IEnumerable<ActionRule> enabledRecordingRules)
        {
            var allCamerasForDevice = cameraService.GetCamerasForDevice(serialNumber);
            var allRecordingRuleNamesForDevice = new List<string>();
            foreach (var camera in allCamerasForDevice)
            {
                allRecordingRuleNamesForDevice.AddRange(GetActionRuleNamesForMultiViewCamera(camera));
            }

            var enabledRecordingRuleNames = enabledRecordingRules.Select(ar => ar.Name);
            return (uint)enabledRecordingRuleNames.Except(allRecordingRuleNamesForDevice).Count();
        }

        /// <returns>An list containing first the continuous rule name and then the motion rule name</returns>
        private IEnumerable<string> GetActionRuleNamesForMultiViewCamera(Camera camera)
        {
            // Both names are built from the device serial number and the camera's video source
            // index, so each camera of the device yields its own pair.
            var continuousRuleName = recordActionRuleNameBuilder.GetContinuousActionRuleName(camera.Device.SerialNumber, camera.VideoSourceIndex, false, true);
            var motionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera.Device.SerialNumber, camera.VideoSourceIndex, false, true);
            return new List<string>() { continuousRuleName, motionRuleName };
        }

        /// <summary>
        /// Builds the message from resource strings: the total count, then the count of rules
        /// outside the cameras only when that count is non-zero, then the closing warning text.
        /// </summary>
        private static string GetMultiViewConcurrentRecordingWarningMessage(uint numberOfEnabledRecordings, uint recordingsOutsideSite)
        {
            var message = Resources.CameraSettingsControlViewModel_ConcurrentRecordingsCount.FormatUI(numberOfEnabledRecordings);
            if (recordingsOutsideSite > 0)
            {
                message += Resources.CameraSettingsControlViewModel_ConcurrentRecordingsOutsideSiteCount.FormatUI(recordingsOutsideSite);
            }
            message += Resources.CameraSettingsControlViewModel_WarnOnTooManyConcurrentRecordings.FormatUI();
            return message;
        }
    }
}
