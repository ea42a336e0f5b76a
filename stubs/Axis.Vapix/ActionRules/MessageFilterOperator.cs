// Stand-in for the maker's Axis.Vapix.ActionRules API: how two message filters are joined.
namespace Axis.Vapix.ActionRules
{
    public enum MessageFilterOperator
    {
        And,
        Or,
    }
}
