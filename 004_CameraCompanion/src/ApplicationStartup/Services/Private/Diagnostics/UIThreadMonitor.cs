using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Extensions;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.UIDispatcher;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics
{
    /// <summary>
    /// UI thread monitor is used for monitoring the UI thread and logs a warning or an error if the UI thread is getting throttled.
    /// The monitor is not started when a debugger is attached.
    /// </summary>
    /// <example>
    /// If the UI thread is doing heavy loading, a warning will be logged
    /// 09-12 11:59:59.99 ! WRN UIThreadMonitor.cs:163    [00016:00018] Waiting on UI thread
    /// 
    /// And if the UI thread later gets back on track, an error message will be logged with the scheduling delay
    /// 09-12 11:59:59.100 E ERR UIThreadMonitor.cs:132    [00001:00001] UI thread scheduling took 17618 ms
    /// </example>
    internal class UIThreadMonitor : IAutoStartedPlugin, IDisposable
    {
        /// <summary>
        /// Above 3 s a late dispatch is logged as an error; between 30 ms and 3 s it is logged as a
        /// warning.
        /// </summary>
        private static readonly TimeSpan ErrorThreshold = TimeSpan.FromSeconds(3);
        private static readonly TimeSpan WarnThreshold = TimeSpan.FromMilliseconds(30);
        /// <summary>
        /// Each cycle sleeps this long before it queues the next probe, so at most one probe is in
        /// flight.
        /// </summary>
        private static readonly TimeSpan PollingInterval = TimeSpan.FromSeconds(1);
        private readonly IDispatcherService dispatcherService;
        private readonly CancellationTokenSource cts;
        private bool isDisposed;

        public UIThreadMonitor(IDispatcherService dispatcherService)
        {
            this.dispatcherService = dispatcherService;
            this.cts = new CancellationTokenSource();
        }

        public void Start()
        {
            if (Debugger.IsAttached)
            {
                return;
            }

            // Runs without being awaited; FailOnFaulted handles a fault so the exception is not
            // lost on an unobserved task.
            Log.Context(() => MonitorUIThreadAsync(cts.Token)).FailOnFaulted();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Methods

        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                this.isDisposed = true;
                if (disposing && this.cts != null)
                {
                    this.cts.Cancel();
                    this.cts.Dispose();
                }
            }
        }

        #endregion

        private async Task MonitorUIThreadAsync(CancellationToken ct)
        {
            // Captures the UI thread once so the per-cycle waiter can be handed the same thread
            // each time.
            Thread uiThread = await dispatcherService.DispatchOnUIThreadAsync<Thread>(() => Thread.CurrentThread);

            // The loop runs on the thread pool so the probe and its timing never take up the UI
            // thread they measure.
            await Task.Run(async () =>
            {
                Log.Info("Start UI monitor");

                while (!ct.IsCancellationRequested)
                {
                    //wait a bit before waiting on UI thread
                    try
                    {
                        await Task.Delay(PollingInterval, ct);
                    }
                    catch (OperationCanceledException)
                    {
                        // Application is in proccess of closing and therefore canceling the operation
                        return;
                    }

                    // A fresh event each cycle keeps a late Set from a previous probe from
                    // releasing the next waiter.
                    AsyncAutoResetEvent uiThreadSignalEvent = new AsyncAutoResetEvent();

                    // Started before the dispatch so the 30 ms warning fires while the UI thread
                    // is still blocked, not after it returns.
                    Task uiThreadWaiterTask = WaitForUIThreadSignalAsync(uiThreadSignalEvent, uiThread, ct);

                    //start timing
                    Stopwatch stopwatch = Stopwatch.StartNew();

                    // The stopwatch stops only when the UI thread runs this delegate, so elapsed
                    // time is the queueing delay.
                    await dispatcherService.DispatchOnUIThreadAsync(() => { MeasureTime(uiThreadSignalEvent, stopwatch, ct); });

                    // wait for WaitForUIThreadSignalAsync to complete
                    await uiThreadWaiterTask;
                }

                Log.Info("Stop UI monitor");
            }, ct);
        }

        private static void MeasureTime(AsyncAutoResetEvent pollingEndedEvent, Stopwatch stopwatch, CancellationToken ct)
        {
            // Stop before Set so the measured time does not include waking the waiter.
            stopwatch.Stop();
            pollingEndedEvent.Set();

            // During shutdown, long delays are expected and are not reported.
            if (ct.IsCancellationRequested)
            {
                return;
            }

            // Example: 4000 ms logs an error, 500 ms logs a warning, and 20 ms logs nothing.
            if (stopwatch.Elapsed > ErrorThreshold)
            {
                Log.Error("UI thread scheduling took {0} ms", stopwatch.ElapsedMilliseconds);
            }
            else if (stopwatch.Elapsed > WarnThreshold)
            {
                Log.Warn("UI thread scheduling took {0} ms", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Wait for a thread to signal a event. If <see cref="WarnThreshold"/> is hit, a warning will be logged.
        /// </summary>
        private static async Task WaitForUIThreadSignalAsync(AsyncAutoResetEvent pollingEndedEvent, Thread uiThread, CancellationToken ct)
        {
            // Linking to ct lets shutdown end the wait, and the separate source carries the 30 ms
            // timeout.
            using (CancellationTokenSource warnTimeoutSource = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                try
                {
                    warnTimeoutSource.CancelAfter(WarnThreshold);

                    await pollingEndedEvent.WaitAsync(warnTimeoutSource.Token);
                }
                catch (OperationCanceledException)
                {
                    // Both shutdown and timeout cancel the linked source, so this warning is also
                    // logged when ct is cancelled.
                    if (warnTimeoutSource.IsCancellationRequested)
                    {
                        Log.Warn("Waiting on UI thread");
                    }
                }
            }
        }

        /// <summary>
        /// Calls to this method are compiled only in DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private static void LogUIThreadStackTrace(Thread uiThread)
        {
            ManualResetEventSlim waitHandle = new ManualResetEventSlim();
            StackTrace stackTrace = null;
            // The helper resumes the UI thread after one second, so a failed stack capture cannot
            // leave it suspended.
            Thread resumeThread = new Thread(() => {
                // Resume the UI thread
                waitHandle.Set();
                Thread.Sleep(1000);
                TryResume(uiThread);
            });
            
            // Start the thread that resumes the UI thread
            resumeThread.Start();

            // Wait for the thread to start
            waitHandle.Wait();

            // Suspend the UI thread
            uiThread.Suspend();

            // Get the managed call stack
            try
            {
                stackTrace = new StackTrace(uiThread, true);
            }
            catch (Exception ex) when(ex.IsNotFatal())
            {
                Log.Warn($"Can't get stack trace, possible deadlock. Message: {ex.Message}");
            }
            finally
            {
                // Resumes at once on success; the helper's later resume then fails and TryResume
                // ignores it.
                TryResume(uiThread);
            }

            Log.Warn("Waited on UI thread{0}", stackTrace);
        }

        private static void TryResume(Thread uiThread)
        {
            try
            {
                uiThread.Resume();
            }
            catch(Exception ex) when (ex.IsNotFatal())
            {
                // ignore if the thread is resumed or disposed
            }
        }
    }
}
