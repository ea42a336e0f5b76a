// Stand-in for the maker's Axis.Core threading library: an event that releases one waiter per Set
// (or the next wait, when nobody waits yet).
namespace Axis.Core.Threading
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class AsyncAutoResetEvent
    {
        private readonly Queue<TaskCompletionSource<bool>> waiters = new Queue<TaskCompletionSource<bool>>();
        private bool signaled;

        public Task WaitAsync(CancellationToken cancellationToken)
        {
            lock (waiters)
            {
                if (signaled)
                {
                    signaled = false;
                    return Task.CompletedTask;
                }

                var waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                cancellationToken.Register(() => waiter.TrySetCanceled());
                waiters.Enqueue(waiter);
                return waiter.Task;
            }
        }

        public void Set()
        {
            lock (waiters)
            {
                while (waiters.Count > 0)
                {
                    if (waiters.Dequeue().TrySetResult(true))
                    {
                        return;
                    }
                }

                signaled = true;
            }
        }
    }
}
