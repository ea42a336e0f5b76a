/*
 * Forwards action rule, schedule, event description, action template and virtual input requests
 * for a companion Device to a VAPIX action rule client. Each public method follows the same path:
 * it checks its reference arguments, turns the Device into a VAPIX device through the shared
 * converter, and then awaits the matching client call with the caller's cancellation token. The
 * conversion is repeated on every call, and nothing is cached between calls. The two dependencies
 * are set once in the constructor and are never reassigned.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.ActionRules;
using Axis.Vapix.ActionRules.Events;
using Axis.Vapix.ActionRules.Schedules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using JetBrains.Annotations;
using Common.Extensions;

namespace CameraCompanion.Wrappers.Vapix.ActionRules.Private
{
    internal class ActionRuleClientWrapper : IActionRuleClientWrapper
    {
        /// <summary>
        /// Receives the converted device on every call. Its results are returned unchanged, except
        /// in ListActionRulesAsync.
        /// </summary>
        private readonly IActionRuleClient actionRuleClient;
        /// <summary>
        /// Awaited at the start of every method. It is not given the cancellation token, so
        /// cancellation only reaches the client call that follows.
        /// </summary>
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public ActionRuleClientWrapper(
            IActionRuleClient actionRuleClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.actionRuleClient = actionRuleClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task AddActionRuleAsync(
            Device device, ActionRule actionRule, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(actionRule);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await actionRuleClient.AddActionRuleAsync(vapixDevice, actionRule, ct);
        }

        public async Task RemoveActionRuleAsync(
            Device device, ActionRule actionRule, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(actionRule);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await actionRuleClient.RemoveActionRuleAsync(vapixDevice, actionRule, ct);
        }

        [NotNull]
        public async Task<IReadOnlyCollection<ActionRule>> ListActionRulesAsync(
            Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var actionRules = await actionRuleClient.ListActionRulesAsync(vapixDevice, ct);
            // The rules go through the ToReadOnlyList extension so that callers get an
            // IReadOnlyCollection. The other list methods here return the client's IList as it is.
            return actionRules.ToReadOnlyList();
        }

        /// <summary>
        /// The string the client returns is handed back unchanged. RemoveScheduleAsync takes a
        /// schedule id string as its key.
        /// </summary>
        [NotNull]
        public async Task<string> AddScheduleAsync(
            Device device, Schedule schedule, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(schedule);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await actionRuleClient.AddScheduleAsync(vapixDevice, schedule, ct);
        }

        /// <summary>
        /// Only the device is checked here. The scheduleId goes to the client as given, whether it
        /// is null or empty.
        /// </summary>
        public async Task RemoveScheduleAsync(
            Device device, string scheduleId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await actionRuleClient.RemoveScheduleAsync(vapixDevice, scheduleId, ct);
        }

        /// <summary>
        /// NotNull and ItemNotNull are JetBrains annotations on the task and on its awaited result.
        /// The client's list is returned without further handling.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public async Task<IList<Schedule>> ListSchedulesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await actionRuleClient.ListSchedulesAsync(vapixDevice, ct);
        }

        /// <summary>
        /// Returns the client's Topic list unchanged, with one client request per call.
        /// </summary>
        [ItemNotNull]
        public async Task<IList<Topic>> GetEventDescriptionsAsync(
            Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await actionRuleClient.GetEventDescriptionsAsync(vapixDevice, ct);
        }

        /// <summary>
        /// Same shape as ListSchedulesAsync: the client's list of template id strings is returned
        /// as is.
        /// </summary>
        [ItemNotNull]
        public async Task<IList<string>> GetActionTemplateIdsAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await actionRuleClient.GetActionTemplateIdsAsync(vapixDevice, ct);
        }

        /// <summary>
        /// The virtualPort and state values are forwarded with no range check in this method.
        /// </summary>
        public async Task ChangeVirtualInputStateAsync(Device device, uint virtualPort, bool state, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await actionRuleClient.ChangeVirtualInputStateAsync(vapixDevice, virtualPort, state, ct);
        }
    }
}
