// Stand-in for the maker's Axis.Vapix.ActionRules API: flashes the status LED for a fixed time when the
// rule triggers.
namespace Axis.Vapix.ActionRules.Actions.V1
{
    public class LedControl : Action
    {
        public const string TemplateId = "com.axis.action.fixed.ledcontrol";

        public LedControl(string name, string ledColor)
            : base(name)
        {
            LedColor = ledColor;
        }

        public string LedColor { get; }

        public override string Template => TemplateId;
    }
}
