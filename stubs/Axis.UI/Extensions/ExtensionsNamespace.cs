// Stand-in for the maker's Axis.UI extensions namespace. Its importers (004 VideoControlViewModelBase.cs
// and others) call none of its members, so it only has to exist.
namespace Axis.UI.Extensions
{
    internal static class ExtensionsNamespace
    {
    }
}
