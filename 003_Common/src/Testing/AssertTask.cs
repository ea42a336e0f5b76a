namespace Common.Testing
{
    using System;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;

    /// <summary>
    /// Test methods for async task testing.
    /// </summary>
    public static class AssertTask
    {
        /// <summary>
        /// Waits for the specified task and handles its result. Asserter fails if task hasn't the exception specified
        /// or has another which does not inherits this one.
        /// </summary>
        /// <typeparam name="T">Exception type to expect from the running task.</typeparam>
        /// <param name="task">The task to check the expected exception for.</param>
        public static void WaitThrows<T>(Task task) where T : Exception
        {
            try
            {
                // Wait wraps the outcome in an AggregateException. A cancellation arrives there
                // with the inner exception set to TaskCanceledException.
                task.Wait();
            }
            catch (AggregateException ae)
            {
                // Flatten unwraps nested aggregates. Only the first inner exception is checked
                // against T.
                Exception ex = ae.Flatten().InnerException;

                if (task.IsCanceled)
                {
                    // Asserter.Fail is expected to throw. If it does not, execution falls through
                    // to the type check below.
                    Asserter.Fail("Expected exception {0} but was canceled", typeof(T));
                }

                // A subclass of T also passes.
                if (ex is T)
                {
                    return;
                }

                Asserter.Fail("Expected type {0} was {1}, {2}", typeof(T), ex.GetType(), ae);
            }

            // This is reached only when the task completes without throwing, or when a Fail call
            // above did not throw.
            Asserter.Fail("Expected exception {0}, not thrown", typeof(T));
        }

        /// <summary>
        /// Waits for the specified task and handles its result. Asserter fails if the task was not canceled.
        /// </summary>
        /// <param name="task">The task to check the cancellation for.</param>
        public static void WaitIsCanceled(Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException ex) // expected
            {
                // A canceled task is the only outcome that returns without failing.
                if (task.IsCanceled)
                {
                    return;
                }

                if (task.IsFaulted)
                {
                    Asserter.Fail("Task was not canceled, had exception {0}", ex);
                }
            }

            // This is also reached when a Fail call above did not throw.
            Asserter.Fail("Task completed OK but expected canceled");
        }
    }
}
