// Stand-in for the maker's Axis.Core caching namespace. Its users (002 ILanguageSelector.cs, 004
// EnableDisableRecordingService.cs) import it without calling any member, so it only has to exist.
namespace Axis.Core.Caching
{
    internal static class CachingNamespace
    {
    }
}
