// Stand-in for the maker's Axis.UI.Mvvm.IoC namespace. Its importer (004 UserAccountDialogViewModel.cs) uses none of its members,
// so it only has to exist.
namespace Axis.UI.Mvvm.IoC
{
    internal static class IoCNamespace
    {
    }
}
