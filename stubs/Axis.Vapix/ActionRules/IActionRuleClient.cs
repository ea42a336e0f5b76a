// Stand-in for the maker's Axis.Vapix.ActionRules API: the action rule service of a device.
namespace Axis.Vapix.ActionRules
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.ActionRules.Events;
    using Axis.Vapix.ActionRules.Schedules;

    public interface IActionRuleClient
    {
        Task AddActionRuleAsync(VapixDevice device, ActionRule actionRule, CancellationToken ct);

        Task RemoveActionRuleAsync(VapixDevice device, ActionRule actionRule, CancellationToken ct);

        Task<IList<ActionRule>> ListActionRulesAsync(VapixDevice device, CancellationToken ct);

        Task<string> AddScheduleAsync(VapixDevice device, Schedule schedule, CancellationToken ct);

        Task RemoveScheduleAsync(VapixDevice device, string scheduleId, CancellationToken ct);

        Task<IList<Schedule>> ListSchedulesAsync(VapixDevice device, CancellationToken ct);

        Task<IList<Topic>> GetEventDescriptionsAsync(VapixDevice device, CancellationToken ct);

        Task<IList<string>> GetActionTemplateIdsAsync(VapixDevice device, CancellationToken ct);

        Task ChangeVirtualInputStateAsync(VapixDevice device, uint virtualPort, bool state, CancellationToken ct);
    }
}
