// Stand-in for the maker's Axis.Core threading library: long-running action that honours a cancellation token.
namespace Axis.Core.Threading
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static partial class LongRunningTask
    {
        public static Task Run(Action action, CancellationToken cancellationToken) =>
            Task.Factory.StartNew(action, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
    }
}
