// Stand-in for the maker's Axis.Vapix.ActionRules API: flashes the status LED for as long as the rule is
// active.
namespace Axis.Vapix.ActionRules.Actions.V2
{
    public class LedControlUnlimited : Action
    {
        public const string TemplateId = "com.axis.action.unlimited.ledcontrol";

        public LedControlUnlimited(string name, string ledColor)
            : base(name)
        {
            LedColor = ledColor;
        }

        public string LedColor { get; }

        public override string Template => TemplateId;
    }
}
