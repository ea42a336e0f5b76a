// Stand-in for the maker's Axis.Vapix.ActionRules API: builds XPath message filters on the simple items
// of an event, such as boolean(//SimpleItem[@Name="disk_id" and @Value="SD_DISK"]).
namespace Axis.Vapix.ActionRules
{
    public static class MessageFilter
    {
        public static string Create(string name, string value) => $"boolean(//SimpleItem[@Name=\"{name}\" and @Value=\"{value}\"])";

        public static string Combine(string left, MessageFilterOperator filterOperator, string right)
            => $"{left} {(filterOperator == MessageFilterOperator.And ? "and" : "or")} {right}";
    }
}
