namespace System.Threading.Tasks
{
    /// <summary>
    /// Extensions for Tasks.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Converts a non-cancellable task to a cancellable task.
        /// </summary>
        /// <remarks>
        /// The original task will continue to run even after the new task is canceled.
        /// </remarks>
        /// <typeparam name="T">The task result type.</typeparam>
        /// <param name="task">The task to convert.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>The new task.</returns>
        public static async Task<T> WithCancellationAsync<T>(this Task<T> task, CancellationToken ct) =>
            await task.WithCancellationAsync(_ => { }, ct);

        /// <summary>
        /// Converts a non-cancellable task to a cancellable task.
        /// </summary>
        /// <typeparam name="T">The task result type.</typeparam>
        /// <param name="task">The task to convert.</param>
        /// <param name="cleanup">The method to clean up the task if it is canceled.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>The new task.</returns>
        public static async Task<T> WithCancellationAsync<T>(this Task<T> task, Action<Task> cleanup, CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();
            // Cancellation completes the helper task, so Task.WhenAny can wake up without waiting
            // for the original task. Disposing the registration removes the callback once the wait
            // is over.
            using (ct.Register(s => ((TaskCompletionSource<bool>)s).TrySetResult(true), tcs))
            {
                // If both tasks are already complete, WhenAny can return either of them. A task
                // that has finished can therefore still be reported as canceled.
                if (task != await Task.WhenAny(task, tcs.Task))
                {
                    // The original task is not stopped. The cleanup callback is its only chance to
                    // observe it or release its resources.
                    cleanup(task);
                    throw new OperationCanceledException(ct);
                }
            }

            // Awaiting again returns the result or rethrows the first exception of the original
            // task, without the AggregateException wrapper.
            return await task;
        }

        /// <summary>
        /// Converts a non-cancellable task to a cancellable task.
        /// </summary>
        /// <remarks>
        /// The original task will continue to run even after the new task is canceled.
        /// </remarks>
        /// <param name="task">The task to convert.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>The new task.</returns>
        public static async Task WithCancellationAsync(this Task task, CancellationToken ct) => await task.WithCancellationAsync(_ => { }, ct);

        /// <summary>
        /// Converts a non-cancellable task to a cancellable task.
        /// </summary>
        /// <param name="task">The task to convert.</param>
        /// <param name="cleanup">The method to clean up the task if it is canceled.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>The new task.</returns>
        public static async Task WithCancellationAsync(this Task task, Action<Task> cleanup, CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();
            // This works the same way as the generic overload, but with no result value.
            using (ct.Register(s => ((TaskCompletionSource<bool>)s).TrySetResult(true), tcs))
            {
                if (task != await Task.WhenAny(task, tcs.Task))
                {
                    cleanup(task);
                    throw new OperationCanceledException(ct);
                }
            }

            await task;
        }
    }
}
