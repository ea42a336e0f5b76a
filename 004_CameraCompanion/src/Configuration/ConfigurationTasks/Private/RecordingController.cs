/*
 * Pauses and resumes a device's recordings by disabling and re-enabling the recording action rules
 * that were enabled on it. StopRecordingAsync reads the enabled rules, saves them per serial
 * number in cachedEnabledActionRules, disables them and then polls until no recording is active.
 * StartRecordingAsync re-enables the saved rules and forgets them. If re-enabling throws, the
 * rules move to failedStartActionRules so that TryRunFailedStartRecordingAsync can retry later.
 * HasStoppedRecordings and HasFailedStartRecording let callers ask which of the two states a
 * device is in.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Recordings;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.RecordedVideoProvider;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    [SingleInstance]
    internal class RecordingController : IRecordingController
    {
        /// <summary>
        /// Together with the delay below, this bounds the wait to five polls one second apart:
        /// about five seconds plus the time the queries take.
        /// </summary>
        private const int WaitForRecordingStoppedRetries = 5;
        private const int WaitForRecordingStoppedDelay = 1000;
        private readonly IActionRuleService actionRuleService;
        private readonly IRecordingService recordingService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        /// <summary>
        /// Enabled rules saved by StopRecordingAsync, keyed by serial number, until
        /// StartRecordingAsync restores them.
        /// </summary>
        private readonly ConcurrentDictionary<string, IEnumerable<ActionRule>> cachedEnabledActionRules = new ConcurrentDictionary<string, IEnumerable<ActionRule>>();
        /// <summary>
        /// Rules whose restore threw, kept until TryRunFailedStartRecordingAsync succeeds with
        /// them.
        /// </summary>
        private readonly ConcurrentDictionary<string, IEnumerable<ActionRule>> failedStartActionRules = new ConcurrentDictionary<string, IEnumerable<ActionRule>>();

        public RecordingController(IActionRuleService actionRuleService,
                                   IRecordingService recordingService,
                                   IRecordedVideoProviderService recordedVideoProviderService)
        {
            this.actionRuleService = actionRuleService;
            this.recordingService = recordingService;
            this.recordedVideoProviderService = recordedVideoProviderService;
        }

        public async Task StartRecordingAsync(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            Log.Info($"Starting recordings for device: {device}");
            try
            {
                // With no saved entry, for example after a stop that found no enabled rules, this
                // method does nothing.
                if (this.cachedEnabledActionRules.TryGetValue(device.SerialNumber, out IEnumerable<ActionRule> cachedEnabledRules))
                {
                    await this.EnableActionRulesAsync(device, cachedEnabledRules, CancellationToken.None);
                    // The entry is removed only after the update succeeds, so on failure it is
                    // still there for the catch block to move.
                    this.cachedEnabledActionRules.TryRemove(device.SerialNumber, out _);
                }
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                // Moving the entry makes HasStoppedRecordings false and HasFailedStartRecording
                // true. The exception is still rethrown to the caller.
                if (this.cachedEnabledActionRules.TryRemove(device.SerialNumber, out IEnumerable<ActionRule> failedStartActionRule))
                {
                    this.failedStartActionRules.AddOrUpdate(device.SerialNumber, failedStartActionRule);
                }

                throw;
            }
        }

        public bool HasStoppedRecordings(string serialNumber)
        {
            return this.cachedEnabledActionRules.ContainsKey(serialNumber);
        }

        public async Task<bool> StopRecordingAsync(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            Log.Info($"Stopping recordings for device: {device}");
            var enabledActionRules = await this.TryGetEnabledActionRulesAsync(device, CancellationToken.None);
            // Returning here saves nothing. A second stop call, which finds the rules already
            // disabled, therefore does not overwrite the first call's saved rules.
            if (!enabledActionRules.Any())
            {
                return true;
            }

            // The rules are saved before the disable call, so if disabling throws,
            // StartRecordingAsync can still restore them.
            this.cachedEnabledActionRules.AddOrUpdate(device.SerialNumber, enabledActionRules);
            await this.DisableActionRulesAsync(device, enabledActionRules, CancellationToken.None);

            // False means the rules were disabled and saved but a recording was still active after
            // all retries. The saved entry remains in both cases.
            if (await this.WaitForRecordingToStopAsync(device))
            {
                return true;
            }

            return false;
        }

        public bool HasFailedStartRecording(string serialNumber) => this.failedStartActionRules.ContainsKey(serialNumber);

        public async Task TryRunFailedStartRecordingAsync(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            if (this.failedStartActionRules.TryGetValue(device.SerialNumber, out IEnumerable<ActionRule> failedActionRules))
            {
                await this.EnableActionRulesAsync(device, failedActionRules, CancellationToken.None);
                this.failedStartActionRules.TryRemove(device.SerialNumber, out _);
            }
        }

        private async Task<bool> WaitForRecordingToStopAsync(Device device)
        {
            var retries = 0;
            // For example, if a recording is active on every poll, the loop queries five times and
            // waits 1000 ms after each query, then logs a warning and returns false.
            while (retries < WaitForRecordingStoppedRetries)
            {
                var recordings = await this.recordingService.GetActiveRecordingsAsync(device, CancellationToken.None);
                var anyActiveRecording = recordings.Any(r => r.Status == RecordingStatus.Recording);
                if (!anyActiveRecording)
                {
                    return true;
                }

                await Task.Delay(WaitForRecordingStoppedDelay);
                retries++;
            }

            Log.Warn($"Timeout waiting for recording to stop for {device}.");

            return false;
        }

        private async Task<IEnumerable<ActionRule>> TryGetEnabledActionRulesAsync(Device device, CancellationToken ct)
        {
            // Rules are listed against the device returned by the recorded video provider service,
            // while the serial number comes from the caller's device.
            Device updatedDevice = this.recordedVideoProviderService.GetDevice(device.SerialNumber);
            try
            {
                var actionRules = await this.actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(updatedDevice, device.SerialNumber, ct);
                // Where is lazy, so the returned sequence filters the fetched rules again each
                // time it is enumerated.
                return actionRules.Where(actionRule => actionRule.IsEnabled);
            }
            catch (Cameras.CameraRemovedException e)
            {
                // Only CameraRemovedException is absorbed. It yields an empty list, which
                // StopRecordingAsync treats as nothing to stop. Other exceptions propagate.
                Log.Warn($"Failed to get action rules for {device}. {e}.");
            }

            return new List<ActionRule>();
        }

        private Task EnableActionRulesAsync(Device device, IEnumerable<ActionRule> actionRules, CancellationToken ct)
            => this.actionRuleService.UpdateActionRulesAsync(device, actionRules, ct);

        /// <summary>
        /// Disabling uses the same update call as enabling, passing each rule through With(enabled:
        /// false).
        /// </summary>
        private Task DisableActionRulesAsync(Device device, IEnumerable<ActionRule> enabledActionRules, CancellationToken ct)
            => this.actionRuleService.UpdateActionRulesAsync(device, enabledActionRules.Select(actionRule => actionRule.With(enabled: false)), ct);
    }
}
