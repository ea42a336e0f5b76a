// Stand-in for the maker's Axis.UI.Mvvm.Extender namespace. Its importer (004 ConnectSitesViewModel.cs) uses none of its
// members, so it only has to exist.
namespace Axis.UI.Mvvm.Extender
{
    internal static class ExtenderNamespace
    {
    }
}
