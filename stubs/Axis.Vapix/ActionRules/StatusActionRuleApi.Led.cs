// Stand-in for the maker's Axis.Vapix.ActionRules API: the status LED actions (flash red) of the
// "disk not available" status rule, one per LED template version.
namespace Axis.Vapix.ActionRules
{
    using Axis.Vapix.ActionRules.Actions;
    using Axis.Vapix.ActionRules.Actions.V1;
    using Axis.Vapix.ActionRules.Actions.V2;

    public static partial class StatusActionRuleApi
    {
        public static Action LedActionV1 { get; } = new LedControl("Flash status LED", "red");

        public static Action LedActionV2 { get; } = new LedControlUnlimited("Flash status LED", "red");
    }
}
