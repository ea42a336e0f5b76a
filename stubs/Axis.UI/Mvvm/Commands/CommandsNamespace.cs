// Stand-in for the maker's Axis.UI.Mvvm.Commands namespace. Its importer (004 ConnectSitesViewModel.cs) uses none of its
// members, so it only has to exist.
namespace Axis.UI.Mvvm.Commands
{
    internal static class CommandsNamespace
    {
    }
}
