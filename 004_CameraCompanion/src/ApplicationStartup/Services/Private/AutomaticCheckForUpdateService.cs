/*
 * Runs a repeating background loop that checks for and downloads product updates. Start launches
 * RunAsync without awaiting it. Each round runs one check if the setting is enabled, then waits
 * the configured interval. Dispose cancels the shared token source, which ends the wait and then
 * the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using CameraCompanion.Common.Delay;
using Common.Settings;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    [SingleInstance]
    internal class AutomaticCheckForUpdateService : IAutoStartedPlugin, IDisposable
    {
        private readonly IProductUpdatesService productUpdatesService;
        private readonly IAutomaticCheckForUpdateSettings automaticCheckForUpdateSettings;
        private readonly IDelayService delayService;
        /// <summary>
        /// One token source for the instance's whole lifetime; it is cancelled and disposed only in
        /// Dispose.
        /// </summary>
        private readonly CancellationTokenSource cts;
        public AutomaticCheckForUpdateService(IProductUpdatesService productUpdatesService, IAutomaticCheckForUpdateSettings automaticCheckForUpdateSettings, IDelayService delayService)
        {
            this.productUpdatesService = productUpdatesService;
            this.automaticCheckForUpdateSettings = automaticCheckForUpdateSettings;
            this.delayService = delayService;

            cts = new CancellationTokenSource();
        }

        /// <summary>
        /// The interval is read from the settings on each round, so a changed value applies from
        /// the next wait. With the default of 1440 minutes, the wait is 24 hours.
        /// </summary>
        private TimeSpan TimeBetweenChecks => TimeSpan.FromMinutes(automaticCheckForUpdateSettings.Value.MinutesBetweenChecks);

        public void Start()
        {
            Log.Info("Starting automatic update check");
            // The task is not awaited, so Start returns at once.
            RunAsync(cts.Token).FailOnFaulted();
        }

        public void Dispose()
        {
            // Cancel comes before Dispose, so a pending wait receives the cancellation while the
            // source is still valid.
            cts.Cancel();
            cts.Dispose();
        }

        internal async Task RunAsync(CancellationToken ct)
        {
            // The check runs before the first wait, so the first check happens as soon as the loop
            // starts.
            while (!ct.IsCancellationRequested)
            {
                await CheckForUpdateAsync(ct);

                try
                {
                    await delayService.WaitAsync(TimeBetweenChecks, ct);
                }
                catch (TaskCanceledException)
                {
                    // The delay was cancelled by the main task.
                    // Invoking the cancellation keeps the while condition valid.
                    // So the main thread can exit already at this point without waiting for the delay to return properly.
                }
            }
        }

        private async Task CheckForUpdateAsync(CancellationToken ct)
        {
            // When disabled, the loop keeps running and waiting. Re-enabling the setting therefore
            // takes effect on the next round without a restart.
            if (automaticCheckForUpdateSettings.Value.IsEnabled)
            {
                await productUpdatesService.CheckForUpdateAndDownloadAsync(ct);
            }
        }
    }
}
