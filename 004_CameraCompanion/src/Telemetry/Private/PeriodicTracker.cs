/*
 * Samples the current process's CPU and memory every 10 seconds in a long-running background loop.
 * Once more than 10 minutes have passed since the last report, it sends the averages plus the
 * process uptime as one telemetry event and starts a new window. Start must create the CPU
 * performance counter first; if that fails, the loop never starts and a later Start can try again.
 * The four sample lists are shared by the loop and PeriodicTrack and are replaced, not cleared, at
 * each window. Dispose cancels the token that ends the loop and releases the counter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using ByteSizeLib;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Common.Delay;
using Common.Telemetry;
using Environment = System.Environment;

namespace CameraCompanion.Telemetry.Private
{
    [SingleInstance]
    class PeriodicTracker : IAutoStartedPlugin
    {
        readonly IDelayService delayService;

        /// <summary>
        /// Sampling period; with the 10-minute trackInterval each window holds roughly 60 samples
        /// before it is averaged.
        /// </summary>
        readonly TimeSpan pollingInterval = TimeSpan.FromSeconds(10);
        readonly TimeSpan trackInterval = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Captured once in the constructor; Process caches its property values, so AddValues calls
        /// Refresh before each read.
        /// </summary>
        readonly Process process;
        /// <summary>
        /// Cancelled in Dispose; its token is passed both to the loop condition and to each wait.
        /// </summary>
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        bool isDisposed;
        /// <summary>
        /// Keeps Start from creating a second counter and loop; it is set back to false only when
        /// counter creation fails.
        /// </summary>
        bool isRunning;

        /// <summary>
        /// Null until Start succeeds, which is why Dispose uses a null-conditional call on it.
        /// </summary>
        PerformanceCounter cpuCounter;
        List<double> processorValues;
        List<int> totalMemoryValues;
        List<int> workingSetMemoryValues;
        List<int> privateMemoryValues;

        public PeriodicTracker(IDelayService delayService)
        {
            this.delayService = delayService;
            process = Process.GetCurrentProcess();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Start()
        {
            if (!isRunning)
            {
                isRunning = true;
                // Creating the counter can throw; both catch paths log a warning, clear isRunning
                // so Start can be retried, and return before any loop starts.
                try
                {
                    cpuCounter = new PerformanceCounter("Process", "% Processor Time", process.ProcessName);
                }
                catch (InvalidOperationException e)
                {
                    Log.Warn($"Could not load PerformanceCounter. Error {e}.");
                    isRunning = false;
                    return;
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Warn($"Could not load PerformanceCounter. Error {e}.");
                    isRunning = false;
                    return;
                }

                // Start returns without awaiting the loop; the task is handed to FailOnFaulted
                // instead.
                StartTrackingAsync(cts.Token).FailOnFaulted();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                // Set before the release work so that a repeated Dispose returns at once.
                isDisposed = true;
                if (disposing)
                {
                    // Cancelling makes the while loop stop at its next check of the token.
                    cts.Cancel();
                    cts.Dispose();
                    cpuCounter?.Dispose();
                }
            }
        }

        Task StartTrackingAsync(CancellationToken ct)
        {
            var eventTimeStopwatch = new Stopwatch();
            // ResetLists runs inside the task, so the lists exist before the first AddValues call.
            return LongRunningTask.Run(async () =>
            {
                ResetLists();
                eventTimeStopwatch.Start();
                while (!ct.IsCancellationRequested)
                {
                    AddValues();
                    // Reports only after more than trackInterval; sending, replacing the lists and
                    // restarting the stopwatch together keep each event limited to one window.
                    if (eventTimeStopwatch.Elapsed > trackInterval)
                    {
                        PeriodicTrack();
                        ResetLists();
                        eventTimeStopwatch.Restart();
                    }
                    // Waiting after sampling means the first sample is taken as soon as the loop
                    // starts.
                    await delayService.WaitAsync(pollingInterval, ct);
                }
            }, ct);
        }

        void PeriodicTrack()
        {
            // Process.StartTime and DateTime.Now are both local times. For example, a process
            // started 95.6 minutes ago gives 95.6, which AddUptime rounds to 96.
            var uptime = (DateTime.Now - process.StartTime).TotalMinutes;

            // Average throws on an empty list, but this runs only after AddValues in the same
            // iteration, so every list holds at least one sample.
            var trackData = TrackData.Create()
                .AddTotalVirtualMemoryUsage(totalMemoryValues.Average())
                .AddWorkingSetMemoryUsage(workingSetMemoryValues.Average())
                .AddPrivateMemoryUsage(privateMemoryValues.Average())
                .AddCpuUsage(processorValues.Average())
                .AddUptime(uptime);
            Track.Event(TelemetryCategory.Configuration, TelemetryLabel.PeriodicPerformanceUpdate, trackData);
        }

        void ResetLists()
        {
            processorValues = new List<double>();
            totalMemoryValues = new List<int>();
            workingSetMemoryValues = new List<int>();
            privateMemoryValues = new List<int>();
        }

        void AddValues()
        {
            // Clears the cached Process values so the three memory reads below are current.
            process.Refresh();
            processorValues.Add(GetUsedCpuPercentage());
            totalMemoryValues.Add(GetTotalVirtualMemory());
            workingSetMemoryValues.Add(GetWorkingSetMemory());
            privateMemoryValues.Add(GetPrivateMemory());
        }

        int GetWorkingSetMemory()
        {
            // Convert.ToInt32 rounds the megabyte value half to even, so 1.5 MB becomes 2 and 2.5
            // MB also becomes 2.
            return Convert.ToInt32(ByteSize.FromBytes(process.WorkingSet64).MegaBytes);
        }

        int GetPrivateMemory()
        {
            return Convert.ToInt32(ByteSize.FromBytes(process.PrivateMemorySize64).MegaBytes);
        }

        int GetTotalVirtualMemory()
        {
            return Convert.ToInt32(ByteSize.FromBytes(process.VirtualMemorySize64).MegaBytes);
        }

        /// <summary>
        /// The first NextValue on a new rate counter returns 0, so the first sample after Start
        /// reads as 0%. On 4 processors, a raw value of 150 becomes 37.5.
        /// </summary>
        double GetUsedCpuPercentage()
        {
            //We need to divide by processor count to get number within 0-100 range because the process time is based on all the processors
            //This means that a full use of two processors is represented as 200
            return cpuCounter.NextValue() / Environment.ProcessorCount;
        }
    }
}
