/*
 * Runs one device's background loop: each pass awaits a connectivity check for the serial number
 * and then waits the configured interval, until the loop's cancellation source is cancelled. Start
 * launches the loop and Stop cancels and disposes the source, so Start comes before Stop.
 */
using System;
using System.Threading;
using Axis.Core.Logging;
using Axis.Core.Threading;
using CameraCompanion.Common.Delay;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    internal class CheckerThread : ICheckerThread
    {
        private readonly CancellationTokenSource cts;
        private readonly string serialNumber;
        private readonly IDelayService delayService;
        private readonly IConnectivityChecker connectivityChecker;
        private readonly TimeSpan defaultInterval;
        private TimeSpan currentInterval;

        public CheckerThread(
            CheckerThreadParameters parameters,
            IDelayService delayService,
            IConnectivityChecker connectivityChecker,
            IConnectivityCheckIntervalSetting connectivityCheckIntervalSetting)
        {
            this.connectivityChecker = connectivityChecker;
            this.delayService = delayService;

            serialNumber = parameters.SerialNumber;
            // Linking to the caller's token means cancelling that parent token also ends this
            // loop, while Stop cancels only this device's source.
            cts = CancellationTokenSource.CreateLinkedTokenSource(parameters.Ct);
            defaultInterval = connectivityCheckIntervalSetting.Interval;
        }

        public void Start()
        {
            Log.Info($"Starting checker thread for device {serialNumber}");

            // Reset on each Start to the configured interval; every pass reads it again before
            // waiting.
            currentInterval = defaultInterval;

            var ct = cts.Token;
            LongRunningTask.Run(async () =>
            {
                while (!cts.IsCancellationRequested)
                {
                    // The check is awaited before the wait, so checks for one device never overlap
                    // and the interval runs from the end of one check to the start of the next.
                    await connectivityChecker.TryCheckAsync(serialNumber, ct);
                    await delayService.WaitAsync(currentInterval, ct);
                }
            }, ct);
        }

        public void Stop()
        {
            Log.Info($"Stopping checker thread for device {serialNumber}");

            cts.Cancel();
            cts.Dispose();
        }
    }
}
