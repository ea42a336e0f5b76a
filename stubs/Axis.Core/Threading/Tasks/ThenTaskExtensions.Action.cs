// Stand-in for the maker's Axis.Core typed task extensions: task.Then(action) runs an action once a task has completed
// (with the task's result, if it has one); a failure passes on and the action is skipped.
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

        public static async Task Then<T>(this Task<T> task, Action<T> continuation)
        {
            continuation(await task.ConfigureAwait(false));
        }
    }
}
