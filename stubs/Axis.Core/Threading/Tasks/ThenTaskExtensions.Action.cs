// Stand-in for the maker's Axis.Core typed task extensions: task.Then(action) runs an action once a task has completed.
namespace System
{
    using System.Threading.Tasks;

    public static partial class ThenTaskExtensions
    {
        public static async Task Then(this Task task, Action continuation)
        {
            await task.ConfigureAwait(false);
            continuation();
        }
    }
}
