using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LiveView.Joystick.Private
{
    /// <summary>
    /// A queue whose taker waits for items; the token given at creation ends every wait.
    /// </summary>
    internal class ItemWaiter<T> : IItemWaiter<T>
    {
        private readonly ConcurrentQueue<T> items = new ConcurrentQueue<T>();
        private readonly SemaphoreSlim available = new SemaphoreSlim(0);
        private readonly CancellationToken ct;

        public ItemWaiter(CancellationToken ct)
        {
            this.ct = ct;
        }

        public void Add(T item)
        {
            items.Enqueue(item);
            available.Release();
        }

        public async Task<T> TakeAsync()
        {
            await available.WaitAsync(ct).ConfigureAwait(false);
            items.TryDequeue(out var item);
            return item;
        }
    }
}
