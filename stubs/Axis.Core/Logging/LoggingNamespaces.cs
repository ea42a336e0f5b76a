// Stand-in for the maker's logging library namespaces Axis.Logging and Axis.Core.Logging.Private: the
// program only names them in using lines (logging goes through Axis.Core.Logging.Log), so each holds
// one internal marker that makes the namespace exist in this assembly.
namespace Axis.Logging
{
    internal static class NamespaceMarker
    {
    }
}

namespace Axis.Core.Logging.Private
{
    internal static class NamespaceMarker
    {
    }
}
