namespace Common.Testing
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    /// <summary>
    /// Event asserter is used for async testing and contains an internal system for recording events and waiting for
    /// and then checking that those events have occurred in the correct order.
    /// 
    /// In general, this is used at the same time by both the thread executing the test case, and by the one that
    /// fires the event just waited for. Hence this class needs to use lock() statements to wrap event enqueueing and
    /// dequeueing blocks.
    /// </summary>
    /// <typeparam name="T">EventArgs type to record and check.</typeparam>
    public class EventAsserter<T> : IDisposable where T : EventArgs
    {
        private readonly object syncRoot = new object();
        /// <summary>
        /// The count matches the number of queued events, so each successful WaitOne maps to
        /// exactly one dequeue.
        /// </summary>
        private readonly Semaphore semaphore = new Semaphore(0, int.MaxValue);
        private readonly Queue<T> eventArgsQueue;
        private readonly Queue<object> senderQueue;
        private T receivedEventArgs;
        private object receivedSender;
        private bool isDisposed;
        /// <summary>
        /// The shorter Wait overloads need timeLimit above this value, so that the second wait in
        /// Wait(timeLimit, warnTimeLimit) has time left.
        /// </summary>
        private static readonly TimeSpan DefaultWarnTimeLimit = TimeSpan.FromMilliseconds(100.0);

        /// <summary>
        /// Initializes a new instance of the <see cref="EventAsserter{T}"/> class.
        /// </summary>
        public EventAsserter()
        {
            eventArgsQueue = new Queue<T>();
            senderQueue = new Queue<object>();
            receivedEventArgs = default(T);
            // Events are accepted by default. Setting this to false makes the handler throw in the
            // thread that raised the event.
            IsExpectingEvent = true;
            receivedSender = null;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is expecting event].
        /// </summary>
        public bool IsExpectingEvent { get; set; }

        /// <summary>
        /// The latest EventArgs received.
        /// </summary>
        public T ReceivedEventArgs
        {
            get
            {
                lock (syncRoot)
                {
                    return receivedEventArgs;
                }
            }
        }

        /// <summary>
        /// The latest sender that fired.
        /// </summary>
        public object ReceivedSender
        {
            get
            {
                lock (syncRoot)
                {
                    return receivedSender;
                }
            }
        }

        /// <summary>
        /// The EventHandler hooking method.
        /// </summary>
        public EventHandler<T> Handler
        {
            get { return new EventHandler<T>(EventHandlerImplementation); }
        }

        /// <summary>
        /// Wait until the wanted event has occurred.
        /// </summary>
        public void Wait()
        {
            Wait(TimeSpan.FromMinutes(1.0));
        }

        /// <summary>
        /// Wait until the wanted event has occurred.
        /// </summary>
        /// <param name="timeLimit">The time limit before throwing an exception.</param>
        public void Wait(TimeSpan timeLimit)
        {
            // With the one-minute default, the remaining wait after the warning is 60 s - 0.1 s =
            // 59.9 s.
            Parameter.Requires(timeLimit > DefaultWarnTimeLimit, nameof(timeLimit));
            Wait(timeLimit, DefaultWarnTimeLimit);
        }

        /// <summary>
        /// Wait until the wanted event has occurred.
        /// </summary>
        /// <param name="timeLimit">The time limit before throwing an exception.</param>
        /// <param name="warnTimeLimit">The time limit before it logs a warning.</param>
        public void Wait(TimeSpan timeLimit, TimeSpan warnTimeLimit)
        {
            Log.Debug("Wait begin");

            // block until event received
            if (semaphore.WaitOne(warnTimeLimit, false))
            {
                lock (syncRoot)
                {
                    // Sender and arguments were queued together under the same lock, so dequeuing
                    // both keeps each pair matched.
                    receivedEventArgs = eventArgsQueue.Dequeue();
                    receivedSender = senderQueue.Dequeue();
                }

                // This early return skips the "Wait end" debug log.
                return;
            }

            Log.Warn("Wait operation exceeded warn time limit {0} ms.", warnTimeLimit.TotalMilliseconds);

            // A warnTimeLimit greater than timeLimit gives a negative timeout here. WaitOne throws
            // unless the result is exactly -1 ms, which means an infinite wait.
            if (!semaphore.WaitOne(timeLimit - warnTimeLimit, false))
            {
                throw new EventAsserterException("Timeout while waiting for event.");
            }

            lock (syncRoot)
            {
                receivedEventArgs = eventArgsQueue.Dequeue();
                receivedSender = senderQueue.Dequeue();
            }

            Log.Debug("Wait end");
        }

        /// <summary>
        /// Wait for a time for a event. If an event is received it throws an exception.
        /// </summary>
        /// <param name="time">Time to wait for a non expected event.</param>
        public void NotExpected(TimeSpan time)
        {
            Log.Debug("NotExpected begin");

            // An event that arrives is consumed from the semaphore, but its arguments stay queued.
            // A later Wait then pairs the next semaphore slot with this older event.
            if (semaphore.WaitOne(time, false))
            {
                throw new EventAsserterException("A non expected event revived.");
            }

            Log.Debug("NotExpected end");
        }

        /// <summary>
        /// Method for the IDisposable pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Records the received event and its sender and signals a waiting thread.
        /// </summary>
        /// <param name="sender">Sender instance.</param>
        /// <param name="e">Event args instance.</param>
        protected void EventHandlerImplementation(object sender, T e)
        {
            if (!IsExpectingEvent)
            {
                // This exception is thrown in the code that raised the event, not in the test
                // thread, and nothing is queued.
                throw new EventAsserterException("Received event when not expecting one.");
            }

            Log.Debug("Event received");

            lock (syncRoot)
            {
                // The event is queued before the semaphore is released, so a woken waiter always
                // finds an item to dequeue.
                eventArgsQueue.Enqueue(e);
                senderQueue.Enqueue(sender);
            }

            semaphore.Release();
        }

        private void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    // clean managed resources
                    semaphore.Close();
                }

                isDisposed = true;
            }
        }

        /// <summary>
        /// Exception class used for any event asserter impl class that derives from this class.
        /// </summary>
        [Serializable]
        private class EventAsserterException : Exception
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="EventAsserterException"/> class.
            /// </summary>
            /// <param name="message">Exception message.</param>
            public EventAsserterException(string message) : base(message)
            {
            }

            /// <summary>
            /// This serialization constructor lets the exception be rebuilt when it crosses an
            /// AppDomain or is deserialized.
            /// </summary>
            protected EventAsserterException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }
        }
    }
}
