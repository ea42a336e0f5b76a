// Stand-in for the maker's Axis.Core threading library: runs work on a dedicated long-running thread.
namespace Axis.Core.Threading
{
    using System;
    using System.Threading.Tasks;

    public static class LongRunningTask
    {
        public static Task Run(Action action) =>
            Task.Factory.StartNew(action, TaskCreationOptions.LongRunning);

        public static Task Run(Func<Task> function) =>
            Task.Factory.StartNew(function, TaskCreationOptions.LongRunning).Unwrap();
    }
}
