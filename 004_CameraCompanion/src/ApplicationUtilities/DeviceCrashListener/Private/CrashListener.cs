/*
 * Keeps one background loop per device that waits for a crash and saves its dump. The loop is
 * rebuilt whenever the connection status turns Ok or the machine resumes from sleep. The statuses
 * NoContact, InvalidCredentials and InMaintenance cancel the loop, and any other status leaves it
 * running. The current cancellation source and task are the shared state, and they are replaced
 * under one lock. Start wires up the connection and power events, and Dispose unhooks the power
 * event, cancels the loop and ends the subscription.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using Microsoft.Win32;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    internal class CrashListener : ICrashListener
    {
        private readonly ILog log = Log.Create();

        private readonly string serialNumber;
        private readonly ICrashService crashService;
        private readonly IConnectionStatusService connectionStatusService;

        /// <summary>
        /// The connection-status subscription for this serial number, which stays null until Start
        /// runs.
        /// </summary>
        private IDisposable subscription;
        /// <summary>
        /// The token source for the running loop, which is null when no loop is active or after a
        /// cancellation.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private Task task;
        private readonly object locker = new object();

        public CrashListener(string serialNumber, ICrashService crashService,
            IConnectionStatusService connectionStatusService)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            this.serialNumber = serialNumber;
            this.crashService = crashService;
            this.connectionStatusService = connectionStatusService;
        }

        public void Start()
        {
            log.Info($"Started for {serialNumber}.");

            subscription = connectionStatusService.ConnectionStatusChanged
                .Where(notification => notification.SerialNumber == serialNumber)
                .Subscribe(HandleConnectionStatusChanged);

            // SystemEvents is static, so this handler keeps the listener reachable until Dispose
            // unhooks it.
            SystemEvents.PowerModeChanged += HandlePowerModeChanged;
        }

        public void Dispose()
        {
            SystemEvents.PowerModeChanged -= HandlePowerModeChanged;
            CancelAndDisposeCurrentCancellationSource();
            subscription?.Dispose();
        }

        private void HandlePowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Resume)
            {
                log.Info($"Power mode changed to resume, recreating tasks for {serialNumber}.");
                RecreateListenerTask();
            }
        }

        private void HandleConnectionStatusChanged(ConnectionStatusChangedNotification notification)
        {
            if (notification.NewStatus == ConnectionStatus.Ok)
            {
                RecreateListenerTask();
            }
            else if (notification.NewStatus == ConnectionStatus.NoContact ||
                notification.NewStatus == ConnectionStatus.InvalidCredentials ||
                notification.NewStatus == ConnectionStatus.InMaintenance)
            {
                CancelAndDisposeCurrentCancellationSource();
            }
        }

        private void RecreateListenerTask()
        {
            lock (locker)
            {
                log.Info($"Creating task for {serialNumber}.");

                // Cancels the previous loop first. C# locks are re-entrant, so the nested lock in
                // the cancel helper does not block here.
                CancelAndDisposeCurrentCancellationSource();

                cancellationTokenSource = new CancellationTokenSource();
                var ct = cancellationTokenSource.Token;

                // Gives the cancelled loop up to 1000 ms to finish. If it has not finished, a
                // warning is logged and the new loop is started anyway.
                task?.Wait(1000);
                if (task?.IsCompleted == false)
                {
                    Log.Warn($"Task not completed {serialNumber}.");
                }
                task = WaitForProcessDumpAsync(ct);
            }
        }

        private async Task WaitForProcessDumpAsync(CancellationToken ct)
        {
            // Calls again whatever the bool result was, so the loop ends only when the token is
            // cancelled by Dispose, a lost connection or a restart.
            while (!ct.IsCancellationRequested)
            {
                await crashService.WaitAndSaveAsync(serialNumber, ct);
            }
        }

        private void CancelAndDisposeCurrentCancellationSource()
        {
            lock (locker)
            {
                log.Debug($"Disposing resources.");
                // Cancels before disposing so the running loop sees the cancellation. Setting the
                // field to null makes repeated calls do nothing.
                cancellationTokenSource?.Cancel();
                cancellationTokenSource?.Dispose();
                cancellationTokenSource = null;
            }
        }
    }
}
