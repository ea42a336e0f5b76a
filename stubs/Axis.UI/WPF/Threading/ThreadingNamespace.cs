// Stand-in for the maker's Axis.UI WPF threading namespace. Its importer (004 IDeviceService.cs)
// calls none of its members, so it only has to exist.
namespace Axis.UI.WPF.Threading
{
    internal static class ThreadingNamespace
    {
    }
}
