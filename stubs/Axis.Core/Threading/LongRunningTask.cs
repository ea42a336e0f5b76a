// Stand-in for the maker's Axis.Core threading library: runs work on a dedicated thread.
namespace Axis.Core.Threading
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static partial class LongRunningTask
    {
        public static Task<T> Run<T>(Func<T> function, CancellationToken cancellationToken = default(CancellationToken)) =>
            Task.Factory.StartNew(function, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);

        public static Task Run(Action action) =>
            Task.Factory.StartNew(action, TaskCreationOptions.LongRunning);

        public static Task Run(Func<Task> function) =>
            Task.Factory.StartNew(function, TaskCreationOptions.LongRunning).Unwrap();

        public static Task<T> Run<T>(Func<Task<T>> function) =>
            Task.Factory.StartNew(function, TaskCreationOptions.LongRunning).Unwrap();
    }
}
