// Stand-in for the maker's Axis.Vapix.ActionRules API: one action rule of a device (an action run while
// its start event and conditions hold, optionally limited to schedules).
namespace Axis.Vapix.ActionRules
{
    using System.Collections.Generic;
    using Axis.Vapix.ActionRules.Events;
    using Newtonsoft.Json;
    using Action = Axis.Vapix.ActionRules.Actions.Action;

    public partial class ActionRule
    {
        public ActionRule(
            string name,
            bool isEnabled,
            Action action,
            Action failoverAction = null,
            int? activationTimeout = null,
            EventDescription startEventDescription = null,
            IList<EventDescription> conditions = null,
            IList<string> scheduleIds = null)
        {
            Name = name;
            IsEnabled = isEnabled;
            Action = action;
            FailoverAction = failoverAction;
            ActivationTimeout = activationTimeout;
            StartEventDescription = startEventDescription;
            ConditionDescriptions = conditions ?? new List<EventDescription>();
            ScheduleIds = scheduleIds ?? new List<string>();
        }

        /// <summary>The id the device gave the rule; null until the rule was added or listed.</summary>
        [JsonProperty]
        public string Id { get; internal set; }

        public string Name { get; }

        public bool IsEnabled { get; }

        public Action Action { get; }

        public Action FailoverAction { get; }

        public int? ActivationTimeout { get; }

        public EventDescription StartEventDescription { get; }

        public IList<EventDescription> ConditionDescriptions { get; }

        public IList<string> ScheduleIds { get; }

        public override string ToString() => Name;
    }
}
