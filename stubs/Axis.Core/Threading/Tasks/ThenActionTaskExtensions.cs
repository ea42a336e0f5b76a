// Stand-in for the maker's Axis.Core task extensions: task.Then(action) runs the action with the task's
// result after the task ended well; a failure passes on and the action is skipped.
namespace System
{
    using System.Threading.Tasks;

    public static class ThenActionTaskExtensions
    {
        public static async Task Then<T>(this Task<T> task, Action<T> continuation)
        {
            continuation(await task.ConfigureAwait(false));
        }
    }
}
