// Stand-in for the maker's Axis.Core task extensions: a completion source ends the way a finished task ended.
namespace System.Threading.Tasks
{
    public static class TaskCompletionSourceExtensions
    {
        public static bool TrySetOutcome<T>(this TaskCompletionSource<T> source, Task<T> task)
        {
            if (task.IsFaulted)
            {
                return source.TrySetException(task.Exception.InnerExceptions);
            }

            return task.IsCanceled ? source.TrySetCanceled() : source.TrySetResult(task.Result);
        }
    }
}
