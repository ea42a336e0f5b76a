// Stand-in for the maker's Axis.Core contracts library: the argument checks called on the value itself
// with a name or message (ParameterExtensions holds the bare RequiresNotNull).
namespace Axis.Core.Contracts
{
    public static class RequirementExtensions
    {
        public static void RequiresNotNull(this object value, string name) => Parameter.RequiresNotNull(value, name);

        public static void RequiresNotNullOrWhiteSpace(this string value) => Parameter.RequiresNotNullOrWhiteSpace(value);

        public static void RequiresNotNullOrWhiteSpace(this string value, string name) => Parameter.RequiresNotNullOrWhiteSpace(value, name);

        public static void Requires(this bool condition) => Parameter.Requires(condition);

        public static void Requires(this bool condition, string message) => Parameter.Requires(condition, message);
    }
}
