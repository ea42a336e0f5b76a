// Stand-in for the maker's Axis.Core.Logging.Settings namespace. Its importer (004 ConnectSitesViewModel.cs) uses none of
// its members, so it only has to exist.
namespace Axis.Core.Logging.Settings
{
    internal static class SettingsNamespace
    {
    }
}
