// Stand-in for the maker's Axis.Core task extensions: a fire-and-forget task whose fault is reported
// through one static event (the program's exception handler fails fast on it).
namespace System.Threading.Tasks
{
    using Axis.Core.Logging;

    public static class FailOnFaultedTaskExtensions
    {
        public static event EventHandler<FailOnFaultedTaskEventArgs> FailOnFaultedTask;

        public static void FailOnFaulted(this Task task)
        {
            task.ContinueWith(
                faulted =>
                {
                    var handler = FailOnFaultedTask;
                    if (handler == null)
                    {
                        Log.Error("Faulted task with no handler: {0}", faulted.Exception);
                        return;
                    }

                    handler(null, new FailOnFaultedTaskEventArgs(faulted));
                },
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
