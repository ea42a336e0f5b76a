// Stand-in for the maker's Axis.Core threading library: runs work on a dedicated thread.
namespace Axis.Core.Threading
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static class LongRunningTask
    {
        public static Task<T> Run<T>(Func<T> function, CancellationToken cancellationToken = default(CancellationToken)) =>
            Task.Factory.StartNew(function, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
    }
}
