// Stand-in for the maker's Axis.Vapix.ActionRules API: a copy of an action rule with some values changed.
namespace Axis.Vapix.ActionRules
{
    public partial class ActionRule
    {
        public ActionRule With(bool? enabled = null)
            => new ActionRule(Name, enabled ?? IsEnabled, Action, FailoverAction, ActivationTimeout, StartEventDescription, ConditionDescriptions, ScheduleIds) { Id = Id };
    }
}
