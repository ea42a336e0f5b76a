// Stand-in for the maker's Axis.Core task extensions: runs an action when a task ends canceled.
namespace System.Threading.Tasks
{
    public static partial class CanceledTaskExtensions
    {
        /// <summary>
        /// The returned task ends when the task has ended (and the action has run, if it was canceled).
        /// </summary>
        public static Task Canceled(this Task task, Action action, TaskScheduler scheduler)
        {
            return task.ContinueWith(
                t =>
                {
                    if (t.IsCanceled)
                    {
                        action();
                    }
                },
                CancellationToken.None,
                TaskContinuationOptions.None,
                scheduler ?? TaskScheduler.Default);
        }
    }
}
