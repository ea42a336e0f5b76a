// Stand-in for the maker's Axis.UI WPF extended controls namespace. Its importer (004 SignInWindow.xaml.cs)
// uses none of its members, so it only has to exist.
namespace Axis.UI.Wpf.Controls.Extended
{
    internal static class ExtendedNamespace
    {
    }
}
