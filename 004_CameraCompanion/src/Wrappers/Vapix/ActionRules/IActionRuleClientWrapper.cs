using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using Axis.Vapix.ActionRules.Events;
using Axis.Vapix.ActionRules.Schedules;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.ActionRules
{
    /// <summary>
    /// ActionRule HTTP client wrapper.
    /// </summary>
    public interface IActionRuleClientWrapper
    {
        /// <summary>
        /// Add an action rule.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="actionRule">Action rule to add.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task AddActionRuleAsync(Device device, ActionRule actionRule, CancellationToken ct);

        /// <summary>
        /// Remove an action rule.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="actionRule">Action rule to remove.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task RemoveActionRuleAsync(Device device, ActionRule actionRule, CancellationToken ct);

        /// <summary>
        /// List action rules.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Enumerable of <see cref="ActionRule"/>.</returns>
        Task<IReadOnlyCollection<ActionRule>> ListActionRulesAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Add a schedule.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="schedule">Schedule to add.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Created schedule id.</returns>
        Task<string> AddScheduleAsync(Device device, Schedule schedule, CancellationToken ct);

        /// <summary>
        /// Remove a schedule.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="scheduleId">Schedule to remove.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task RemoveScheduleAsync(Device device, string scheduleId, CancellationToken ct);

        /// <summary>
        /// List scheduleds.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Enumerable of <see cref="Schedule"/>.</returns>
        Task<IList<Schedule>> ListSchedulesAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Get list of descriptions for the events supported by a device.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Enumerable of <see cref="Topic"/>.</returns>
        Task<IList<Topic>> GetEventDescriptionsAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Get all action definitions supported by the device.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Enumerable of string</returns>
        Task<IList<string>> GetActionTemplateIdsAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Change the state of a virtual input port
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="virtualPort">Port to change state.</param>
        /// <param name="state">New state (true/false).</param>
        /// <param name="ct"></param>
        /// <returns></returns>
        Task ChangeVirtualInputStateAsync(Device device, uint virtualPort, bool state, CancellationToken ct);
    }
}
