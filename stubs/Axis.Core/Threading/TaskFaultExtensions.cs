// Stand-in for the maker's Axis.Core task helper FailOnFaulted (callers import it through System.Threading.Tasks).
namespace System.Threading.Tasks
{
    using Axis.Core.Logging;

    public static class TaskFaultExtensions
    {
        /// <summary>
        /// For tasks nobody awaits: a fault is logged as fatal instead of going unobserved.
        /// </summary>
        public static void FailOnFaulted(this Task task)
        {
            task.ContinueWith(
                t => Log.Fatal("Unobserved task failed: {0}", t.Exception),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskScheduler.Default);
        }
    }
}
