// Stand-in for the maker's Axis.UI.Threading namespace. Its importer (004 MaintenanceOperationService.cs) uses none of its members,
// so it only has to exist.
namespace Axis.UI.Threading
{
    internal static class ThreadingNamespace
    {
    }
}
