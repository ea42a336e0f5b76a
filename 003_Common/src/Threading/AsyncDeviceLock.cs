using Axis.Core.Contracts;

namespace Common.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// An asynchronous device lock for mutual exclusion of device access. Supports FIFO order of access requests.
    /// Lock and Unlock is based on serial number strings and is not explicit device instance based.
    /// </summary>
    public class AsyncDeviceLock
    {
        /// <summary>
        /// Asynchronous lock for a device. The lock is identified by a serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number identifying the device to be locked.</param>
        /// <param name="ct">The cancellation token for cancellation if the wait time is too long to access this lock.
        /// </param>
        /// <returns>A task IDisposable representing the hold on the lock. Disposing this instance releases
        /// the lock.</returns>
        /// <example>
        /// System.Threading.CancellationToken ct = ...;
        /// using (await lock.LockAsync("1234570", ct))
        /// {
        ///     await device.Start();
        ///     await Task.Delay(2000);
        ///     await device.Stop();
        /// }
        /// </example>
        public Task<IDisposable> LockAsync(string serialNumber, CancellationToken ct)
        {
            // object-based locking facility to protect the dictionary
            lock (syncRoot)
            {
                // A key that is present means the lock is held, even when its waiter list is
                // empty. The first caller creates that list and gets the lock at once, without
                // waiting.
                if (IsFree(serialNumber))
                {
                    waiters[serialNumber] = new List<TaskCompletionSource<IDisposable>>();
                    return Task.FromResult<IDisposable>(new IDisposableLockerDisposer(this, serialNumber));
                }

                var waiter = new TaskCompletionSource<IDisposable>();
                // Waiters are appended and later taken from the front, which gives first-in,
                // first-out order for each serial number.
                waiters[serialNumber].Add(waiter);
                // The registration is never disposed, so the callback stays attached to the token
                // after the lock is granted. CancellationRequested does nothing once the waiter
                // has left the queue.
                ct.Register(() => CancellationRequested(waiter, serialNumber));
                return waiter.Task;
            }
        }

        /// <summary>
        /// Is this lock free for the serial number given?
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>True if the lock is free otherwise false.</returns>
        protected bool IsFree(string serialNumber)
        {
            // Serial numbers are compared ordinally and with case. A null serial number makes the
            // dictionary throw.
            return !waiters.ContainsKey(serialNumber);
        }

        /// <summary>
        /// The cancellation of this lock fires this method, it will cancel a waiter. If for example a device is
        /// locked for a long time (another test holds it) and your tasks cancellation token expires, the lock
        /// request is also canceled.
        /// </summary>
        /// <param name="waiter">The task of the lock releaser (completion source).</param>
        /// <param name="serialNumber">The serial number of the waiters in the waiter queue for cancel to be
        /// applied.</param>
        private void CancellationRequested(
            TaskCompletionSource<IDisposable> waiter,
            string serialNumber)
        {
            bool isCanceled = false;

            lock (syncRoot)
            {
                // A waiter that Release has already dequeued is not in the list, so it is not
                // canceled. This keeps a granted lock from also being canceled.
                if (waiters.ContainsKey(serialNumber) && waiters[serialNumber].Contains(waiter))
                {
                    waiters[serialNumber].Remove(waiter);
                    isCanceled = true;
                }
            }

            if (isCanceled)
            {
                // The task is completed outside the lock, so continuations that run inline cannot
                // re-enter the lock while it is held.
                waiter.SetCanceled();
            }
        }

        /// <summary>
        /// Releases (unlocks) the lock from ownership. If there is a request from another task queued, wake up this
        /// task and let it lock the lock.
        /// </summary>
        /// <param name="serialNumber">The serial number of the locked device.</param>
        private void Release(string serialNumber)
        {
            TaskCompletionSource<IDisposable> topWaiter = null;

            lock (syncRoot)
            {
                // This assumes the key exists. Releasing the same serial number twice through
                // different holders throws KeyNotFoundException once the entry has been removed.
                List<TaskCompletionSource<IDisposable>> queue = waiters[serialNumber];

                if (queue.Count > 0)
                {
                    // Ownership passes straight to the oldest waiter. The key stays in the
                    // dictionary, so a new caller cannot take the lock in between.
                    topWaiter = queue[0];
                    queue.RemoveAt(0);
                }
                else
                {
                    waiters.Remove(serialNumber);
                }
            }

            if (topWaiter != null)
            {
                // The result is set outside the lock for the same reason as in
                // CancellationRequested. The awaiting code may run its continuation on this
                // thread.
                topWaiter.SetResult(new IDisposableLockerDisposer(this, serialNumber));
            }
        }

        /// <summary>
        /// An object that releases when 'using' pattern is used on the output from the LockAsync() method.
        /// </summary>
        private class IDisposableLockerDisposer : IDisposable
        {
            private readonly string serialNumber;
            private readonly AsyncDeviceLock creator;
            private bool isDisposed;

            /// <summary>
            /// Initializes a new instance of the <see cref="IDisposableLockerDisposer"/> class.
            /// </summary>
            /// <param name="creator">Instance of the lock that creates this class.</param>
            /// <param name="serialNumber">The serial number of the device.</param>
            internal IDisposableLockerDisposer(AsyncDeviceLock creator, string serialNumber)
            {
                Parameter.RequiresNotNull(creator, nameof(creator));

                this.serialNumber = serialNumber;
                this.creator = creator;
                isDisposed = false;
            }

            /// <summary>
            /// Destroys this lock releaser instance to release the lock for other instances and tasks
            /// waiting for it.
            /// </summary>
            public void Dispose()
            {
                // The flag makes a second Dispose do nothing, so one holder can release only once.
                // The flag is not synchronized.
                if (!isDisposed)
                {
                    creator.Release(serialNumber);
                    isDisposed = true;
                }
            }
        }

        private readonly object syncRoot = new object();
        private readonly Dictionary<string, List<TaskCompletionSource<IDisposable>>> waiters
            = new Dictionary<string, List<TaskCompletionSource<IDisposable>>>();
    }
}
