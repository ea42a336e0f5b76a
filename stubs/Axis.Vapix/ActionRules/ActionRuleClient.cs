// Stand-in for the maker's Axis.Vapix.ActionRules API: keeps the rules and schedules in the simulated
// device's state (a recording rule records from when it is added until it is removed, SimulatedRecordings).
// Reading needs an operator account, writing an admin account. A recorder answers a request it relays through its
// gateway with its own rules and schedules (SimulatedDevices.AuthorizeActionRules).
namespace Axis.Vapix.ActionRules
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.ActionRules.Actions.V1;
    using Axis.Vapix.ActionRules.Actions.V2;
    using Axis.Vapix.ActionRules.Events;
    using Axis.Vapix.ActionRules.Schedules;
    using Axis.Vapix.Recordings;
    using Axis.Vapix.Simulation;

    public class ActionRuleClient : IActionRuleClient
    {
        public Task AddActionRuleAsync(VapixDevice device, ActionRule actionRule, CancellationToken ct)
        {
            var simulated = SimulatedDevices.AuthorizeActionRules(device, UserGroup.Admin);
            var state = SimulatedActionRules.Of(simulated);
            lock (state.Sync)
            {
                if (actionRule.Action == null)
                {
                    throw new VapixProtocolException("The action rule has no action.");
                }

                var unknown = actionRule.ScheduleIds.FirstOrDefault(id => state.Schedules.All(s => s.Id != id));
                if (unknown != null)
                {
                    throw new VapixProtocolException($"Unknown schedule {unknown}.");
                }

                actionRule.Id = (state.NextId++).ToString(CultureInfo.InvariantCulture);
                state.Rules.Add(actionRule);
                SimulatedRecordings.RuleAdded(simulated, actionRule, simulated.UtcNow);
            }

            return Task.CompletedTask;
        }

        public Task RemoveActionRuleAsync(VapixDevice device, ActionRule actionRule, CancellationToken ct)
        {
            var simulated = SimulatedDevices.AuthorizeActionRules(device, UserGroup.Admin);
            var state = SimulatedActionRules.Of(simulated);
            lock (state.Sync)
            {
                var stored = state.Rules.FirstOrDefault(r => actionRule.Id != null ? r.Id == actionRule.Id : r.Name == actionRule.Name);
                if (stored == null)
                {
                    throw new VapixProtocolException($"No action rule {actionRule.Name}.");
                }

                state.Rules.Remove(stored);
                SimulatedRecordings.RuleRemoved(simulated, stored, simulated.UtcNow);
            }

            return Task.CompletedTask;
        }

        public Task<IList<ActionRule>> ListActionRulesAsync(VapixDevice device, CancellationToken ct)
        {
            var state = SimulatedActionRules.Of(SimulatedDevices.AuthorizeActionRules(device, UserGroup.Operator));
            lock (state.Sync)
            {
                return Task.FromResult<IList<ActionRule>>(state.Rules.ToList());
            }
        }

        public Task<string> AddScheduleAsync(VapixDevice device, Schedule schedule, CancellationToken ct)
        {
            var state = SimulatedActionRules.Of(SimulatedDevices.AuthorizeActionRules(device, UserGroup.Admin));
            lock (state.Sync)
            {
                var id = string.IsNullOrEmpty(schedule.Id) || state.Schedules.Any(s => s.Id == schedule.Id)
                    ? "S" + (state.NextId++).ToString(CultureInfo.InvariantCulture)
                    : schedule.Id;
                state.Schedules.Add(new Schedule(id, schedule.Name, schedule.ScheduleDefinition));
                return Task.FromResult(id);
            }
        }

        public Task RemoveScheduleAsync(VapixDevice device, string scheduleId, CancellationToken ct)
        {
            var state = SimulatedActionRules.Of(SimulatedDevices.AuthorizeActionRules(device, UserGroup.Admin));
            lock (state.Sync)
            {
                if (state.Schedules.RemoveAll(s => s.Id == scheduleId) == 0)
                {
                    throw new VapixProtocolException($"No schedule {scheduleId}.");
                }
            }

            return Task.CompletedTask;
        }

        public Task<IList<Schedule>> ListSchedulesAsync(VapixDevice device, CancellationToken ct)
        {
            var state = SimulatedActionRules.Of(SimulatedDevices.AuthorizeActionRules(device, UserGroup.Operator));
            lock (state.Sync)
            {
                return Task.FromResult<IList<Schedule>>(state.Schedules.ToList());
            }
        }

        /// <summary>The storage and motion topics every simulated device declares.</summary>
        public Task<IList<Topic>> GetEventDescriptionsAsync(VapixDevice device, CancellationToken ct)
        {
            SimulatedDevices.Authorize(device, UserGroup.Operator);
            IList<Topic> topics = new List<Topic>
            {
                new Topic(Namespace.Tns1, "Storage", new List<Topic>
                {
                    new Topic(Namespace.Tnsaxis, "Status", new List<Topic>
                    {
                        new Topic(Namespace.Tnsaxis, "Available"),
                        new Topic(Namespace.Tnsaxis, "Full"),
                        new Topic(Namespace.Tnsaxis, "Locked"),
                    }),
                }),
                new Topic(Namespace.Tnsaxis, "Storage", new List<Topic> { new Topic(Namespace.Tnsaxis, "Disruption") }),
                new Topic(Namespace.Tns1, "VideoAnalytics", new List<Topic> { new Topic(Namespace.Tnsaxis, "MotionDetection") }),
            };
            return Task.FromResult(topics);
        }

        /// <summary>Cameras record to their own disks; a recorder also records into recording groups.</summary>
        public Task<IList<string>> GetActionTemplateIdsAsync(VapixDevice device, CancellationToken ct)
        {
            var simulated = SimulatedDevices.AuthorizeActionRules(device, UserGroup.Operator);
            IList<string> templates = new List<string> { RecordToLocalStorage.TemplateId, RecordToLocalStorageUnlimited.TemplateId };
            if (string.Equals(simulated.ProductType, "Recorder", StringComparison.OrdinalIgnoreCase))
            {
                templates.Add(RecordWithRecordingGroup.TemplateId);
            }

            return Task.FromResult(templates);
        }

        public Task ChangeVirtualInputStateAsync(VapixDevice device, uint virtualPort, bool state, CancellationToken ct)
        {
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Operator);
            var rules = SimulatedActionRules.Of(simulated);
            bool changed;
            lock (rules.Sync)
            {
                rules.VirtualInputs.TryGetValue(virtualPort, out var old);
                changed = old != state;
                rules.VirtualInputs[virtualPort] = state;
            }

            // The device announces the input's new state.
            if (changed)
            {
                simulated.SendEvent("tns1:Device/tnsaxis:IO/VirtualInput", "port", virtualPort.ToString(System.Globalization.CultureInfo.InvariantCulture), "active", state ? "1" : "0");
            }

            return Task.CompletedTask;
        }
    }
}
