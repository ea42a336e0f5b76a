// Stand-in for the maker's Axis.Core extensions namespace. Files such as 004 UIThreadMonitor.cs
// import it without calling any of its members, so it only has to exist.
namespace Axis.Core.Extensions
{
    internal static class ExtensionsNamespace
    {
    }
}
