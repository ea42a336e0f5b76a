// Stand-in for the maker's Axis.Vapix.ActionRules API: the template token of an action under the name the
// custom action parser reads (it holds "fixed" or "unlimited" for the two custom action kinds).
namespace Axis.Vapix.ActionRules.Actions
{
    public abstract partial class Action
    {
        public string TemplateType => Template;
    }
}
