// Stand-in for the maker's Axis.UI WPF strings namespace. Its importers (004 SignInWindowViewModel.cs,
// SignOutService.cs) use none of its members, so it only has to exist.
namespace Axis.UI.Wpf.Resources.Strings
{
    internal static class StringsNamespace
    {
    }
}
