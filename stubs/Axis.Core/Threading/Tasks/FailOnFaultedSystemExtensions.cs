// Stand-in for the maker's Axis.Core task extensions: FailOnFaulted for callers that import System
// but not System.Threading.Tasks. Being generic, it loses to the non-generic one where both are seen.
namespace System
{
    using System.Threading.Tasks;

    public static class FailOnFaultedSystemExtensions
    {
        public static void FailOnFaulted<TTask>(this TTask task)
            where TTask : Task
        {
            FailOnFaultedTaskExtensions.FailOnFaulted(task);
        }
    }
}
