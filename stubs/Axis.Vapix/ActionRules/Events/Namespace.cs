// Stand-in for the maker's Axis.Vapix.ActionRules API: the namespaces of event topics.
namespace Axis.Vapix.ActionRules.Events
{
    public enum Namespace
    {
        None,
        Tns1,
        Tnsaxis,
    }
}
