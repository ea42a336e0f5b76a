// Stand-in for the maker's Axis.Core contracts library: argument checks called on the value itself.
namespace Axis.Core.Contracts
{
    public static class ParameterExtensions
    {
        public static void RequiresNotNull(this object value) => Parameter.RequiresNotNull(value);
    }
}
