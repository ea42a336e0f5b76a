// Stand-in for the maker's Axis.UI WPF constants namespace. Its importers (004 SignInWindowViewModel.cs,
// ConfigurationAccessControlViewModel.cs) use none of its members, so it only has to exist.
namespace Axis.UI.Wpf.Constants
{
    internal static class ConstantsNamespace
    {
    }
}
